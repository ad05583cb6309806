/*
 * Builds the two-level tree behind a color settings grid. InitValues fills Children with five
 * groups in a fixed order, and each group holds color parameters from a GdiParameters store under
 * the GDIGLOBAL group. A color missing from the store is created from its built-in RGB default and
 * passed back to the store with SetParameter, and so is every color when defaults are requested.
 * The ITreeGridModel methods then expose that tree to the grid: a null parent means the root,
 * groups are the inner nodes and parameters are the leaves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Settings.Model;


namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class ColorTreeGridModel : ITreeGridModel
    {
        #region Ctor
        
        /// <summary>
        /// With useDefVal true, stored values are ignored and every color is built from its
        /// default. The single-argument constructor below passes false, so existing stored values
        /// are kept.
        /// </summary>
        public ColorTreeGridModel(GdiParameters parameters, bool useDefVal)
        {
            InitValues(parameters ,useDefVal);
        }

        public ColorTreeGridModel(GdiParameters parameters)
            : this(parameters, false)
        {

        }
        #endregion

        /// <summary>
        /// Children is assigned a new collection first, so a repeated call starts from empty
        /// instead of appending duplicate groups. Groups are added in the order GetChildren returns
        /// them: common (10 colors), FBD (2), LD (5), ST/IL (6), SFC (8).
        /// </summary>
        public void InitValues(GdiParameters parameters, bool useDefVal)
        {
            Children = new ObservableCollection<GroupOfParameters>();
            var commonColorGrp = new GroupOfParameters(SettingsDialogResources.CommonParametersGroupName);

            // Each default is RGB(r,g,b) followed by two more semicolon-separated fields, for
            // example RGB(0,0,0);1;0 for the normal color. The string is handed unparsed to
            // ColorGdiParameter.
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBNORMAL", 
                "RGB(0,0,0);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBTRUE", 
                "RGB(255,98,98);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBFALSE", 
                "RGB(147,201,255);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBTREEPRGSTOPPED", 
                "RGB(255,0,0);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBTREEPRGPAUSED", 
                "RGB(0,0,255);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBTOOLTIP", 
                "RGB(255,255,240);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBCOMMENT", 
                "RGB(0,128,0);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBTEXTKEYWORD", 
                "RGB(0,0,255);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBTEXTCONSTANT",
                "RGB(128,128,128);1;0", useDefVal);
            GetColorValue(parameters, commonColorGrp, "GDIGLOBAL", "RGBBACKGHOST",
               "RGB(128,128,128);1;0", useDefVal);
            Children.Add(commonColorGrp);

            var fbdColorGrp = new GroupOfParameters(SettingsDialogResources.FBD_EditorParametersGroupName);
            GetColorValue(parameters, fbdColorGrp, "GDIGLOBAL", "RGBLIGHTFBD",
                "RGB(255,255,255);1;0", useDefVal);
            GetColorValue(parameters, fbdColorGrp, "GDIGLOBAL", "RGBTYPESERROR",
                "RGB(255,0,0);1;0", useDefVal);
            Children.Add(fbdColorGrp);

            var ldColorGrp = new GroupOfParameters(SettingsDialogResources.LD_EditorParametersGroupName);
            GetColorValue(parameters, ldColorGrp, "GDIGLOBAL", "RGBBACKLD",
                "RGB(255,255,255);1;0", useDefVal);
            GetColorValue(parameters, ldColorGrp, "GDIGLOBAL", "RGBBACKSELECTLD",
                "RGB(255,239,223);1;0", useDefVal);
            GetColorValue(parameters, ldColorGrp, "GDIGLOBAL", "RGBGRIDLD",
                "RGB(220,220,220);1;0", useDefVal);
            GetColorValue(parameters, ldColorGrp, "GDIGLOBAL", "RGBCARETLD",
                "RGB(0,0,128);1;0", useDefVal);
            GetColorValue(parameters, ldColorGrp, "GDIGLOBAL", "RGBMARGINLD",
                "RGB(220,220,220);1;0", useDefVal);
            Children.Add(ldColorGrp);

            var stilColorGrp = new GroupOfParameters(SettingsDialogResources.ST_IL_EditorParametersGroupName);
            GetColorValue(parameters, stilColorGrp, "GDIGLOBAL", "RGBBACKST",
                "RGB(255,255,255);1;0", useDefVal);
            GetColorValue(parameters, stilColorGrp, "GDIGLOBAL", "RGBBACKIL",
                "RGB(255,255,255);1;0", useDefVal);
            GetColorValue(parameters, stilColorGrp, "GDIGLOBAL", "RGBTEXTDEFAULT",
                "RGB(0,0,0);1;0", useDefVal);
            GetColorValue(parameters, stilColorGrp, "GDIGLOBAL", "RGBTEXTSELECT",
                "RGB(255,255,255);1;0", useDefVal);
            GetColorValue(parameters, stilColorGrp, "GDIGLOBAL", "RGBTEXTSELECTBACK",
                "RGB(0,0,128);1;0", useDefVal);
            GetColorValue(parameters, stilColorGrp, "GDIGLOBAL", "RGBMARGINST",
                "RGB(220,220,220);1;0", useDefVal);
            Children.Add(stilColorGrp);

            var sfcColorGrp = new GroupOfParameters(SettingsDialogResources.SFC_EditorParametersGroupName);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBBACKSFC",
                "RGB(255,255,255);1;0", useDefVal);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBBACKSELECTSFC",
                "RGB(255,239,223);1;0", useDefVal);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBGRIDSFC", 
                "RGB(220,220,220);1;0", useDefVal);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBCARETSFC",
                "RGB(20,0,128);1;0", useDefVal);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBSTEPSFC",
               "RGB(210,210,255);1;0", useDefVal);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBTRANSSFC",
                "RGB(210,255,210);1;0", useDefVal);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBLOCKSFC",
                "RGB(255,0,0);1;0", useDefVal);
            GetColorValue(parameters, sfcColorGrp, "GDIGLOBAL", "RGBMARGINSFC",
                "RGB(220,220,220);1;0", useDefVal);
            Children.Add(sfcColorGrp);
        }

        /// <summary>
        /// Looks up one color and appends it to the given group. When useDefVal is true the lookup
        /// is skipped, so tmpVal stays null and the default path runs. When it is false, a stored
        /// value is reused as is. The group receives either the object returned by GetParameter or
        /// the new one passed to SetParameter, so grid edits act on that parameter object.
        /// </summary>
        private void GetColorValue(GdiParameters parameters, GroupOfParameters colorGrp, string grpName, string colorName, string defVal, bool useDefVal)
        {
            GdiParameter tmpVal = useDefVal ? null : parameters.GetParameter(grpName, colorName);
            if (tmpVal == null)
            {
                tmpVal = new ColorGdiParameter(grpName, colorName, defVal);
                // Gives the store an entry for this key even when it had none before.
                parameters.SetParameter(tmpVal);
            }

            colorGrp.Add(tmpVal);
        }

        public ObservableCollection<GroupOfParameters> Children { get; set; }
        /// <summary>
        /// A null parent asks for the root level, which is the group list. For any other object the
        /// cast returns the group itself, which the grid enumerates as its parameters. A leaf
        /// parameter yields null.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
            {
                return Children;
            }

            return parent as GroupOfParameters;
        }

        /// <summary>
        /// The root always reports children, even if Children is empty. A group counts only when it
        /// holds at least one parameter, and anything that is not a group never does.
        /// </summary>
        public bool HasChildren(object parent)
        {
            if (parent == null)
            {
                return true;
            }

            var parentAsGrp = parent as GroupOfParameters;
            return parentAsGrp != null && parentAsGrp.Count > 0;

        }

        /// <summary>
        /// Every node, root and groups alike, starts expanded, so all colors show as soon as the
        /// grid opens.
        /// </summary>
        public bool InitialExpanded(object parent)
        {
            return true;
        }
    }
}
