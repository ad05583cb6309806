using System;
using System.Windows.Input;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Command.VelocityPosition
{
    /// <summary>
    /// Clears the controller of a velocity/position page: its velocity gain and zero and its
    /// position gain become 0 (and the low-pass filter of an identification page).
    /// </summary>
    public class ClearControllerCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is VelocityPositionBaseModel;
        }

        public void Execute(object parameter)
        {
            VelocityPositionBaseModel model = parameter as VelocityPositionBaseModel;
            if (model == null)
                return;

            model.VelocityControllerGain = 0;
            model.VelocityControllerZero = 0;
            model.PositionControllerGain = 0;

            VelocityPositionIdentificationModel identificationModel = model as VelocityPositionIdentificationModel;
            if (identificationModel != null)
            {
                identificationModel.LpfFrequency = 0;
            }
        }
    }
}
