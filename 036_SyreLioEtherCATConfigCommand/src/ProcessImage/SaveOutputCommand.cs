/*
 * Writes a user-entered value into an output variable of the master's process image. Execute sends
 * an FMMU node to SaveOutputFmmu and handles a process image node itself. Both paths parse the new
 * value, cap the bit size and call EtherCATClient.SetOutputVariable with the master handle. A
 * nonzero return is shown with its code. Any exception, such as a size or offset too large for a
 * short, is shown as a general save error.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.EtherCAT;
using SyreLio.EtherCATConfig.Command.Fmmu;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.ErrorProcessing;

namespace SyreLio.EtherCATConfig.Command.ProcessImage
{
    public class SaveOutputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveOutputCommand));
        /// <summary>
        /// Holds the model of the last node handled; each call overwrites it.
        /// </summary>
        private EtherCATConfigToolModel _etherCATToolModel;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The execute.
        /// </summary>
        public void Execute()
        {
        }

        public void Execute(object parameter)
        {
            // The FMMU path computes its bit offset differently, so it is checked before the
            // process image cast.
            if (parameter is HierarchyFmmu)   // in case of Fmmu parameter
            {
                SaveOutputFmmu(parameter);
                return;
            }
                
            HierarchyProcessImage model = parameter as HierarchyProcessImage;
            if (model == null)
            {
                return;
            }
            _etherCATToolModel = model.EtherCATToolModel;
            if (_etherCATToolModel == null)
            {
                return;
            } 
            try
            {
                int ret = 0;
                // Convert.ToInt16 throws OverflowException above 32767, and that ends in the catch
                // below rather than writing to a wrong offset.
                short bitSize = Convert.ToInt16(model.BitSize);
                short bitOffset = Convert.ToInt16(model.PiOffset);
                int outValue;
                bool result = StringHelper.TryParseInt32(model.NewValue, out outValue);
                // When the value cannot be parsed, an error is shown and nothing is written.
                if (result == false)
                {
                    _etherCATToolModel.EtherCATErrors.ShowErrorOutput(Resources.Error_in_Output_Variable);
                    return;
                }
                // The value is an int, so at most 32 bits are written; for example, a BitSize of
                // 64 becomes 32.
                if (bitSize > 32)
                {
                    bitSize = 32;
                }
                ret = EtherCATClient.SetOutputVariable(_etherCATToolModel.MasterHandle, bitSize, bitOffset, outValue);
                // Zero means success; any other code is shown together with the function name.
                if (ret != 0)
                {
                    _etherCATToolModel.EtherCATErrors.ShowErrorOutputMessage("SetOutputVariable", ret);
                }
            } 
                catch (Exception ex)
                {
                Log.Error("Exception " + ex.Message);
                InternalErrorMessage deviceMessage = new InternalErrorMessage
                {
                    ErrorMessage = Resources.Error_in_Save_Output_Variable,
                    DetailsMessage = ex.Message,
                    ResolutionMessage = Resources.Please_check_user_permission_
                };
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceMessage, null, false);
            }
        }

        private void SaveOutputFmmu(object parameter)
        {
            HierarchyFmmu model = parameter as HierarchyFmmu;
            if (model == null)
            {
                return;
            }
            _etherCATToolModel = model.EtherCATToolModel;
            if (_etherCATToolModel == null)
            {
                return;
            }
            try
            {
                int ret = 0;
                short bitSize = Convert.ToInt16(model.BitSize);
                // Example: BitOfsset 3 and PiOffset 16 give a bit offset of 19; a sum above 32767
                // throws and is caught below.
                short bitOffset = Convert.ToInt16(Convert.ToInt16(model.BitOfsset) + model.PiOffset);  // this is physically address + bit offset inside physical address
                int outValue;
                bool result = StringHelper.TryParseInt32(model.NewValue, out outValue);
                if (result == false)
                {
                    _etherCATToolModel.EtherCATErrors.ShowErrorOutput(Resources.Error_in_Output_Variable);
                    return;
                }
                if (bitSize > 32)
                {
                    bitSize = 32;
                }
                // The write, the 32-bit cap and the error handling are the same as in the process
                // image path.
                ret = EtherCATClient.SetOutputVariable(_etherCATToolModel.MasterHandle, bitSize, bitOffset, outValue);
                if (ret != 0)
                {
                    _etherCATToolModel.EtherCATErrors.ShowErrorOutputMessage("SetOutputVariable", ret);
                }
            } 
                catch (Exception ex)
                {
                Log.Error("Exception " + ex.Message);
                InternalErrorMessage deviceMessage = new InternalErrorMessage
                {
                    ErrorMessage = Resources.Error_in_Save_Output_Variable,
                    DetailsMessage = ex.Message,
                    ResolutionMessage = Resources.Please_check_user_permission_
                };
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceMessage, null, false);
            }
        }
    }
}
