/*
 * Starts homing on a GMAS network axis through its Axis.Home call, then writes the library's last
 * command log at debug level. A missing target or axis throws NoTargetSelectedException, and an
 * offline target throws TargetIsOfflineException. A target named Resource.None is skipped. The
 * parameterless Execute throws NotSupportedException.
 */
using System;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;

using SyreLio.Controller;

using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Tools.Action.GMAS
{
    public class AxisHomeAction : IActionBaseExt<GmasAxisCommandsModel>
    {
        /// <summary>
        /// Tool model
        /// </summary>
        private GmasAxisCommandsModel _toolModel;

        #region Implementation of IActionBaseExt<in GmasAxisCommandsModel>

        public void Execute(GmasAxisCommandsModel param)
        {
            _toolModel = param;
            
            // SelectedTarget is cast directly, so a target of another type throws
            // InvalidCastException here instead of the selection exception.
            if (_toolModel.SelectedTarget == null || ((GMASNetworkTargetModel)_toolModel.SelectedTarget).Axis == null)
            {
                throw new NoTargetSelectedException();
            }

            if (!_toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }

            
            try
            {
                // Home fills returnValue and jobId through ref; neither value is read afterwards.
                Int16 returnValue = 0;
                UInt32 jobId = 0;

                // A target named like Resource.None stands for no selection, so no home command is
                // sent.
                GMASNetworkTargetModel target = (GMASNetworkTargetModel)_toolModel.SelectedTarget;
                
                //deasign if "NONE" string
                if (target != null && !Resource.None.Equals(target.Name))
                {

                    //GMAS home
                    target.Axis.Home(ref returnValue,ref jobId);
                    ILog log = LogManager.GetLogger(typeof(GmasAxisCommandsModel));
                    log.Debug(MMCConnection.GetLastCommandLog(target.Axis.ConnectionHandle));
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Implementation of IActionBase

        public void Execute()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
