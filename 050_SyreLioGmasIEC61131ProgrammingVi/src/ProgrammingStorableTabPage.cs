/*
 * Saves and restores the layout of an editor tab as a key/value pair. Key names the edited model
 * as "Project.Name". Value packs the tab's splitter distances, layout type and auxiliary tab
 * indexes into one string, and adds extra fields when the model is an SFC program shown with a
 * level-two editor. IsStorable reports whether both strings are non-empty.
 */
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.Model;
using IBaseEditor = SyreLio.GmasIEC61131Programming.View.ProgramEditors.IBaseEditor;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using System.Windows.Forms.Design;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SfcLevelTwoDoubleEditor = SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo.SfcLevelTwoDoubleEditor;

namespace SyreLio.GmasIEC61131Programming.View
{
    public class ProgrammingStorableTabPage : ProgrammingModelPresenterTabPage, IStorableLayout
    {
        /// <summary>
        /// C'TOR
        /// </summary>
        /// <param name="pm"></param>
        public ProgrammingStorableTabPage(ProgrammingModel pm)
            : base(pm)
        {
        }

        /// <summary>
        /// C'TOR
        /// </summary>
        public ProgrammingStorableTabPage()
            : this(null)
        {
        }

        /// <summary>
        /// Key is read from MainTool's InnerModel. A ProgramModel is tried before a GraphicModel,
        /// and both give the same form, so project "P" with program "Main" yields "P.Main".
        /// </summary>
        public virtual string Key
        {
            get
            {
                var me = MainTool as IBaseEditor;
                if (me != null)
                {
                    var pm = me.InnerModel as ProgramModel;
                    if (pm != null)
                        return string.Format("{0}.{1}", pm.Project.Name, pm.Name);
                    var gm = me.InnerModel as GraphicModel;
                    if (gm != null)
                        return string.Format("{0}.{1}", gm.Project.Name, gm.Name);
                }
                // This is reached when MainTool is not an IBaseEditor or its model is neither
                // type. The empty result makes IsStorable false.
                return string.Empty;
            }
        }

        public virtual string Value
        {
            get
            {
                var me = MainTool as IBaseEditor;
                if (me != null)
                {
                    var pm = me.InnerModel as ProgramModel;
                    if (pm != null)
                    {
                        // The SFC fields are written only for an SFC program whose MainTool is an
                        // SfcEditor with a non-null level-two editor. Every other program falls
                        // through to the six-field format below.
                        if (pm.ProgramLanguage == ProgramLanguage.SFC)
                        {
                            var se = MainTool as SfcEditor;
                            if (se != null && se.SfcLevelTwoEditor != null)
                            {
                                // A single level-two editor yields one set of references, and a
                                // SfcLevelTwoDoubleEditor yields two sets. The type decides both
                                // the mode number and how many fields are written.
                                var sfcLevelTwoDoubleEditor = se.SfcLevelTwoEditor as SfcLevelTwoDoubleEditor;
                                if (sfcLevelTwoDoubleEditor == null)
                                {
                                    // The single-editor branch writes mode 1 or 3. Mode 2 is used
                                    // only by the double-editor branch, so the mode tells which
                                    // layout the string holds.
                                    int mode = se.IsOneQualifierMode ? 1 : 3;
                                    // A reference is stored only when the editor shows that kind
                                    // of element and is 0 otherwise. For example, a step with
                                    // reference 5 gives sRef 5 and tRef 0.
                                    int sRef = se.SfcLevelTwoEditor.IsStep ? se.SfcLevelTwoEditor.StepReference : 0;
                                    int tRef = se.SfcLevelTwoEditor.IsTransition ? se.SfcLevelTwoEditor.TransitionReference : 0;
                                    int qual = se.SfcLevelTwoEditor.Qualifier;
                                    // Each value sits between two copies of its tag, so Path "a"
                                    // becomes "[Path]a[Path]". This string holds eleven such
                                    // fields in a fixed order.
                                    return string.Format("{0}{1}{0}{2}{3}{2}{4}{5}{4}{6}{7}{6}{8}{9}{8}{10}{11}{10}{12}{13}{12}{14}{15}{14}{16}{17}{16}{18}{19}{18}{20}{21}{20}",
                                                         "[Path]", pm.Path, "[Layout]", (int)TabPageLayoutType, "[MainSplitterDistance]", MainSplitterDistance, "[AuxiliarySplitterDistance]", AuxiliarySplitterDistance, "[AuxiliaryTopTabIndex]", GetAuxiliaryTopTabIndex(), "[AuxiliaryBottomTabIndex]", GetAuxiliaryBottomTabIndex(), "[SfcLevelTwoQualifierMode]", mode, "[SfcLevelTwoSplitterDistance]", se.SfcLevelTwoSplitterDistance, "[SfcLevelTwoStep1Ref]", sRef, "[SfcLevelTwoTransition1Ref]", tRef, "[SfcLevelTwoQualifier1]", qual);
                                }
                                else
                                {
                                    // These stay 0 for any tool that is null, so a missing half
                                    // still gives a full fifteen-field string.
                                    int sRef1 = 0;
                                    int tRef1 = 0;
                                    int sRef2 = 0;
                                    int tRef2 = 0;
                                    int qual1 = 0;
                                    int qual2 = 0;
                                    if (sfcLevelTwoDoubleEditor.FirstTool != null)
                                    {
                                        sRef1 = sfcLevelTwoDoubleEditor.FirstTool.IsStep ? sfcLevelTwoDoubleEditor.FirstTool.StepReference : 0;
                                        tRef1 = sfcLevelTwoDoubleEditor.FirstTool.IsTransition ? sfcLevelTwoDoubleEditor.FirstTool.TransitionReference : 0;
                                        qual1 = sfcLevelTwoDoubleEditor.FirstTool.Qualifier;
                                    }
                                    
                                    if (sfcLevelTwoDoubleEditor.SecondTool != null)
                                    {
                                        sRef2 = sfcLevelTwoDoubleEditor.SecondTool.IsStep ? sfcLevelTwoDoubleEditor.SecondTool.StepReference : 0;
                                        tRef2 = sfcLevelTwoDoubleEditor.SecondTool.IsTransition ? sfcLevelTwoDoubleEditor.SecondTool.TransitionReference : 0;
                                        qual2 = sfcLevelTwoDoubleEditor.SecondTool.Qualifier;

                                        // This is called only when SecondTool exists, and before
                                        // SplitterDistanceInner is read below. Reading Value
                                        // therefore changes the double editor's state.
                                        sfcLevelTwoDoubleEditor.UpdateSplitterDistanceInner();
                                    }
                                    
                                    // Fifteen tagged fields are written: the six common ones, mode
                                    // 2, two splitter distances, then step, transition and
                                    // qualifier for the first tool and then for the second.
                                    return string.Format("{0}{1}{0}{2}{3}{2}{4}{5}{4}{6}{7}{6}{8}{9}{8}{10}{11}{10}{12}{13}{12}{14}{15}{14}{16}{17}{16}{18}{19}{18}{20}{21}{20}{22}{23}{22}{24}{25}{24}{26}{27}{26}{28}{29}{28}",
                                         "[Path]", pm.Path, "[Layout]", (int)TabPageLayoutType, "[MainSplitterDistance]",MainSplitterDistance, "[AuxiliarySplitterDistance]", AuxiliarySplitterDistance, "[AuxiliaryTopTabIndex]", GetAuxiliaryTopTabIndex(), "[AuxiliaryBottomTabIndex]", GetAuxiliaryBottomTabIndex(), "[SfcLevelTwoQualifierMode]", 2, "[SfcLevelTwoSplitterDistance]", se.SfcLevelTwoSplitterDistance, "[SfcLevelTwoSplitterDistanceInner]", ((SfcLevelTwoDoubleEditor) se.SfcLevelTwoEditor).SplitterDistanceInner, "[SfcLevelTwoStep1Ref]", sRef1, "[SfcLevelTwoTransition1Ref]", tRef1, "[SfcLevelTwoQualifier1]", qual1, "[SfcLevelTwoStep2Ref]", sRef2, "[SfcLevelTwoTransition2Ref]", tRef2, "[SfcLevelTwoQualifier2]", qual2);
                                }
                            }
                        }
                        // Non-SFC programs, and SFC programs without a level-two editor, get only
                        // the six common fields.
                        return string.Format("{0}{1}{0}{2}{3}{2}{4}{5}{4}{6}{7}{6}{8}{9}{8}{10}{11}{10}", "[Path]", pm.Path, "[Layout]", (int)TabPageLayoutType, "[MainSplitterDistance]", MainSplitterDistance, "[AuxiliarySplitterDistance]", AuxiliarySplitterDistance, "[AuxiliaryTopTabIndex]", GetAuxiliaryTopTabIndex(), "[AuxiliaryBottomTabIndex]", GetAuxiliaryBottomTabIndex());
                    }
                    var gm = me.InnerModel as GraphicModel;
                    // A graphic model uses the same six-field format as a plain program, with the
                    // graphic model's own Path.
                    if (gm != null)
                        return string.Format("{0}{1}{0}{2}{3}{2}{4}{5}{4}{6}{7}{6}{8}{9}{8}{10}{11}{10}", "[Path]", gm.Path, "[Layout]", (int)TabPageLayoutType, "[MainSplitterDistance]", MainSplitterDistance, "[AuxiliarySplitterDistance]", AuxiliarySplitterDistance, "[AuxiliaryTopTabIndex]", GetAuxiliaryTopTabIndex(), "[AuxiliaryBottomTabIndex]", GetAuxiliaryBottomTabIndex());
                }
                return string.Empty;
            }
        }

        public virtual bool IsStorable
        {
            // Value is evaluated only when Key is non-empty, because && short-circuits. This also
            // means the side effect on a double SFC editor runs only in that case.
            get { return !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(Value); }
        }
    }
}
