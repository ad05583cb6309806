/*
 * Fills in a GMAS network drive's HardwareType by reading an SDO through its parent Maestro's
 * connection. The parent is found by ParentGMASName and must be a MaestroTargetModel with non-null
 * Communication; otherwise the action logs and returns without changing the model. The uploaded
 * ushort is matched against four HardwareType values, and anything else maps to None. Any
 * exception sets HardwareType to None, and certain MMC failures also set BusError.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Communication.GMAS;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;
using System;

namespace SyreLio.Workspace.Action
{
    public   class GetNetwotkTargetParamsAction : IActionBaseExt<GMASNetworkTargetModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GetNetwotkTargetParamsAction));

        public void Execute(GMASNetworkTargetModel param)
        {
            if (param == null || param.ParentGMASName == null)
            {
                log.Error("Action Argument (TargetModel) is null or targetModel.ParentGMASName is null");
                return;
            }

            var temp = param;
            if (temp == null)
            {
                log.Error("Action Argument (TargetModel) is not GMASNetworkTargetModel");
                return;
            }



            // The parent is looked up by name among all workspace targets.
            TargetModel parentMaestroTarget = MainModel.Instance.Workspace.Targets.GetTarget(param.ParentGMASName);
            if (parentMaestroTarget == null)
            {
                log.Error("cannot find parent maestro target");
                return;
            }

            var maestro = parentMaestroTarget as MaestroTargetModel;
            if (maestro == null)
            {
                log.Error("maestro target returned is not MaestroTargetModel");
                return;
            }

            if(maestro.Communication==null)
            {
                log.Error("maestro.Communication   is null");
                return;
            }

            try
            {

                var comm = maestro.Communication as GMASCommunication;
                // The axis is opened by the drive's own name on the Maestro's connection handle.
                var mmcSingleAxis = new MMCSingleAxis(param.Name, comm.ConnectionHandle);
                ushort data;
                // Uploads index 0x2F05, subindex 0x00 into data, passing 1000 as the timeout
                // argument.
                mmcSingleAxis.UploadSDO(0x2F05, 0x00, out data, 1000);

                // The raw value is compared with each enum value cast to ushort. For example, data
                // equal to (ushort)HardwareType.ECAT yields ECAT, and any unmatched value yields
                // None.
                switch (data)
                {
                    case ((ushort)DraleLix.Drive.EASComponents.HardwareType.STAR):
                        param.HardwareType = DraleLix.Drive.EASComponents.HardwareType.STAR;
                        break;
                    case ((ushort)DraleLix.Drive.EASComponents.HardwareType.CAN):
                        param.HardwareType = DraleLix.Drive.EASComponents.HardwareType.CAN;
                        break;
                    case ((ushort)DraleLix.Drive.EASComponents.HardwareType.ECAT):
                        param.HardwareType = DraleLix.Drive.EASComponents.HardwareType.ECAT;
                        break;
                    case ((ushort)DraleLix.Drive.EASComponents.HardwareType.MLTM):
                        param.HardwareType = DraleLix.Drive.EASComponents.HardwareType.MLTM;
                        break;
                    default:
                        param.HardwareType = DraleLix.Drive.EASComponents.HardwareType.None;
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Set on every failure, so a failed read never leaves an earlier hardware type on
                // the model.
                param.HardwareType = DraleLix.Drive.EASComponents.HardwareType.None;

                if (ex is MMCException)
                {
                    var mmcException = ex as MMCException;
                    // BusError is set to true only for MMCError -282, -1 or -283, or when
                    // LibraryError is not None. Other failures leave BusError as it was, and it is
                    // never set to false here.
                    if ((int)mmcException.MMCError == -282
                        || (int)mmcException.MMCError == -1
                        || (int)mmcException.MMCError == -283
                        || mmcException.LibraryError != LibraryErrors.None)
                        param.BusError = true;
                }
            }
        }
    
        /// <summary>
        /// A network target argument is required, so this overload always throws.
        /// </summary>
        public void Execute()
        {
            throw new System.NotSupportedException("A network target is required.");
        }
    }
}
