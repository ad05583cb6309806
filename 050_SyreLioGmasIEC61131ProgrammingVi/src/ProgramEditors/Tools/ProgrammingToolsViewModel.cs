/*
 * The view model for a tool pane that belongs to a program, a graphic or a whole project. The POU
 * held by the base class decides which one applies. CreateControls must be called before use; it
 * builds a dictionary control and a properties control for that target and wraps each one through
 * ToolLayoutGrid.ToolBoxing. The bound view shows the wrapped boxes. Whether the properties tool
 * is visible is decided once, at construction, from the target's language or type. EnableDebugging
 * and CloseProject forward to both controls.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms.Integration;

using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.WpfView;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public class ProgrammingToolsViewModel : POUContainer, IProgramContainer, IGraphicContainer, IEditorContextOwner
    {
        #region Constructors

        /// <summary>
        /// A null program is named "Program" and a null graphic is named "Graphic", so the base
        /// class always receives a name.
        /// </summary>
        public ProgrammingToolsViewModel(ProgrammingModel programming, ProgramModel program)
            : this(programming, program, program == null ? "Program" : program.Name)
        {
        }

        public ProgrammingToolsViewModel(ProgrammingModel programming, GraphicModel graphic)
            : this(programming, graphic, graphic == null ? "Graphic" : graphic.NameWithoutExtension)
        {
        }

        public ProgrammingToolsViewModel(ProgrammingModel programming, IProjectContainer pou, string name)
            : base(name, pou)
        {
            ProgrammingModel = programming;
            SelectedToolType = ProgrammingToolType.Dictionary;
            // Hidden rather than Collapsed keeps the properties tool's layout space when it is not
            // shown. For example, an LD program is Visible and an SFC program is Hidden.
            PropertiesVisibility = IsGraphicsEnabled(pou) ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Program and Graphic both read and write the one base-class POU, so setting either
        /// replaces whatever was there.
        /// </summary>
        public ProgramModel Program
        {
            get { return POU as ProgramModel; }
            set 
            {
                POU = value;
                OnPropertyChanged("Program");
            }
        }

        public GraphicModel Graphic
        {
            get { return POU as GraphicModel; }
            set
            {
                POU = value;
                OnPropertyChanged("Graphic");
            }
        }

        /// <summary>
        /// The context is taken from the program first, then the graphic, then the project. Null is
        /// returned only when none of them is set.
        /// </summary>
        public IEditorContext EditorContext
        {
            get
            {
                if (Program != null)
                {
                    return Program.EditorContext;
                }
                if (Graphic != null)
                {
                    return Graphic.EditorContext;
                }
                if (Project != null)
                {
                    return Project.EditorContext;
                }
                return null;
            }
        }

        ProgrammingModel _ProgrammingModel;
        public ProgrammingModel ProgrammingModel
        {
            get { return _ProgrammingModel; }
            set
            {
                _ProgrammingModel = value;
                OnPropertyChanged("ProgrammingModel");
            }
        }

        /// <summary>
        /// The program case is checked first, then the graphic. Otherwise both controls are built
        /// for the project. Each assignment goes through the property setter so the boxed element
        /// is rebuilt too.
        /// </summary>
        public void CreateControls()
        {
            if (Program != null)
            {
                Dictionary = new DictionaryControl(ProgrammingModel, Program);
                Properties = new PropertiesControl(Program);

                return;
            }

            if (Graphic != null)
            {
                Dictionary = new DictionaryControl(ProgrammingModel, Graphic);
                Properties = new PropertiesControl(Graphic);

                return;
            }

            Dictionary = new DictionaryControl(ProgrammingModel, Project);
            Properties = new PropertiesControl(Project);
        }

        DictionaryControl _Dictionary;
        /// <summary>
        /// The setter wraps the control right away and raises changes for both the control and its
        /// box. DictionaryBox has no setter, so it changes only here.
        /// </summary>
        public DictionaryControl Dictionary
        {
            get { return _Dictionary; }
            set 
            {
                _Dictionary = value;
                _DictionaryBox = ToolLayoutGrid.ToolBoxing(value);
                OnPropertyChanged("Dictionary");
                OnPropertyChanged("DictionaryBox");
            }
        }

        FrameworkElement _DictionaryBox;
        public FrameworkElement DictionaryBox
        { 
            get { return _DictionaryBox; } 
        }

        PropertiesControl _Properties;
        /// <summary>
        /// Works the same way as Dictionary: PropertiesBox is rebuilt and announced whenever a new
        /// control is assigned.
        /// </summary>
        public PropertiesControl Properties
        {
            get { return _Properties; }
            set 
            {
                _Properties = value;
                _PropertiesBox = ToolLayoutGrid.ToolBoxing(value);
                OnPropertyChanged("Properties");
                OnPropertyChanged("PropertiesBox");
            }
        }

        FrameworkElement _PropertiesBox;
        public FrameworkElement PropertiesBox
        {
            get { return _PropertiesBox; }
        }

        ProgrammingToolType _SelectedToolType;
        public ProgrammingToolType SelectedToolType
        {
            get { return _SelectedToolType; }
            set 
            {
                _SelectedToolType = value;
                OnPropertyChanged("SelectedToolType");
            }
        }

        Visibility _PropertiesVisibility;
        public Visibility PropertiesVisibility
        {
            get { return _PropertiesVisibility; }
            set 
            {
                _PropertiesVisibility = value;
                OnPropertyChanged("PropertiesVisibility");
            }
        }

        #endregion

        #region Graphics enable

        /// <summary>
        /// A GraphicModel always enables graphics. A ProgramModel depends on its language. Any
        /// other container, including null, gives false.
        /// </summary>
        public static bool IsGraphicsEnabled(IProjectContainer model)
        {
            if (model is GraphicModel)
            {
                return true;
            }
            ProgramModel program = model as ProgramModel;
            if (program == null)
            {
                return false;
            }
            return IsGraphicEnabled(program.ProgramLanguage);
        }

        /// <summary>
        /// Only LD and FBD enable graphics. SFCGRID, SFC, ANY and any language not listed here return false.
        /// </summary>
        static bool IsGraphicEnabled(ProgramLanguage language)
        {
            switch (language)
            {
                case ProgramLanguage.SFCGRID:
                case ProgramLanguage.SFC:
                case ProgramLanguage.ANY:
                    return false;
                case ProgramLanguage.LD:
                case ProgramLanguage.FBD:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Decides by ComponentType rather than by the object's runtime type. Program components
        /// are cast to ProgramModel to read their language.
        /// </summary>
        public static bool IsGraphicsEnabled(ComponentModel component)
        {
            switch (component.ComponentType)
            {
                case ComponentType.Program:
                    return IsGraphicEnabled((component as ProgramModel).ProgramLanguage);
                case ComponentType.Graphic:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region Debugging

        public void EnableDebugging(bool enable)
        {
            if (Dictionary != null)
            {
                Dictionary.EnableDebugging(enable);
            }
            if (Properties != null)
            {
                Properties.EnableDebugging(enable);
            }
        }

        #endregion

        #region Close

        /// <summary>
        /// Each control is told to close its project first. Then, if its box is a WindowsFormsHost,
        /// the host is disposed; otherwise the control itself is disposed.
        /// </summary>
        public void CloseProject()
        {
            if (Dictionary != null)
            {
                Dictionary.CloseProject();
                WindowsFormsHost host = DictionaryBox as WindowsFormsHost;
                if (host != null)
                {
                    host.Dispose();
                }
                else
                {
                    Dictionary.Dispose();
                }
            }
            if (Properties != null)
            {
                Properties.CloseProject();
                WindowsFormsHost host = PropertiesBox as WindowsFormsHost;
                if (host != null)
                {
                    host.Dispose();
                }
                else
                {
                    Properties.Dispose();
                }
            }
        }
        
        #endregion
    }
}
