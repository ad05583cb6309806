/*
 * Writes zeroed data to memory index 0x0300 of each configured slave in turn, addressing each
 * slave by its negated auto-increment position. It stops at the first failing write after
 * reporting that write's error code.
 */
using SyreLio.EtherCATConfig.Model;
using System;
using System.Windows.Input;

namespace SyreLio.EtherCATConfig.Command.DiagnosticMaster
{
    public class ResertAllCommand : ICommand
    {
        DiagnosticPageModel diagnosticModel;

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            diagnosticModel = parameter as DiagnosticPageModel;

            if (diagnosticModel != null)
            {
                foreach (var slave in diagnosticModel.EtherCATToolModel.ConfigMain.SlaveConfigList)
                {
                    // The stored auto-increment address is negated before use, so a stored 2
                    // becomes position -2.
                    short positionAddress = (short)(-slave.SlaveMain.AutoIncAddr);
                    byte[] data = BitConverter.GetBytes((UInt16)0);
                    int writeIOImageInput = EtherCATClient.CWriteMemoryByPosIndex(diagnosticModel.EtherCATToolModel.MasterHandle, 1, ref positionAddress, 0x0300, 32, data);
                    if (writeIOImageInput != 0)
                    {
                        diagnosticModel.EtherCATToolModel.EtherCATErrors.ShowErrorOutput($"CWriteMemoryByPosIndex", writeIOImageInput); 
                        // Slaves after the failing one are not written.
                        return;
                    }
                }
            }
        }
    }
}
