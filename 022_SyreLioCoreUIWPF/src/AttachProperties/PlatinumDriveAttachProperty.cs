/*
 * Defines an inheritable IsPlatinum flag: set once on a container, its descendants read the same
 * value through GetIsPlatinum unless they set their own.
 */
using System.Windows;

namespace SyreLio.Core.UI.WPF.AttachProperties
{
    /// <summary>
    /// 白金伺服驱动器的附加属性
    /// </summary>
    public class PlatinumDriveAttachProperty
    {
        /// <summary>
        /// Inherits makes the value flow down the element tree; the default is false.
        /// </summary>
        public static readonly DependencyProperty IsPlatinumProperty =
            DependencyProperty.RegisterAttached("IsPlatinum", typeof(bool), typeof(PlatinumDriveAttachProperty),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsPlatinum(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPlatinumProperty);
        }

        public static void SetIsPlatinum(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPlatinumProperty, value);
        }

    }
}
