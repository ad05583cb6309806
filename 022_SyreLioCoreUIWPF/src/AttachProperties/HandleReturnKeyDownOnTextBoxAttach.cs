using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.Core.UI.WPF.AttachProperties
{
    /// <summary>
    /// 当TextBox中按下Enter时不会换行
    /// </summary>
    public class HandleReturnKeyDownOnTextBoxAttach
    {
        /// <summary>
        /// <see cref="HandleReturnKeyDownOnTextBoxProperty"/> 依赖属性的 Getter方法
        /// </summary>
        /// <param name="textBox"></param>
        /// <returns></returns>
        public static bool GetHandleReturnKeyDownOnTextBox(TextBox textBox)
        {
            // The cast assumes the value is always a bool, which holds because the property is
            // registered as bool with default false.
            return (bool)textBox.GetValue(HandleReturnKeyDownOnTextBoxProperty);
        }
        /// <summary>
        /// <see cref="HandleReturnKeyDownOnTextBoxProperty"/> 依赖属性的 Setter方法
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="value"></param>
        public static void SetHandleReturnKeyDownOnTextBox(TextBox textBox, bool value)
        {
            textBox.SetValue(HandleReturnKeyDownOnTextBoxProperty, value);
        }
        /// <summary>
        /// 处理 是否附加事件 的依赖属性 <see cref="HandleReturnKeyDownOnTextBoxProperty"/> 改变时触发的方法
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnHandleReturnKeyDownOnTextBoxChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {

            TextBox textBox = d as TextBox;
            if (textBox == null) return;
            // Any value that is not a bool leaves the current subscription unchanged.
            if (!(e.NewValue is bool)) return;
            if ((bool)e.NewValue)//判断值是否true
            {
                textBox.AddHandler(FrameworkElement.PreviewKeyDownEvent,
                    new RoutedEventHandler(TextBox_KeyDownEvent));
            }
            else
            {
                // A new delegate for the same static method compares equal to the one added, so
                // this removes the earlier handler.
                textBox.RemoveHandler(FrameworkElement.PreviewKeyDownEvent,
                    new RoutedEventHandler(TextBox_KeyDownEvent));
            }
        }
        /// <summary>
        /// TextBox的KeyDown事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void TextBox_KeyDownEvent(object sender, RoutedEventArgs args)
        {
            // Key.Return and Key.Enter are the same enum value. PreviewKeyDownEvent always carries
            // KeyEventArgs, so the cast does not yield null.
            if ((args as KeyEventArgs).Key == Key.Return)//按下是Return，也是Entry
            {
                // Marking the preview handled keeps the TextBox from inserting a newline and
                // ordinary KeyDown handlers further up the route from receiving Enter.
                args.Handled = true;//关闭冒泡
            }
        }

        /// <summary>
        /// 附加是否附加"处理TextBox中Return事件"的属性
        /// </summary>
        public static readonly DependencyProperty HandleReturnKeyDownOnTextBoxProperty;
        static HandleReturnKeyDownOnTextBoxAttach()
        {
            // The change callback fires only when the value actually changes, so setting true
            // repeatedly does not stack handlers.
            HandleReturnKeyDownOnTextBoxProperty = DependencyProperty.RegisterAttached
                ("HandleReturnKeyDownOnTextBox",
                typeof(bool),
                typeof(HandleReturnKeyDownOnTextBoxAttach),
                new UIPropertyMetadata(false,//默认值
                new PropertyChangedCallback(OnHandleReturnKeyDownOnTextBoxChanged)));
        }
    }

}
