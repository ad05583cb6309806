/*
 * Extends Params with a third persisted setting, ER5, which defaults to 100000.
 */
namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    public class GantryParams : Params
    {
        #region Properties

        public int ER5 { get; set; }

        #endregion Properties

        #region Methods

        public override void InitDefaults()
        {
            base.InitDefaults();
            ER5 = 100000;
        }

        /// <summary>
        /// Overrides the reader step that Params.DeserializeParams(string) calls, so a GantryParams
        /// file is read with its own root type and all three values are copied back.
        /// </summary>
        public override void DeserializeParams(XmlReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(GantryParams));
            GantryParams savedParams = serializer.Deserialize(reader) as GantryParams;
            this.ER2 = savedParams.ER2;
            this.ER3 = savedParams.ER3;
            this.ER5 = savedParams.ER5;
        }

        #endregion Methods
    } 
}
