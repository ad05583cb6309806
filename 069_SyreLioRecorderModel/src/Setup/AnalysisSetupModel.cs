/*
 * Holds the settings for an analysis that combines two collections of signal setups, with a
 * factor, an offset and a start and end index, in a form XmlSerializer can write and read. Clone
 * makes a new model with the same scalar values and fresh collections.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Core.Base;

namespace SyreLio.Recorder.Model.Setup
{
    [Serializable]
    public class AnalysisSetupModel : SignalSetupBase,ICloneable
    {
        /// <summary>
        /// XmlSerializer needs a parameterless constructor, and models built this way start with
        /// the AddAndSubtract analysis type and two empty collections.
        /// </summary>
        public AnalysisSetupModel():this(AnalysisType.AddAndSubtract){}
        public AnalysisSetupModel(AnalysisType type)
        {
            CollectionOne = new ObservableCollection<SignalSetup>();
            CollectionTwo = new ObservableCollection<SignalSetup>();
            Type = type;
        }

        [XmlElement]
        public ObservableCollection<SignalSetup> CollectionOne { get; set; }
        [XmlElement]
        public ObservableCollection<SignalSetup> CollectionTwo { get; set; }
        [XmlAttribute]
        public bool IncludeAxisXIntoCollectionOne { get; set; }
        [XmlAttribute]
        public bool IncludeAxisXIntoCollectionTwo { get; set; }
        [XmlElement]
        public AnalysisType Type { get; set; }
        [XmlElement]
        public double Factor { get; set; }
        [XmlElement]
        public double Offset { get; set; }
        [XmlElement]
        public int StartIndex { get; set; }
        [XmlElement]
        public int EndIndex { get; set; }


        /// <summary>
        /// The clone's collections are new objects, so adding or removing items on the clone leaves
        /// this model's collections untouched.
        /// </summary>
        public object Clone()
        {
            AnalysisSetupModel model = new AnalysisSetupModel(this.Type)
            {
                Factor = this.Factor,
                Offset = this.Offset,
                StartIndex = this.StartIndex,
                EndIndex = this.EndIndex,
                IncludeAxisXIntoCollectionOne = this.IncludeAxisXIntoCollectionOne,
                IncludeAxisXIntoCollectionTwo = this.IncludeAxisXIntoCollectionTwo,
            };
            // The same SignalSetup instances are added, not copies, so editing an item through the
            // clone also changes it in the original.
            foreach (SignalSetup csetup in CollectionOne)
            {
                model.CollectionOne.Add(csetup);
            }
            foreach (SignalSetup csetup in this.CollectionTwo)
            {
                model.CollectionTwo.Add(csetup);
            }
            return model;
        }
    }
}
