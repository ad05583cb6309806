/*
 * Holds a GMAS communication object and builds a list of connection entries from an axes-group
 * map, one entry per map pair, then passes each entry with that communication object to
 * CommunicationHelper to refresh its reference. GetVersion and GmasSave forward straight to the
 * communication object, so GMASCommunication must be assigned before any of these members are
 * used.
 */
using SyreLio.Tools.Model.FunctionBlock;
using SyreLio.Communication.GMAS;
using System.Collections.Generic;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    public class GmasParameterConnectionHelper
    {
        public IGMASCommunication GMASCommunication { get;  set; }
        List<ConnectionInfo> allAxes = new List<ConnectionInfo>();
        public void SetAxesGroupList(Dictionary<int, string> axesGroupList)
        {
            // The list is emptied on every call, so passing null leaves it empty rather than
            // keeping the previous axes.
            allAxes.Clear();

            ConnectionInfo connectionInfo = null;
            AxisType axis;
            if (axesGroupList != null)
            {
                foreach (var axisPair in axesGroupList)
                {
                    // Keys of zero or below become SingleAxis and positive keys MultipleAxis; for
                    // example key 0 gives SingleAxis and key 3 gives MultipleAxis.
                    axis = axisPair.Key <= 0 ? AxisType.SingleAxis : AxisType.MultipleAxis;
                    connectionInfo = new ConnectionInfo(axisPair.Value, axis);
                    allAxes.Add(connectionInfo);
                }

                for (int i = 0; i < allAxes.Count; i++)
                {
                    ConnectionInfo axis1 = allAxes[i];
                    // The reference is refreshed through a local copy, and an axis the helper
                    // replaces is stored back in allAxes.
                    CommunicationHelper.GetUpdatedAxisReference(ref axis1, GMASCommunication);
                    allAxes[i] = axis1;
                }
            }
        }
        internal string GetVersion()
        {
            GMAS_ERROR error = null;
            string version;
            if (GMASCommunication.GetVersion(out version, ref error) == Communication.Base.COMMAND_RESULT.COMMAND_OK)
            {
                return version;
            }

            // Any result other than COMMAND_OK ends in an InvalidOperationException with no
            // message, so callers only learn that the read failed.
            throw new System.InvalidOperationException();
        }

        internal void GmasSave()
        {
            GMAS_ERROR error = new GMAS_ERROR();
            GMASCommunication.Save();
        }
    }
}
