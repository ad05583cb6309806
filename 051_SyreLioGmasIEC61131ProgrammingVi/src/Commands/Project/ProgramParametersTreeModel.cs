/*
 * Builds the tree shown in a parameter grid from either an FBItem or a ProgramProperties. The
 * constructors split parameters by attribute into ProgramParametersEx groups held in Children. The
 * ITreeGridModel members expose a two-level shape to the grid: null as the root, groups below it
 * and parameters as leaves. ParamsNumber, Project and IsProjectConnected read across all groups,
 * and Dispose disposes each group.
 */
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.GmasIEC61131Programming.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Tree model for a parameter grid: the root holds up to three groups (inputs, in-out values,
    /// outputs), each group's rows are its parameters.
    /// </summary>
    public class ProgramParametersTreeModel : ITreeGridModel, IDisposable
    {
        public ProgramParametersTreeModel(FBItem item)
        {
            // Children is created before the null checks, so a null item or parameter list gives
            // an empty root, not a null collection.
            Children = new ObservableCollection<ProgramParametersEx>();

            if (item == null || item.Params == null)
                return;

            // In-out values are only shown when the block has inputs; with InpNum zero both
            // groups stay out even if parameters carry those attributes.
            if (item.InpNum > 0)
            {
                // A group takes the parameters with its attribute in the order they appear in
                // item.Params, and it is skipped when none match.
                var cnt = item.Params.Count(pp => pp.Attribute == ProgramParameterAttribute.Input);
                if (cnt > 0)
                {
                    var parameters = new ProgramParametersEx(item.Params.Program, ProgramParameterAttribute.Input);
                    foreach (var p in item.Params.Where(pp => pp.Attribute == ProgramParameterAttribute.Input))
                        parameters.Add(p);
                    Children.Add(parameters);
                }

                cnt = item.Params.Count(pp => pp.Attribute == ProgramParameterAttribute.InOut);
                if (cnt > 0)
                {
                    var parameters = new ProgramParametersEx(item.Params.Program, ProgramParameterAttribute.InOut);
                    foreach (var p in item.Params.Where(pp => pp.Attribute == ProgramParameterAttribute.InOut))
                        parameters.Add(p);
                    Children.Add(parameters);
                }
            }

            // Unlike the other groups, the output group depends only on OutNum, so it is added
            // even when no parameter has the Output attribute, and it then holds no rows.
            if (item.OutNum > 0)
            {
                var parameters = new ProgramParametersEx(item.Params.Program, ProgramParameterAttribute.Output);
                foreach (var p in item.Params.Where(pp => pp.Attribute == ProgramParameterAttribute.Output))
                    parameters.Add(p);
                Children.Add(parameters);
            }
        }

        /// <summary>
        /// Same grouping for a program's properties, but driven only by parameter attributes: a
        /// group is added only when it has at least one member, in the order inputs, in-out,
        /// outputs.
        /// </summary>
        public ProgramParametersTreeModel(ProgramProperties properties)
        {
            Children = new ObservableCollection<ProgramParametersEx>();

            if (properties == null || properties.Parameters == null)
                return;

            var cnt = properties.Parameters.Count(pp => pp.Attribute == ProgramParameterAttribute.Input);
            if (cnt > 0)
            {
                var parameters = new ProgramParametersEx(properties.Parameters.Program, ProgramParameterAttribute.Input);
                foreach (var p in properties.Parameters.Where(pp => pp.Attribute == ProgramParameterAttribute.Input))
                    parameters.Add(p);
                Children.Add(parameters);
            }

            cnt = properties.Parameters.Count(pp => pp.Attribute == ProgramParameterAttribute.InOut);
            if (cnt > 0)
            {
                var parameters = new ProgramParametersEx(properties.Parameters.Program, ProgramParameterAttribute.InOut);
                foreach (var p in properties.Parameters.Where(pp => pp.Attribute == ProgramParameterAttribute.InOut))
                    parameters.Add(p);
                Children.Add(parameters);
            }

            cnt = properties.Parameters.Count(pp => pp.Attribute == ProgramParameterAttribute.Output);
            if (cnt > 0)
            {
                var parameters = new ProgramParametersEx(properties.Parameters.Program, ProgramParameterAttribute.Output);
                foreach (var p in properties.Parameters.Where(pp => pp.Attribute == ProgramParameterAttribute.Output))
                    parameters.Add(p);
                Children.Add(parameters);
            }
        }

        /// <summary>
        /// Disposes each group in turn; the Children collection itself stays in place.
        /// </summary>
        public void Dispose()
        {
            if (Children == null)
                return;
            foreach (var c in Children)
                c.Dispose();
        }

        /// <summary>
        /// Total rows across all groups: two inputs and one output give 3. The result is 0 when
        /// Children is null.
        /// </summary>
        public int ParamsNumber
        {
            get
            {
                int ret = 0;
                if (Children != null)
                    ret += Children.Sum(pps => pps.Count);
                return ret;
            }
        }

        public ProjectModel Project
        {
            get
            {
                if (Children == null)
                    return null;

                // Walks the groups in order, then their parameters, and returns the first non-null
                // Project, or null when no parameter has one.
                return (from pps in Children
                        from pp in pps
                        where pp.Project != null
                        select pp.Project).FirstOrDefault();
            }
        }

        public bool IsProjectConnected
        {
            get
            {
                // False when no parameter carries a project.
                var project = this.Project;
                return project != null && project.IsProjectConnected;
            }
        }

        #region ITreeGridModel Members

        public ObservableCollection<ProgramParametersEx> Children { get; set; }

        /// <summary>
        /// A null parent is the root and yields the groups, and a group yields its own parameters.
        /// Any other object, such as a parameter, yields null.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
                return Children;
            return parent as ProgramParametersEx;
        }

        public bool HasChildren(object parent)
        {
            // The root always reports children, even when Children is empty. A group reports them
            // only if it holds at least one parameter, and a parameter never does.
            if (parent == null)
                return true;
            var pps = parent as ProgramParametersEx;
            return pps != null && pps.Count > 0;
        }

        public bool InitialExpanded(object parent)
        {
            // Every node starts expanded, so all parameters are visible when the grid first loads.
            return true;
        }

        #endregion
    }
}
