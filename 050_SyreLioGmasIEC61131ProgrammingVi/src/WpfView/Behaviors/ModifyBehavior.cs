namespace SyreLio.GmasIEC61131Programming.View.WpfView.Behaviors
{
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Forms.Integration;
    using System.Windows.Interactivity;

    using SyreLio.GmasIEC61131Programming.View.ProgramEditors;

    /// <summary>
    /// Behavior for <see cref="DependencyObject"/> to sets the modification flag.
    /// </summary>
    public class ModifyBehavior : Behavior<WindowsFormsHost>
    {
        /// <summary>
        /// The IsModified property.
        /// </summary>
        public static readonly DependencyProperty IsModifiedProperty = DependencyProperty.RegisterAttached(
            "IsModified",
            typeof(bool),
            typeof(ModifyBehavior),
            new PropertyMetadata(false));

        /// <summary>
        /// Listens to the hosted child, directly or through its owner, and pushes its modified
        /// state out through a binding.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // A child that is itself modifiable wins over one that only exposes a modifiable
            // owner.
            var modifiable = this.AssociatedObject.Child as IModifiable;
            if (modifiable == null)
            {
                var owner = this.AssociatedObject.Child as IModifiableOwner;
                if (owner != null)
                {
                    modifiable = owner.Modifiable;
                }
            }

            // If neither is found the binding is still set up, but the flag stays false.
            if (modifiable != null)
            {
                modifiable.Modified += this.OnModified;
            }

            // OneWayToSource binds against the host's DataContext, so a change to the attached
            // value is written into its IsModified member.
            var binding = new Binding("IsModified");
            binding.Mode = BindingMode.OneWayToSource;

            this.AssociatedObject.SetBinding(IsModifiedProperty, binding);
        }

        /// <summary>
        /// The event carries no value, so the flag is read back from the editor; a child that is
        /// not an editor never updates it.
        /// </summary>
        private void OnModified(object sender, System.EventArgs e)
        {
            var editor = this.AssociatedObject.Child as IBaseEditor;
            if (editor != null)
            {
                SetIsModified(this.AssociatedObject, editor.IsModified);
            }
        }

        /// <summary>
        /// Gettter for IsModified DependencyProperty
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/>
        /// </param>
        /// <returns>
        /// True if the hosted editor was modified, else false
        /// </returns>
        public static bool GetIsModified(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsModifiedProperty);
        }

        /// <summary>
        /// Setter for IsModified DependencyProperty
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/>
        /// </param>
        /// <param name="value">
        /// True if the hosted editor was modified, else false
        /// </param>
        public static void SetIsModified(DependencyObject obj, bool value)
        {
            obj.SetValue(IsModifiedProperty, value);
        }
    }
}
