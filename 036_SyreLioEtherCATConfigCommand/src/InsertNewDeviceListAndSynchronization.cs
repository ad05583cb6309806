/*
 * Inserts the devices found by a network scan into the configuration and refreshes the tree.
 * Execute stores the tool model in the inherited EtherCATToolModel property and hands
 * NewScanDriverList to the inherited InsertDeviceListAndImportEsiFile; on failure it sets
 * StatusICommand to false and stops. On success it builds the topology only when the controller
 * personality for the target version reports one of two PI manager features. It then raises the
 * tree update, marks the configuration full and sets StatusICommand to true.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using SyreLio.Target.Model;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command
{
    public class InsertNewDeviceListAndSynchronization:EtherCATConfigCommand,  ICommand 
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InsertNewDeviceListAndSynchronization));
        public bool CanExecute(object parameter)
        {
           return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            Log.Info(string.Format("Execute on InsertNewDeviceListAndSynchronization"  ));
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
           
            if (EtherCATToolModel == null)
            {
                return;
            }

           
            if(!InsertDeviceListAndImportEsiFile(EtherCATToolModel.NewScanDriverList))
            {
                EtherCATToolModel.StatusICommand = false;
             return;
            }

            // Application.DoEvents processes pending window messages so the UI can repaint between
            // the long steps.
            Application.DoEvents();
            var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.CONTROLLER, EtherCATToolModel.GMASTarget.Version) as MaestroPersonality;
            

            if (personality != null)
            {
                var isPiManager = false;

              
                if (personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2) || personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER3)) 
                {
                    isPiManager = true;
                }

                if (isPiManager)
                {

                    MakeTopology();
                }
             
            }

            EtherCATToolModel.InvokeUpdateTreeEvent(new EventArgs());
            EtherCATToolModel.FullConfiguration = true;

            Application.DoEvents();

            EtherCATToolModel.StatusICommand = true;
        }


    }
}
