/*
 * Uploads a parameter snapshot from a Maestro target into an XML file in the temp folder and
 * signals a waiting caller when the upload ends. Execute stores the model and, only when the
 * selected target is a MaestroTargetModel, starts the upload through the target's
 * IGMASCommunication with start, progress and finish callbacks. On a successful finish the file is
 * parsed into the selected GmasParametersModel, IsSucceeded is set, ResetEvent is signalled and
 * the file is deleted. On a failed finish only ResetEvent is signalled. ResetEvent must be
 * assigned before Execute, because the finish callback calls Set on it.
 */
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System.Threading;
using System.Xml;
using SyreLio.Controller.Action;
using System.Collections.Generic;
using System;

namespace SyreLio.Tools.Action.GmasParameterExplorer
{
    public class LoadGmasParametersFromFileAction : IActionBaseExt<ParametersExplorerModel>
    {
        #region Consts        
        /// <summary>
        /// XML element and attribute names for parameter nodes; VALINDEX is a format string, so
        /// index 2 gives the attribute name VAL2.
        /// </summary>
        private const string TYPE = "TYPE";
        private const string Global = "Global";
        private const string NAME = "NAME";
        private const string MMCTYPE = "MMC";
        private const string TYPE4 = "4";
        private const string VECTORTYPE = "Vector";
        private const string SIZE = "SIZE";
        private const string VALINDEX = "VAL{0}";
        private const string VAL = "VAL";
        private const string MMC_PARAMETERS = "MMC_PARAMETERS";
        private const string REG_PARAMETERS = "REG_PARAMETERS";
        private const string ARR_PARAMETERS = "ARR_PARAMETERS";
        #endregion
        #region Members
        private ParametersExplorerModel _parametersExplorerModel;
        /// <summary>
        /// Assigned by the caller, which waits on it; set by OnUploadSnapshotFinish on both success
        /// and failure, and never set here when no upload starts.
        /// </summary>
        public ManualResetEvent ResetEvent { get; set; }
        /// <summary>
        /// True only after the finish callback reports Error.SUCCESS.
        /// </summary>
        public bool IsSucceeded { get; set; }

        #endregion Members

        #region Public Methods
        public void Execute(ParametersExplorerModel parametersExplorerModel)
        {
            // Cleared first so a result from an earlier run is not read by a caller that stops
            // waiting before the new upload finishes.
            IsSucceeded = false;
            _parametersExplorerModel = parametersExplorerModel;
            MaestroTargetModel maestroTarget = parametersExplorerModel.SelectedTarget as MaestroTargetModel;
            if (maestroTarget != null)
            {
                UploadSnapshotFromMaestro(maestroTarget);
            }
        }

        public void Execute()
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads one array per child node, keyed by the child's element name; a child without a
        /// SIZE attribute, or with a non-numeric SIZE, is skipped. Only the VAL attributes that
        /// exist are stored, so SIZE="3" with VAL0 and VAL2 gives keys 0 and 2 while the array is
        /// still built with size 3. A name already in the group is overwritten, and a null nodeList
        /// adds nothing.
        /// </summary>
        private void ReadArrParametersList(XmlNode nodeList, ParametersGroupType groupType, string targetName, GroupTypeAndParametersContainer group)
        {
            if (nodeList != null)
            {
                foreach (XmlNode friend in nodeList.ChildNodes)
                {
                    string nameArr = friend.Name;
                    XmlAttribute sizeAtribute = friend.Attributes[SIZE];
                    if (sizeAtribute == null)
                    {
                        continue;
                    }
                    int size = 0;
                    if (int.TryParse(sizeAtribute.InnerText, out size))
                    {
                        Dictionary<int, object> values = new Dictionary<int, object>();
                        for (int valAtribute = 0; valAtribute < size; valAtribute++)
                        {
                            XmlAttribute valValueAtribute = friend.Attributes[string.Format(VALINDEX, valAtribute)];
                            if (valValueAtribute != null)
                            {
                                values.Add(valAtribute, valValueAtribute.InnerText);
                            }
                        }
                        group.Parameters[nameArr] = new UploadedParameterArray(values, size) { ParameterName = nameArr };
                    }
                }
            }
        }
        /// <summary>
        /// Stores each child that has a VAL attribute as a single value holding the attribute text.
        /// Children without VAL are skipped, a repeated name overwrites the earlier entry, and a
        /// null nodeList adds nothing.
        /// </summary>
        private void ReadRegParametersList(XmlNode nodeList, ParametersGroupType groupType, string targetName, GroupTypeAndParametersContainer group)
        {
            if (nodeList != null)
            {
                foreach (XmlNode friend in nodeList.ChildNodes)
                {
                    XmlAttribute valAtribute = friend.Attributes[VAL];
                    if (valAtribute == null)
                    {
                        continue;
                    }
                    group.Parameters[friend.Name] = new UploadedParameterSingle() { ParameterName = friend.Name, Value = valAtribute.InnerText };
                }
            }
        }
        /// <summary>
        /// Returns the result of UploadParameterSnapshot, or false when the target has no
        /// IGMASCommunication or the upload throws. A recognised MMCException shows the device
        /// error and returns early, skipping the generic failure message. An unrecognised one
        /// leaves result false, so the generic message is shown.
        /// </summary>
        private bool UploadSnapshotFromMaestro(MaestroTargetModel maestroTarget)
        {
            var communication = maestroTarget.Communication as IGMASCommunication;
            bool result = false;

            if (communication != null)
            {
                // Removes any earlier snapshot so that an old file does not stay at that path.
                if (System.IO.File.Exists(System.IO.Path.GetTempPath() + "MMCParameters.xml"))
                {
                    DeleteParametersFile();
                }
                try
                {
                    // The call returns a result of its own, but the file is parsed only in
                    // OnUploadSnapshotFinish.
                    result = communication.UploadParameterSnapshot
                        (string.Format(@"{0}\{1}", System.IO.Path.GetTempPath(), "MMCParameters.xml"), OnUploadSnapshotStart, OnUploadSnapshotProgress, OnUploadSnapshotFinish);
                }
                catch (MMCException e)
                {
                    DeviceErrorMessage deviceError = new DeviceErrorMessage();
                    var isFound = DeviceErrorProcessor.Instance.CreateMaestroError(e, maestroTarget.Version, out deviceError);
                    if (isFound)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(deviceError);
                        return false;
                    }
                }
            }

            // Reached with false when the target has no IGMASCommunication, when the upload
            // returns false, or after an unrecognised MMCException.
            if (!result)
                ParameterExplorer.CommonFunctions.FailedToLoadMaestroParameters(maestroTarget.Name);

            return result;
        }

        private static void DeleteParametersFile()
        {
            System.IO.File.Delete(System.IO.Path.GetTempPath() + "MMCParameters.xml");
        }

        private void OnUploadSnapshotStart(int handle, LoadType type)
        {
        }

        private void OnUploadSnapshotProgress(int comHandle, LoadType type, uint dataSize, Stage stage)
        {
            double precent = dataSize / 5000.0;
        }

        private void OnUploadSnapshotFinish(int comHandle, LoadType type, Error error)
        {
            if (error == Error.SUCCESS)
            {
                MaestroTargetModel maestroTarget = _parametersExplorerModel.SelectedTarget as MaestroTargetModel;
                GMASParametersContainer tempContainer = maestroTarget.ParameterContainer;
                GmasParametersModel gmasModel = _parametersExplorerModel.SelectedModel as GmasParametersModel;

                // IsSucceeded is set whether ParseXML returns true or false. The container
                // captured before parsing is written back to the target only when ParseXML returns
                // true.
                if (ParameterExplorer.CommonFunctions.ParseXML(System.IO.Path.GetTempPath() + "MMCParameters.xml", gmasModel.GMASParametersContainerW, maestroTarget.Name, maestroTarget.Version))
                {
                    maestroTarget.ParameterContainer = tempContainer;
                }
                IsSucceeded = true;
                // Signalled before the file is deleted, so the waiting thread can resume while
                // deletion is still pending.
                ResetEvent.Set();
                DeleteParametersFile();
            }
            else
            {
                ResetEvent.Set();
            }
        }
        #endregion Private Methods               
    }
}
