using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Command;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Controls.TargetEditor;

namespace SyreLio.EtherCATConfig.Command
{
    /// <summary>
    /// Class GmasSetConfigModeCommand
    /// </summary>
    internal class GmasSetConfigModeCommand : ICommand
    {
        /// <summary>
        /// Class-wide logger, shared by every instance of this command.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(GmasSetConfigModeCommand));

        /// <summary>
        /// Return code that GetAdaptersInfo gives when the buffer is too small, in which case it
        /// writes the size it needs into the length argument.
        /// </summary>
        private const int ErrorBufferOverflow = 111;

        /// <summary>
        /// Result of the last controller call. RezultOKSt checks this value, so it must be set
        /// before RezultOK or RezultOKSt is called.
        /// </summary>
        private COMMAND_RESULT cRes;

        #region ICommand Members

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
        }

        /// <summary>
        /// Gets the subnet mask.
        /// </summary>
        /// <param name="defaultGateway">The default gateway.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="System.InvalidOperationException">GetAdaptersInfo failed</exception>
        protected static string GetSubnetMask(string defaultGateway)
        {
            // This mask is returned when no adapter address matches the given address.
            string strmask = "255.255.255.0";

            // The first call uses room for a single adapter record. With more adapters the call
            // reports overflow and the real size.
            long length = Marshal.SizeOf(typeof(IPHostTypeEditor.IP_ADAPTER_INFO));
            IntPtr adapterinfo = Marshal.AllocHGlobal(new IntPtr(length));
            int retval = IPHostTypeEditor.GetAdaptersInfo(adapterinfo, ref length);
            if (retval == ErrorBufferOverflow)
            {
                // Grow the buffer to the size reported by the first call and ask once more. If the
                // second call also fails, it falls through to the throw below.
                adapterinfo = Marshal.ReAllocHGlobal(adapterinfo, new IntPtr(length));
                retval = IPHostTypeEditor.GetAdaptersInfo(adapterinfo, ref length);
            }

            if (retval == 0)
            {
                // The adapters form a linked list inside the one unmanaged block. Only the head
                // pointer may be freed, so the walk uses a separate cursor.
                IntPtr currentAdapterInfo = adapterinfo;
                do
                {
                    var adapter = (IPHostTypeEditor.IP_ADAPTER_INFO)Marshal.PtrToStructure(
                           currentAdapterInfo, typeof(IPHostTypeEditor.IP_ADAPTER_INFO));
                    // Only each adapter's first listed IP address is compared, as an exact string
                    // match. Other addresses on the same adapter are never checked.
                    if (adapter.IpAddressList.IpAddress.Address.Equals(defaultGateway))
                    {
                        strmask = adapter.IpAddressList.IpMask.Address;
                        break;
                    }

                    // A Next pointer of zero marks the last adapter and ends the loop.
                    currentAdapterInfo = adapter.Next;
                }
                while (currentAdapterInfo != IntPtr.Zero);

                Marshal.FreeHGlobal(adapterinfo);
            }
            else
            {
                // Free the block before throwing so that the failure path does not leak it.
                Marshal.FreeHGlobal(adapterinfo);
                throw new InvalidOperationException("GetAdaptersInfo failed: " + retval);
            }

            return strmask;
        }

        /// <summary>
        /// Check if GMAS reply was correct
        /// </summary>
        /// <param name="im">The im.</param>
        /// <param name="gErr">Err - Description of the error, if return value is COMMAND_RESULT.OBJECT_RETURNED_ERROR.  Up to 63 characters</param>
        /// <param name="numErr">NumErr - Error number,  if return value is COMMAND_RESULT.OBJECT_RETURNED_ERROR</param>
        /// <returns><c>true</c> if [rezult ok st] [the specified im]; otherwise, <c>false</c>.</returns>
        protected bool RezultOKSt(IGMASCommunication im, GMAS_ERROR gErr, string numErr)
        {
            // Checks the stored cRes field, not any argument. Any result other than NOT_PROCESSED
            // or ERROR counts as success.
            switch (cRes)
            {
                case COMMAND_RESULT.LIBRARY_ERROR:
                    SetErrorNotProcced(gErr.Command.ToString());
                    return false;

                case COMMAND_RESULT.OBJECT_RETURNED_ERROR:

                    string str = String.Empty;

                    // If GetInfo returns null, str stays empty and the version query below still
                    // runs.
                    if (im.GetInfo() != null)
                    {
                        str = im.GetInfo().LastError;
                        if (string.IsNullOrEmpty(str))
                        {
                            // An ERROR result with no error text is only logged. No message is
                            // shown to the user.
                            Log.Error("ERROR:  IGMASCommunication.GetInfo().LastError return null");
                            return false;
                        }
                    }

                    {
                        string personality;
                        // The personality string from the version query selects how the error
                        // number is turned into a device error. It is only used when this query
                        // itself reports errorID 0.
                        im.GetVersion(out personality, ref gErr);
                        if (gErr.errorID == 0)
                        {
                            // LastError is shown only when it parses as an integer error id. Other
                            // text is dropped without a message.
                            if (int.TryParse(str, out var errId))
                            {
                                if (
                                    DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                                        errId, personality, out var error))
                                {
                                    ErrorDispatchingService.Instance.ShowErrorMessage(error);
                                }
                            }
                        }
                    }

                    return false;
            }

            return true;
        }

        /// <summary>
        /// Check if GMAS reply was correct
        /// </summary>
        /// <param name="im">The im.</param>
        /// <param name="gErr">Err - Description of the error, if return value is COMMAND_RESULT.OBJECT_RETURNED_ERROR.  Up to 63 characters</param>
        /// <param name="numErr">NumErr - Error number,  if return value is COMMAND_RESULT.OBJECT_RETURNED_ERROR</param>
        /// <returns><c>true</c> if [rezult ok] [the specified im]; otherwise, <c>false</c>.</returns>
        protected bool RezultOK(IGMASCommunication im, GMAS_ERROR gErr, string numErr)
        {
            // Delegates directly. Both names check the same stored result.
            return RezultOKSt(im, gErr, numErr);
        }

        /// <summary>
        /// Sets the errornot procced.
        /// </summary>
        /// <param name="nameFunction">The name function.</param>
        protected void SetErrorNotProcced(string nameFunction)
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error,
                                                              true, "CriticalError", nameFunction);
            Log.Error(String.Format("CriticalError" + nameFunction));
        }

        /// <summary>
        /// Determines whether this instance can execute the specified command parameter.
        /// </summary>
        /// <param name="parameter">A user defined data type.</param>
        /// <returns>true if the operation associated with this command can be successfully executed; false otherwise.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
