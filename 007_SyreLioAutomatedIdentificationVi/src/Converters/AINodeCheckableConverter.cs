/*
 * Decides whether a tree node is checkable from its TreeNodeType in values[0] and a connection
 * flag in values[1]; a flag that is not a bool counts as disconnected. Plant is always allowed.
 * When connected, Device, Weak, Gas, GMAS and Motor are also allowed, and when disconnected, Non,
 * Disconnect and Disable are.
 */
using SyreLio.Core.UI.Tree;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.AutomatedIdentification.View.Converters
{
    public class AINodeCheckableConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws if values[0] is not a TreeNodeType.
            var nodeType = (TreeNodeType)values[0];
            var isConnected = false;
            if (values[1] is bool)
            {
                isConnected = (bool)values[1];
            }

            var validTypes = new List<TreeNodeType>();
            validTypes.Add(TreeNodeType.Plant);
            if (isConnected)
            {
                validTypes.Add(TreeNodeType.Device);
                validTypes.Add(TreeNodeType.Weak);
                validTypes.Add(TreeNodeType.Gas);
                validTypes.Add(TreeNodeType.GMAS);
                validTypes.Add(TreeNodeType.Motor);
                validTypes.Add(TreeNodeType.GMAS);
            }
            else
            {
                validTypes.Add(TreeNodeType.Non);
                validTypes.Add(TreeNodeType.Disconnect);
                validTypes.Add(TreeNodeType.Disable);
            }

            // Example: Motor with isConnected false gives false, Disable with isConnected false
            // gives true, and Plant gives true either way.
            return validTypes.Contains(nodeType);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }

        #endregion IMultiValueConverter Methods
    }
}
