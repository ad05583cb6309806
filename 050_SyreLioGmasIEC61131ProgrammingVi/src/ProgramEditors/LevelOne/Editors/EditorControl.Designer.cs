using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.Core.Base.Elements;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    public class EditorControl<T> : System.Windows.Forms.UserControl, IEditorControl, IStorableLayout
        where T : EditorPanel, new()
    {
        private System.ComponentModel.IContainer components = null;
        public virtual void InitWin32()
        {
            EditorPanel.AddWindow();
        }
        public EditorViewModel EditorViewModel { get { return EditorPanel.EditorViewModel; } set { EditorPanel.EditorViewModel = value; } }
        protected System.Windows.Forms.ToolStrip Menu { get; private set; }
        public T EditorPanel { get; set; }

        public EditorControl()
        {
            var editorPanel = new T();
            editorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            EditorPanel = editorPanel;
        }

        public void AddToolStripItem(ProgrammingToolStripItem item)
        {
            Menu.Items.Add(item);
        }

        public EditorPanel GetEditorPanel()
        {
            return EditorPanel;
        }

        #region IStorableLayout
        public virtual string Key
        {
            get
            {
                return this is IBaseEditor? string.Format("{0}.{1}", EditorViewModel.Component.Project.Name, EditorViewModel.Component.Name) : string.Empty;
            }
        }

        public virtual string Value
        {
            get
            {
                if (this is IBaseEditor)
                {
                    var programModel = EditorViewModel.Component as ProgramModel;
                    if (programModel != null)
                    {
                        if (programModel.ProgramLanguage == ProgramLanguage.SFC)
                        {
                            var sfcEditor = this as SfcEditor;
                            if(sfcEditor != null && sfcEditor.SfcLevelTwoEditor != null)
                            {
                                var sfcLevelTwoDobuleEditor = sfcEditor.SfcLevelTwoEditor as SfcLevelTwoDoubleEditor;
                                if(sfcLevelTwoDobuleEditor == null)
                                {
                                    var qualifierMode = sfcEditor.IsOneQualifierMode ? 1 : 3;
                                    var ref1 = sfcEditor.SfcLevelTwoEditor.IsStep?sfcEditor.SfcLevelTwoEditor.StepReference : 0;
                                    var ref12 = sfcEditor.SfcLevelTwoEditor.IsTransition?sfcEditor.SfcLevelTwoEditor.TransitionReference : 0;
                                    var qualifier1 = sfcEditor.SfcLevelTwoEditor.Qualifier;


                                    return string.Format("{0}{1}{0}{2}{3}{2}{4}{5}{4}{6}{7}{6}{8}{9}{8}{10}{11}{10}",
                                                                        "[Path]",
                                                                        programModel.Path,
                                                                        "[SfcLevelTwoQualifierMode]",
                                                                        qualifierMode,
                                                                        "[SfcLevelTwoSplitterDistance]",
                                                                        sfcEditor.SfcLevelTwoSplitterDistance,
                                                                        "[SfcLevelTwoStep1Ref]",
                                                                        ref1,
                                                                        "[SfcLevelTwoTransition1Ref]",
                                                                        ref12,
                                                                        "[SfcLevelTwoQualifier1]",
                                                                        qualifier1);
                                }
                                else
                                {
                                    var ref1 = 0;
                                    var ref12 = 0;
                                    var qualifier1 = 0;

                                    var ref2 = 0;
                                    var ref22 = 0;
                                    var qualifier2 = 0;

                                    if (sfcLevelTwoDobuleEditor.FirstTool != null)
                                    {
                                        ref1 = sfcLevelTwoDobuleEditor.FirstTool.IsStep ? sfcLevelTwoDobuleEditor.FirstTool.StepReference : 0;
                                        ref12 = sfcLevelTwoDobuleEditor.FirstTool.IsTransition ? sfcLevelTwoDobuleEditor.FirstTool.TransitionReference : 0;
                                        qualifier1 = sfcLevelTwoDobuleEditor.FirstTool.Qualifier;
                                    }

                                    if (sfcLevelTwoDobuleEditor.SecondTool != null)
                                    {
                                        ref2 = sfcLevelTwoDobuleEditor.SecondTool.IsStep ? sfcLevelTwoDobuleEditor.SecondTool.StepReference : 0;
                                        ref22 = sfcLevelTwoDobuleEditor.SecondTool.IsTransition ? sfcLevelTwoDobuleEditor.SecondTool.TransitionReference : 0;
                                        qualifier2 = sfcLevelTwoDobuleEditor.SecondTool.Qualifier;

                                        sfcLevelTwoDobuleEditor.UpdateSplitterDistanceInner();
                                    }

                                    return string.Format("{0}{1}{0}{2}{3}{2}{4}{5}{4}{6}{7}{6}{8}{9}{8}{10}{11}{10}{12}{13}{12}{14}{15}{14}{16}{17}{16}{18}{19}{18}",
                                                                        "[Path]",
                                                                        programModel.Path,
                                                                        "[SfcLevelTwoQualifierMode]",
                                                                        2,
                                                                        "[SfcLevelTwoSplitterDistance]",
                                                                        sfcEditor.SfcLevelTwoSplitterDistance,
                                                                        "[SfcLevelTwoSplitterDistanceInner]",
                                                                        sfcLevelTwoDobuleEditor.SplitterDistanceInner,
                                                                        "[SfcLevelTwoStep1Ref]",
                                                                        ref1,
                                                                        "[SfcLevelTwoTransition1Ref]",
                                                                        ref12,
                                                                        "[SfcLevelTwoQualifier1]",
                                                                        qualifier1,
                                                                        "[SfcLevelTwoStep2Ref]",
                                                                        ref2,
                                                                        "[SfcLevelTwoTransition2Ref]",
                                                                        ref22,
                                                                        "[SfcLevelTwoQualifier2]",
                                                                        qualifier2);
                                }                   
                            }
                        }

                        return string.Format("{0}{1}{0}",
                                                                "[Path]",
                                                                programModel.Path);
                    }
                    else
                    {
                        var graphicModel = EditorViewModel.Component as GraphicModel;
                        if(graphicModel != null)
                            return string.Format("{0}{1}{0}",
                                                                "[Path]",
                                                                graphicModel.Path);
                    }
                }
                return string.Empty;
            }
        }

        public virtual bool IsStorable
        {
            get
            {
                return !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(Value);
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
