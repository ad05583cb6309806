/*
 * Builds a one-level tree for a tree grid that lists color parameters. The constructor fills the
 * tree through InitValues, which puts all parameter values under a single group named by a
 * resource string. The grid then walks the tree through GetChildren and HasChildren, where a null
 * parent means the root.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.GMASEventLogger.Model;
using SyreLio.GMASEventLogger.ViewModel.Properties;

namespace SyreLio.GMASEventLogger.ViewModel
{
    public class ColorDlgTreeGridModel : ITreeGridModel
    {
        public ObservableCollection<GroupOfParameters> Children { get; set; }

        public ColorDlgTreeGridModel(GdiParameters parameters)
        {
            InitValues(parameters);
        }

        public void InitValues(GdiParameters parameters)
        {
            // Replaces the whole collection, so calling InitValues again discards earlier groups
            // instead of appending to them.
            Children = new ObservableCollection<GroupOfParameters>();

            GroupOfParameters groupOfParameters = new GroupOfParameters(Resources.CommonGroupName);

            foreach (var item in parameters)
            {
                // Hard cast: any value that is not a ColorGdiParameter throws InvalidCastException
                // here, leaving Children as the new empty collection because the group is added
                // only after the loop.
                var param = (ColorGdiParameter)item.Value;
                groupOfParameters.Add(param);
            }

            // The group is added even when the parameters are empty, so the root always holds
            // exactly one group.
            Children.Add(groupOfParameters);
        }

        #region ITreeGridModel

        /// <summary>
        /// A non-group parent, such as a parameter leaf, yields null from the `as` cast.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            // Check for the top level.
            if (parent == null) return Children;

            // Check if parent instance is a group of parameters.
            return parent as GroupOfParameters;
        }

        public bool HasChildren(object parent)
        {
            // Check for the top level.
            if (parent == null) return true;

            // Children.
            var children = parent as GroupOfParameters;
            // An empty group reports no children, while the root always reports true.
            return children != null && children.Count > 0;
        }

        public bool InitialExpanded(object parent)
        {
            // Every node starts expanded, whatever its level.
            return true;
        }

        #endregion ITreeGridModel
    }
}
