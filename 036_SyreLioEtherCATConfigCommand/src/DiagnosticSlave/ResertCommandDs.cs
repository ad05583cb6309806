/*
 * Zeroes two memory areas of the selected slave, 13 bytes at index 0x300 and then 3 bytes at
 * 0x310, both taken from one zero-filled buffer. Both writes run whatever the result of the first
 * one. Any failure is added to the tool model's error list and logged, while success only writes a
 * debug log entry.
 */
using Common.Logging;
using System;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.Model.Errors;

namespace SyreLio.EtherCATConfig.Command.DiagnosticSlave
{
    public class ResertCommandDs : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ResertCommandDs));
        private EtherCATConfigToolModel etherCATToolModel;

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event System.EventHandler CanExecuteChanged;

        /// <summary>
        /// This parameterless overload does nothing and is not the ICommand member.
        /// </summary>
        public void Execute()
        {
            ;
        }

        public void Execute(object parameter)
        {
            Log.Debug(nameof(Execute) + " ResertCommandDs");

            etherCATToolModel = parameter as EtherCATConfigToolModel;

            if (etherCATToolModel == null)
                return;

            const short INPUT_SIZE = 13;
            const short INPUT_OFFSET = 0x300;
            // A stored address of 4 is sent as position -4.
            short AutoIncAddr = (short)(-etherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr);
            short i;

            // Both writes send leading bytes from this buffer, so every byte must be zero.
            byte[] writebuffer = new byte[INPUT_SIZE];
            for (i = 0; i < INPUT_SIZE; i++)
            {
                writebuffer[i] = 0;
            }
            var returnValue = EtherCATClient.CWriteMemoryByPosIndex(etherCATToolModel.MasterHandle, 1, ref AutoIncAddr, INPUT_OFFSET, INPUT_SIZE, writebuffer);

            //Reset Expected errors
            var clearValue = EtherCATClient.CWriteMemoryByPosIndex(etherCATToolModel.MasterHandle, 1, ref AutoIncAddr, 0x310, (short)3, writebuffer);

            if ((returnValue != 0) || (clearValue != 0))
            {
                // When both writes fail, only the first write's code is turned into the message.
                string Message = EtherCATErrors.GetErrorMessage(returnValue != 0 ? returnValue : clearValue, "CWriteMemoryByPosIndex");
                etherCATToolModel.AddInErrorList(Resources.Error_Execute_ResertCommandDs___ + Message);
                Log.Error(Resources.Error_Execute_ResertCommandDs___ + Message);
                return;
            }
            else
            {
                Log.Debug("End Ok, " + nameof(Execute) + " ResertCommandDs");
            }
        }
    }
}
