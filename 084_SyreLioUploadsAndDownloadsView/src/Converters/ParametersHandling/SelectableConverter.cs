/*
 * Decides, for a WPF multi-binding, whether a tree node can be selected by handing its node type,
 * the target's dictionary name and the node model to a selection filter. The slot order matters:
 * values[0] is the node type, values[1] the filter, values[2] a target model or null, and
 * values[5] the node model.
 */
using System;
using System.Windows.Data;
using SyreLio.Target.Model;
using SyreLio.Core.UI.Tree;

namespace SyreLio.UploadsAndDownloads.View.Converters.ParametersHandling
{
    /// <summary>
    /// Object enable\disable converter based on selection filter
    /// </summary>
    public class SelectableConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns true when no filter is bound and the filter's answer when the slot types match.
        /// It returns false otherwise, including when values[2] is a non-null object that is not a
        /// TargetModel.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //null selection filter
            if (values[1] == null)
                return true;

            //all available items
            if ((values[0] is TreeNodeType) && (values[1] is ITreeNodeSelectionFilter) && (values[5] is TreeNodeModel))
            {

                //use the selection filter
                ITreeNodeSelectionFilter selectionFilter = values[1] as ITreeNodeSelectionFilter;

                if ((values[2] is TargetModel))
                    return selectionFilter.AcceptSelection((TreeNodeType)values[0], (values[2] as TargetModel).DictionaryName, (TreeNodeModel)values[5]);
                else if (values[2] == null)
                    return selectionFilter.AcceptSelection((TreeNodeType)values[0], null, (TreeNodeModel)values[5]);
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
