/*
 * Declares a bindable VM dependency property of type ParametersToolModelExtended on a Button
 * trigger action.
 */
using SyreLio.Tuner.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.ErrorMapping.View.Action
{
    public class OpenEditVerificationAction : TriggerAction<Button>
    {
        /// <summary>
        /// Because it is registered with a null default, VM reads null until a binding or setter
        /// supplies a model.
        /// </summary>
        public static readonly DependencyProperty VMProperty =
           DependencyProperty.Register("VM", typeof(ParametersToolModelExtended), typeof(OpenEditVerificationAction), new UIPropertyMetadata(null));
        public ParametersToolModelExtended VM
        {
            get { return (ParametersToolModelExtended)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// The action only carries VM to the button; its click runs nothing here.
        /// </summary>
        protected override void Invoke(object parameter)
        {
        }
    }
}
