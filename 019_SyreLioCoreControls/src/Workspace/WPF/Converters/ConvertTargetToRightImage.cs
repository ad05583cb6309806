/*
 * A multi-value converter that asks a tree model for a node's right-hand image name and turns it
 * into a BitmapImage from this assembly's Resources folder.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using SyreLio.Core.UI.Tree;

namespace SyreLio.Core.Controls.Workspace.WPF.Converters
{

    public class ConvertTargetToRightImage : IMultiValueConverter
    {
        /// <summary>
        /// A shared image, created once, that is returned whenever the tree gives no name.
        /// </summary>
        private static readonly BitmapImage _empty = new BitmapImage(new Uri("/SyreLio.Core.Controls;component/Resources/Empty.png", UriKind.RelativeOrAbsolute));

        /// <summary>
        /// Converters has return BitmapImage , when target is source of Tree
        /// </summary>
        /// <param name="values">[0]-it is TreeNodeModel, [1]-it is TreeModel- source of convert</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be present in this order, node first. Otherwise the converter
            // returns null, for example while the bindings are still unset.
            if (values[0] is TreeNodeModel && values[1] is TreeModel)
            {
                string imgName = ((TreeModel)values[1]).GetRightImage(values[0] as TreeNodeModel);
                if (string.IsNullOrEmpty(imgName))
                {
                    return _empty;
                }

                // ".png" is added to the name, so "Lock" loads Resources/Lock.png from this
                // assembly. A new image is created on each call.
                return new BitmapImage(new Uri("/SyreLio.Core.Controls;component/Resources/" + imgName + ".png", UriKind.RelativeOrAbsolute));
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
    }
}
