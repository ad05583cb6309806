using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Core.UI.WPF.AttachProperties
{
    /// <summary>
    /// 按钮失去焦点时将IsLostFocus属性重置为false
    /// </summary>
    public class LostFocusAttached
    {
        // Using a DependencyProperty as the backing store for IsLostFocus.
        //This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsLostFocusProperty =
            DependencyProperty.RegisterAttached("IsLostFocus", typeof(bool), typeof(LostFocusAttached),
            new UIPropertyMetadata(false, new PropertyChangedCallback(IsLostFocusChanged)));

        /// <summary>
        /// <see cref="IsLostFocusProperty"/>属性Getter
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetIsLostFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLostFocusProperty);
        }

        /// <summary>
        /// <see cref="IsLostFocusProperty"/>属性Setter
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetIsLostFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLostFocusProperty, value);
        }

        /// <summary>
        /// 处理<see cref="IsLostFocusProperty"/>属性发生变化的方法
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsLostFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only Buttons react. On other elements the value is stored but no handler is
            // attached.
            var button = d as Button;
            if (button != null)
            {
                bool? isLostFocus = e.NewValue as bool?;
                // A null or non-bool value is treated as false.
                if (isLostFocus ?? false)
                {
                    //添加"按钮失去焦点"事件
                    button.LostFocus += button_LostFocus;
                }
                else
                {
                    //移除"按钮失去焦点"事件
                    button.LostFocus -= button_LostFocus;
                }
            }
        }

        /// <summary>
        /// 处理"按钮失去焦点"事件的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void button_LostFocus(object sender, RoutedEventArgs e)
        {
            // The sender is always a Button, because this handler is only ever attached to
            // Buttons.
            var button = sender as Button;
            //赋值false
            button.SetCurrentValue(LostFocusAttached.IsLostFocusProperty, false);
        }
    }
}
