/*
 * Drives EtherCATTopology from the user interface. Assigning the tool model creates a fresh
 * topology bound to the model's current master handle. MakeTopology builds that topology and
 * writes predecessor ports back into the configuration, and the failure results it checks are
 * reported in message panels.
 */
using Common.Logging;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCATConfig.Model.Properties;
using System.IO;
using System.Windows.Forms;

namespace SyreLio.EtherCATConfig.Model.Topology
{
   public   class EtherCATTopologyModel 
    {
       private EtherCATConfigToolModel _etherCATToolModel;
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATTopologyModel));

        /// <summary>
        /// Stops with an error panel when no topology exists or its handle is 0, and again when
        /// building fails. SetSectionPreviousPort runs only after a successful build.
        /// </summary>
        public void MakeTopology()
        {
            Log.Debug(" *************** START MakeTopology *******************");
            if (Topology == null || Topology.MasterHandle == 0)
            {
                MessagePanel.ShowErrorMessagePanel(Resource.EtherCAT_Topology, Resource.Invalid_EtherCAT_Master_Handle_, MessageBoxButtons.OK);
                Log.Debug(" *************** ERROR MakeTopology *******************");
                return;

            }

            if (!Topology.MakeTopology())
            {
                MessagePanel.ShowErrorMessagePanel(Resource.EtherCAT_Topology, Resource.Can_not_make_EtherCAT_Topology_, MessageBoxButtons.OK);
                Log.Debug(" *************** ERROR MakeTopology *******************");
                return;

            }

            Topology.SetSectionPreviousPort();
            Log.Debug(" *************** END MakeTopology *******************");
        }


        public void SaveTopologyToXML()
        {
            if (Topology == null)
            {
                MessagePanel.ShowErrorMessagePanel(Resource.EtherCAT_Topology, Resource.Invalid_EtherCAT_Master_Handle_, MessageBoxButtons.OK);
                return;
            }


            string path = ("C:\\Temp\\EtherCAT Topology.xml");


            // The topology is written to a fixed file only when that directory already exists;
            // otherwise nothing is saved and no message is shown.
            if (Directory.Exists("C:\\Temp") && !string.IsNullOrEmpty(path))
            {
                EtherCATTopologyXML t = new EtherCATTopologyXML(Topology, path);
                t.Save();
                
            }
       }

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set 
            { 
                _etherCATToolModel = value;
                // Each assignment replaces Topology with a new instance using the model's
                // MasterHandle at this moment, dropping any slaves built before. A later handle
                // change in the model is not seen until the model is assigned again.
                EtherCATTopology topology = new EtherCATTopology(_etherCATToolModel.MasterHandle);
                topology.EtherCATToolModel = _etherCATToolModel;
                Topology=topology;
            }
        }

        //
        // Summary:
        //     *** Topology ***.
        public EtherCATTopology Topology { get; set; }

     }
    
}
