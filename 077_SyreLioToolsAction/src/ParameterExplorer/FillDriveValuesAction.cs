/*
 * Copies cached drive values into a parameter tree that is already built. Each row is read by its
 * full name from the target's up-to-date parameter container, and each non-info group is marked as
 * loaded or not loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class FillDriveValuesAction : IActionBaseExt<ParametersExplorerModel>
    {
        public void Execute(ParametersExplorerModel param)
        {
            SingleAxisTargetModel drive = param.SelectedTarget as SingleAxisTargetModel;

            FillValues(param.SelectedModel.Data, drive);
        }

        /// <summary>
        /// Returns true only if every row directly under children got a value. A nested group's
        /// result sets that group's Loaded flag but does not change the parent's result. For
        /// example, a group with rows A, B and C where only B is missing ends with Loaded = false.
        /// Info headers are skipped entirely.
        /// </summary>
        private static bool FillValues(IList children, SingleAxisTargetModel target)
        {
            bool ret = true;
            foreach (IChildrenContainer item in children)
            {
                TargetRow row = item as TargetRow;
                if (row != null)
                {
                    object val = null;
                    if (target.UpToDateParamsContainer.GetValueByFullName(row.Name, ref val))
                    {
                        row.Value = val;
                        continue;
                    }
                    else
                        ret = false;
                }
                else
                {
                    var header = item as ParametersExplorerHeader;
                    if (!header.IsInfo)
                    {
                        (item as ParametersExplorerHeader).Loaded = FillValues(item.Children, target);
                    }
                }

            }
            return ret;
        }


        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
