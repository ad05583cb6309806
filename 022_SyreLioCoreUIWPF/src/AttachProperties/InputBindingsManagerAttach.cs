/*
 * Pushes a bound value back to its source when Enter is pressed. The attached value names which
 * DependencyProperty of the element to push, such as a TextBox's TextProperty. Setting it to a
 * non-null value subscribes a PreviewKeyDown handler, and setting it to null unsubscribes. On
 * Enter, the handler reads that property back from the event source and calls UpdateSource on its
 * binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SyreLio.Core.UI.WPF.AttachProperties
{
    /// <summary>
    /// 在键盘按下Entry时更新界面的数据
    /// </summary>
    public class InputBindingsManagerAttach
    {
        /// <summary>
        /// <see cref="UpdatePropertySourceEnterPressedProperty"/> Getter方法
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DependencyProperty GetUpdatePropertySourceEnterPressed(DependencyObject obj)
        {
            return (DependencyProperty)obj.GetValue(UpdatePropertySourceEnterPressedProperty);
        }

        /// <summary>
        /// <see cref="UpdatePropertySourceEnterPressedProperty"/> Setter方法
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetUpdatePropertySourceEnterPressed(DependencyObject obj, DependencyProperty value)
        {
            obj.SetValue(UpdatePropertySourceEnterPressedProperty, value);
        }
        /// <summary>
        /// 处理 附加依赖属性 <see cref="UpdatePropertySourceEnterPressedProperty"/> 属性发生变化的方法
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="e"></param>
        private static void OnUpdatePropertySourceEnterPressedPropertyChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            UIElement uiElement = dp as UIElement;
            if (uiElement == null) return;
            // When one property replaces another, both values are non-null, so the handler is
            // removed and then added again, leaving one subscription rather than two.
            if (e.OldValue != null)
                uiElement.PreviewKeyDown -= HandlePreviewKeyDown;
            if (e.NewValue != null)
                uiElement.PreviewKeyDown += HandlePreviewKeyDown;
        }
        /// <summary>
        /// 处理 PreviewKeyDown 事件的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // e.Source is the element the key event came from; DoUpdateSource reads the attached
            // property from that element, not from sender.
            if (e.Key == Key.Enter)//处理Enter
                DoUpdateSource(e.Source);
        }
        /// <summary>
        /// 处理指定源UpdateSource的方法
        /// </summary>
        /// <param name="source"></param>
        private static void DoUpdateSource(object source)
        {
            // A null result means no property was attached to this element, so there is nothing to
            // update.
            DependencyProperty prop = GetUpdatePropertySourceEnterPressed(source as DependencyObject);
            if (prop == null) return;
            UIElement uiElement = source as UIElement;
            if (uiElement == null) return;
            // GetBindingExpression returns null when the property has no Binding, for example when
            // it holds a local value, and then Enter changes nothing.
            BindingExpression be = BindingOperations.GetBindingExpression(uiElement, prop);
            if (be != null) be.UpdateSource();
        }
        /// <summary>
        ///键盘Enter键更新源属性值
        /// </summary>
        public static readonly DependencyProperty UpdatePropertySourceEnterPressedProperty =
            DependencyProperty.RegisterAttached("UpdatePropertySourceEnterPressed",
            typeof(DependencyProperty),
            typeof(InputBindingsManagerAttach),
            new UIPropertyMetadata(null, OnUpdatePropertySourceEnterPressedPropertyChanged));
    }
}
