/*
 * Backs a settings page for IEC programming options by editing a clone of the application's
 * current settings, which reaches the live settings only when SaveData runs. The constructor takes
 * the clone and wires the relay commands. Assigning Model rebuilds the color tree and the prefix
 * collection, and the prefix setter in turn derives primitive and complex subsets exposed as views
 * sorted by DataType. Each bound property reads and writes through Model with null guards and
 * raises PropertyChanged for its own name plus any names derived from it. Reset and font-edit
 * commands change parts of the clone and raise the notifications bindings need to re-read it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Data;
using System.Windows.Forms;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using GalaSoft.MvvmLight.Command;
using Math=System.Math;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// View model bound by name to the page; every property name passed to OnPropertyChanged must
    /// match a public property exactly, or the binding for it is never refreshed.
    /// </summary>
    public class GmasIECProgrammingSettingsViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Working copy of the settings, not the live object; see the constructor and SaveData.
        /// </summary>
        private GmasIECProgrammingSettings model;
        /// <summary>
        /// Grid model over Model.GdiParams; replaced whenever Model is set or colors are reset.
        /// </summary>
        private ColorTreeGridModel colorTree;
        /// <summary>
        /// Full prefix list that SaveData turns back into parameters; the two fields below are
        /// derived from it and are rebuilt together with it in the PrefixCollection setter.
        /// </summary>
        private PrefixObservableCollection prefixCollection;
        private PrefixObservableCollection primitivePrefixCollection;
        private PrefixObservableCollection complexPrefixCollection;

        /// <summary>
        /// Read once from the live settings when the instance is created, so later changes to the
        /// live DisplayName do not reach this field.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.GmasIECProgrammingSettings.DisplayName;

        #endregion

        /// <summary>
        /// Cloning first and then assigning through the Model setter, rather than the field, makes
        /// ColorTree and PrefixCollection get built before any binding reads them.
        /// </summary>
        public GmasIECProgrammingSettingsViewModel()
        {
            GmasIECProgrammingSettings settings =
                EASApplicationContext.Instance.CurrentSettingsModel.GmasIECProgrammingSettings;

            // The as cast yields null if Clone returns some other type; then Model stays null and
            // every property below falls back to its default value and ignores writes.
            Model = settings.Clone() as GmasIECProgrammingSettings;

            // Commands take parameterless private handlers; each handler guards against a null
            // Model on its own.
            EditTextualFontCommand = new RelayCommand(EditTextualFont);
            EditGraphicalFontCommand = new RelayCommand(EditGraphicalFont);

            ResetFontsToDefaultCommand = new RelayCommand(ResetFontsToDefault);
            ResetColorsToDefaultCommand = new RelayCommand(ResetColorsToDefault);
            ResetPrefixesToDefaultCommand = new RelayCommand(ResetPrefixesToDefault);
            ResetTooltipsToDefaultCommand = new RelayCommand(ResetTooltipsToDefault);
        }
        #region Properties

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;

                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Setting Model raises its own notification first, then assigns ColorTree and
        /// PrefixCollection, which raise theirs; bindings on the simple flags are not notified
        /// here.
        /// </summary>
        public GmasIECProgrammingSettings Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
                OnPropertyChanged("Model");

                // When null is assigned, ColorTree and PrefixCollection keep whatever they held
                // from the previous Model.
                if (Model != null)
                {
                    ColorTree = new ColorTreeGridModel(Model.GdiParams);
                    PrefixCollection = new PrefixObservableCollection(Model.PrefixParams, Model.HwDefRoot);
                }
            }
        }

        /// <summary>
        /// Each simple flag follows one pattern: the getter returns false while Model is null, and
        /// the setter returns without notifying, so the UI does not see a change it could not
        /// store.
        /// </summary>
        public bool FindPouInTheTree
        {
            get
            {
                return Model != null && Model.FindPouInTheTree;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                Model.FindPouInTheTree = value;
                OnPropertyChanged("FindPouInTheTree");
            }
        }

        public bool PromptBeforeRunning
        {
            get
            {
                return Model != null && Model.PromptBeforeRunning;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                Model.PromptBeforeRunning = value;
                OnPropertyChanged("PromptBeforeRunning");
            }
        }

        public bool RenameVarInFiles
        {
            get
            {
                return Model != null && Model.RenameVarInFiles;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                Model.RenameVarInFiles = value;
                OnPropertyChanged("RenameVarInFiles");
            }
        }

        public bool ShowLineNumbersInST
        {
            get
            {
                return Model != null && Model.ShowLineNumbersInST;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                Model.ShowLineNumbersInST = value;
                OnPropertyChanged("ShowLineNumbersInST");
            }
        }

        public bool ShowGrid
        {
            get
            {
                return Model != null && Model.ShowGrid;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                Model.ShowGrid = value;
                OnPropertyChanged("ShowGrid");
            }
        }

        public bool ShowVariablesEditor
        {
            get
            {
                return Model != null && Model.ShowVariablesEditor;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                Model.ShowVariablesEditor = value;
                OnPropertyChanged("ShowVariablesEditor");
            }
        }

        /// <summary>
        /// Maps two independent boolean flags in the model onto one three-way choice for the UI.
        /// </summary>
        public InsertFBMode InsertFBMode
        {
            get
            {
                if (Model != null)
                {
                    // AutoDeclareInstance is tested first, so if both flags are true in stored
                    // settings the getter reports AutoDeclareInstance.
                    if (Model.AutoDeclareInstance)
                    {
                        return InsertFBMode.AutoDeclareInstance;
                    }

                    if (Model.PromptInstance)
                    {
                        return InsertFBMode.PromptInstance;
                    }
                }

                // Reached when Model is null or both flags are false.
                return InsertFBMode.WithoutInstance;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                // Every branch writes both flags, so after any set at most one of them is true;
                // for example choosing PromptInstance clears AutoDeclareInstance even if it was
                // set before.
                switch (value)
                {
                    case InsertFBMode.AutoDeclareInstance:
                        Model.AutoDeclareInstance = true;
                        Model.PromptInstance = false;
                        break;

                    case InsertFBMode.PromptInstance:
                        Model.AutoDeclareInstance = false;
                        Model.PromptInstance = true;
                        break;

                    default:
                        Model.AutoDeclareInstance = false;
                        Model.PromptInstance = false;
                        break;
                }

                OnPropertyChanged("InsertFBMode");
            }
        }

        /// <summary>
        /// The seven TooltipEdit properties and the seven TooltipDebug properties below share one
        /// shape: each needs both Model and its tooltip object to be non-null, otherwise reads give
        /// false and writes are dropped.
        /// </summary>
        public bool TooltipEditShowType
        {
            get
            {
                return Model != null && Model.TooltipEdit != null && Model.TooltipEdit.ShowType;
            }

            set
            {
                if (Model == null || Model.TooltipEdit == null)
                {
                    return;
                }

                Model.TooltipEdit.ShowType = value;
                OnPropertyChanged("TooltipEditShowType");
            }
        }

        public bool TooltipEditShowDimension
        {
            get
            {
                return Model != null && Model.TooltipEdit != null && Model.TooltipEdit.ShowDimension;
            }

            set
            {
                if (Model == null || Model.TooltipEdit == null)
                {
                    return;
                }

                Model.TooltipEdit.ShowDimension = value;
                OnPropertyChanged("TooltipEditShowDimension");
            }
        }

        public bool TooltipEditShowProperties
        {
            get
            {
                return Model != null && Model.TooltipEdit != null && Model.TooltipEdit.ShowProperties;
            }

            set
            {
                if (Model == null || Model.TooltipEdit == null)
                {
                    return;
                }

                Model.TooltipEdit.ShowProperties = value;
                OnPropertyChanged("TooltipEditShowProperties");
            }
        }

        public bool TooltipEditShowSymbol
        {
            get
            {
                return Model != null && Model.TooltipEdit != null && Model.TooltipEdit.ShowSymbol;
            }

            set
            {
                if (Model == null || Model.TooltipEdit == null)
                {
                    return;
                }

                Model.TooltipEdit.ShowSymbol = value;
                OnPropertyChanged("TooltipEditShowSymbol");
            }
        }

        public bool TooltipEditShowInitValue
        {
            get
            {
                return Model != null && Model.TooltipEdit != null && Model.TooltipEdit.ShowInitValue;
            }

            set
            {
                if (Model == null || Model.TooltipEdit == null)
                {
                    return;
                }

                Model.TooltipEdit.ShowInitValue = value;
                OnPropertyChanged("TooltipEditShowInitValue");
            }
        }

        public bool TooltipEditShowTag
        {
            get
            {
                return Model != null && Model.TooltipEdit != null && Model.TooltipEdit.ShowTag;
            }

            set
            {
                if (Model == null || Model.TooltipEdit == null)
                {
                    return;
                }

                Model.TooltipEdit.ShowTag = value;
                OnPropertyChanged("TooltipEditShowTag");
            }
        }

        public bool TooltipEditShowDescription
        {
            get
            {
                return Model != null && Model.TooltipEdit != null && Model.TooltipEdit.ShowDescription;
            }

            set
            {
                if (Model == null || Model.TooltipEdit == null)
                {
                    return;
                }

                Model.TooltipEdit.ShowDescription = value;
                OnPropertyChanged("TooltipEditShowDescription");
            }
        }

        /// <summary>
        /// Same pattern as the TooltipEdit group, applied to Model.TooltipDebug.
        /// </summary>
        public bool TooltipDebugShowType
        {
            get
            {
                return Model != null && Model.TooltipDebug != null && Model.TooltipDebug.ShowType;
            }

            set
            {
                if (Model == null || Model.TooltipDebug == null)
                {
                    return;
                }

                Model.TooltipDebug.ShowType = value;
                OnPropertyChanged("TooltipDebugShowType");
            }
        }

        public bool TooltipDebugShowDimension
        {
            get
            {
                return Model != null && Model.TooltipDebug != null && Model.TooltipDebug.ShowDimension;
            }

            set
            {
                if (Model == null || Model.TooltipDebug == null)
                {
                    return;
                }

                Model.TooltipDebug.ShowDimension = value;
                OnPropertyChanged("TooltipDebugShowDimension");
            }
        }

        public bool TooltipDebugShowProperties
        {
            get
            {
                return Model != null && Model.TooltipDebug != null && Model.TooltipDebug.ShowProperties;
            }

            set
            {
                if (Model == null || Model.TooltipDebug == null)
                {
                    return;
                }

                Model.TooltipDebug.ShowProperties = value;
                OnPropertyChanged("TooltipDebugShowProperties");
            }
        }

        public bool TooltipDebugShowSymbol
        {
            get
            {
                return Model != null && Model.TooltipDebug != null && Model.TooltipDebug.ShowSymbol;
            }

            set
            {
                if (Model == null || Model.TooltipDebug == null)
                {
                    return;
                }

                Model.TooltipDebug.ShowSymbol = value;
                OnPropertyChanged("TooltipDebugShowSymbol");
            }
        }

        public bool TooltipDebugShowInitValue
        {
            get
            {
                return Model != null && Model.TooltipDebug != null && Model.TooltipDebug.ShowInitValue;
            }

            set
            {
                if (Model == null || Model.TooltipDebug == null)
                {
                    return;
                }

                Model.TooltipDebug.ShowInitValue = value;
                OnPropertyChanged("TooltipDebugShowInitValue");
            }
        }

        public bool TooltipDebugShowTag
        {
            get
            {
                return Model != null && Model.TooltipDebug != null && Model.TooltipDebug.ShowTag;
            }

            set
            {
                if (Model == null || Model.TooltipDebug == null)
                {
                    return;
                }

                Model.TooltipDebug.ShowTag = value;
                OnPropertyChanged("TooltipDebugShowTag");
            }
        }

        public bool TooltipDebugShowDescription
        {
            get
            {
                return Model != null && Model.TooltipDebug != null && Model.TooltipDebug.ShowDescription;
            }

            set
            {
                if (Model == null || Model.TooltipDebug == null)
                {
                    return;
                }

                Model.TooltipDebug.ShowDescription = value;
                OnPropertyChanged("TooltipDebugShowDescription");
            }
        }

        public RelayCommand ResetTooltipsToDefaultCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Resets each tooltip object by assigning its Value string instead of the individual Show
        /// flags, then notifies every flag property, since each getter reads from the tooltip
        /// object and bindings must re-read all of them.
        /// </summary>
        private void ResetTooltipsToDefault()
        {
            if (Model == null)
            {
                return;
            }

            // A null tooltip object is skipped without notifications, and the other group is still
            // reset.
            if (Model.TooltipEdit != null)
            {
                Model.TooltipEdit.Value = "0,1,8";

                OnPropertyChanged("TooltipEditShowType");
                OnPropertyChanged("TooltipEditShowDimension");
                OnPropertyChanged("TooltipEditShowProperties");
                OnPropertyChanged("TooltipEditShowSymbol");
                OnPropertyChanged("TooltipEditShowInitValue");
                OnPropertyChanged("TooltipEditShowTag");
                OnPropertyChanged("TooltipEditShowTag");
                OnPropertyChanged("TooltipEditShowDescription");
            }

            if (Model.TooltipDebug != null)
            {
                Model.TooltipDebug.Value = "0";

                OnPropertyChanged("TooltipDebugShowType");
                OnPropertyChanged("TooltipDebugShowDimension");
                OnPropertyChanged("TooltipDebugShowProperties");
                OnPropertyChanged("TooltipDebugShowSymbol");
                OnPropertyChanged("TooltipDebugShowInitValue");
                OnPropertyChanged("TooltipDebugShowTag");
                OnPropertyChanged("TooltipDebugShowTag");
                OnPropertyChanged("TooltipDebugShowDescription");
            }
        }

        /// <summary>
        /// Raises a notification on every set, so replacing the grid model rebinds the whole color
        /// tree.
        /// </summary>
        public ColorTreeGridModel ColorTree
        {
            get
            {
                return colorTree;
            }

            set
            {
                colorTree = value;
                OnPropertyChanged("ColorTree");
            }
        }

        public RelayCommand ResetColorsToDefaultCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Builds a fresh grid model over the same GdiParams, passing true as the second argument
        /// where the Model setter passes only the parameters, and assigns it through the ColorTree
        /// setter so the grid rebinds.
        /// </summary>
        private void ResetColorsToDefault()
        {
            if (Model == null)
            {
                return;
            }

            ColorTree = new ColorTreeGridModel(Model.GdiParams, true);
        }

        /// <summary>
        /// Fallback values here and in TextualFontSize match what ResetFontsToDefault writes, so a
        /// page with no font object shows the same values as a reset one.
        /// </summary>
        public string TextualFontFamily
        {
            get
            {
                if (Model == null || Model.TextualFont == null)
                {
                    return "Courier New";
                }

                return Model.TextualFont.FontFamily;
            }

            set
            {
                if (Model == null || Model.TextualFont == null)
                {
                    return;
                }

                // Also notifies TextualFont because that read-only summary is computed from the
                // model's font object.
                Model.TextualFont.FontFamily = value;
                OnPropertyChanged("TextualFontFamily");
                OnPropertyChanged("TextualFont");
            }
        }

        public float TextualFontSize
        {
            get
            {
                if (Model == null || Model.TextualFont == null)
                {
                    return 10;
                }

                return Model.TextualFont.FontSize;
            }

            set
            {
                if (Model == null || Model.TextualFont == null)
                {
                    return;
                }

                Model.TextualFont.FontSize = value;
                OnPropertyChanged("TextualFontSize");
                OnPropertyChanged("TextualFont");
            }
        }

        /// <summary>
        /// Read-only text for display; it has no setter, so it only changes when a family or size
        /// setter or a reset raises its name.
        /// </summary>
        public string TextualFont
        {
            get
            {
                if (Model == null || Model.TextualFont == null)
                {
                    return "Courier New, 10";
                }

                return Model.TextualFont.Value;
            }
        }

        public RelayCommand EditTextualFontCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Opens a Windows Forms font dialog seeded with the current family and size and writes
        /// back only on OK; any other result leaves the model unchanged.
        /// </summary>
        private void EditTextualFont()
        {
            // FixedPitchOnly limits the dialog to monospaced fonts.
            FontDialog fontDlg = new FontDialog {  Font = new Font(TextualFontFamily, TextualFontSize), FixedPitchOnly = true };
            if (fontDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            TextualFontFamily = fontDlg.Font.Name;
            // The dialog size is rounded to a whole number with banker's rounding before storing,
            // e.g. 10.5 becomes 10 and 11.5 becomes 12, so the stored size is always integral.
            TextualFontSize = (int)Math.Round(fontDlg.Font.Size, MidpointRounding.ToEven);
        }

        public string GraphicalFontFamily
        {
            get
            {
                if (Model == null || Model.GraphicalFont == null)
                {
                    return "Arial";
                }

                return Model.GraphicalFont.FontFamily;
            }

            set
            {
                if (Model == null || Model.GraphicalFont == null)
                {
                    return;
                }

                Model.GraphicalFont.FontFamily = value;
                OnPropertyChanged("GraphicalFontFamily");
                OnPropertyChanged("GraphicalFont");
            }
        }

        public float GraphicalFontSize
        {
            get
            {
                if (Model == null || Model.GraphicalFont == null)
                {
                    return 10;
                }

                return Model.GraphicalFont.FontSize;
            }

            set
            {
                if (Model == null || Model.GraphicalFont == null)
                {
                    return;
                }

                Model.GraphicalFont.FontSize = value;
                OnPropertyChanged("GraphicalFontSize");
                OnPropertyChanged("GraphicalFont");
            }
        }

        /// <summary>
        /// Unlike TextualFont, this summary is the family name alone, so a size change does not
        /// alter the displayed text.
        /// </summary>
        public string GraphicalFont
        {
            get
            {
                return GraphicalFontFamily;
            }
        }

        public RelayCommand EditGraphicalFontCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Seeds the dialog with the graphical family and size, with no monospace restriction.
        /// </summary>
        private void EditGraphicalFont()
        {
            FontDialog fontDlg = new FontDialog { Font = new Font(GraphicalFontFamily, GraphicalFontSize) };
            if (fontDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Only the family is copied back from the dialog; GraphicalFontSize keeps its previous
            // value whatever size was chosen.
            GraphicalFontFamily = fontDlg.Font.Name;
        }

        public RelayCommand ResetFontsToDefaultCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Writes the same defaults that the font getters fall back to, Courier New 10 and Arial
        /// 10, then notifies each derived name so the family, size and summary bindings all
        /// refresh.
        /// </summary>
        private void ResetFontsToDefault()
        {
            if (Model == null)
            {
                return;
            }

            // Only Model is checked for null here; the font objects are dereferenced directly.
            Model.TextualFont.FontFamily = "Courier New";
            Model.TextualFont.FontSize = 10;

            OnPropertyChanged("TextualFontFamily");
            OnPropertyChanged("TextualFontSize");
            OnPropertyChanged("TextualFont");

            Model.GraphicalFont.FontFamily = "Arial";
            Model.GraphicalFont.FontSize = 10;

            OnPropertyChanged("GraphicalFontFamily");
            OnPropertyChanged("GraphicalFontSize");
            OnPropertyChanged("GraphicalFont");
        }

        /// <summary>
        /// Stored directly on Model; SaveData also passes this value into
        /// PrefixCollection.ToParams.
        /// </summary>
        public bool UsePrefixes
        {
            get
            {
                return Model != null && Model.UsePrefixes;
            }

            set
            {
                if (Model == null)
                {
                    return;
                }

                Model.UsePrefixes = value;
                OnPropertyChanged("UsePrefixes");
            }
        }

        /// <summary>
        /// Any assignment, including null, rebuilds the two derived collections and raises all
        /// three names so the full list and both sorted views rebind together.
        /// </summary>
        public PrefixObservableCollection PrefixCollection
        {
            get
            {
                return prefixCollection;
            }

            set
            {
                prefixCollection = value;

                if (value != null)
                {
                    // Clone(true) feeds the primitive view and Clone(false) the complex view; both
                    // are made from the collection just assigned.
                    primitivePrefixCollection = prefixCollection.Clone(true);
                    complexPrefixCollection = prefixCollection.Clone(false);
                }
                else
                {
                    primitivePrefixCollection = null;
                    complexPrefixCollection = null;
                }

                OnPropertyChanged("PrefixCollection");
                OnPropertyChanged("PrimitivePrefixCollection");
                OnPropertyChanged("ComplexPrefixCollection");
            }
        }


        /// <summary>
        /// Returns the WPF default view of the primitive subset with an ascending sort on DataType.
        /// </summary>
        public ICollectionView PrimitivePrefixCollection
        {
            get
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(primitivePrefixCollection);
                // The sort description is added on each read of this getter, to whatever default
                // view CollectionViewSource returns for the collection.
                view.SortDescriptions.Add(new SortDescription("DataType", ListSortDirection.Ascending));
                return view;
            }
        }

        /// <summary>
        /// Same as PrimitivePrefixCollection, for the complex subset.
        /// </summary>
        public ICollectionView ComplexPrefixCollection
        {
            get
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(complexPrefixCollection);
                view.SortDescriptions.Add(new SortDescription("DataType", ListSortDirection.Ascending));
                return view;
            }
        }

        public RelayCommand ResetPrefixesToDefaultCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Rebuilds the prefix parameters from a fixed table instead of editing the current
        /// collection, so entries the user added or renamed are discarded.
        /// </summary>
        private void ResetPrefixesToDefault()
        {
            if (Model == null)
            {
                return;
            }

            GdiParameters prefixParams = new GdiParameters();
            // Sets the USEPREFIX boolean to true alongside the table.
            prefixParams.SetParameter(new BooleanGdiParameter("PREFIX", "USEPREFIX", true));
            // Each entry pairs a sequence number, a prefix and an IEC data type; the table runs
            // from 1 for BOOL to 15 for STRING.
            prefixParams.SetParameter(new PrefixGdiParameter(1, "b", "BOOL"));
            prefixParams.SetParameter(new PrefixGdiParameter(2, "si", "SINT"));
            prefixParams.SetParameter(new PrefixGdiParameter(3, "us", "USINT"));
            prefixParams.SetParameter(new PrefixGdiParameter(4, "by", "BYTE"));
            prefixParams.SetParameter(new PrefixGdiParameter(5, "i", "INT"));
            prefixParams.SetParameter(new PrefixGdiParameter(6, "u", "UINT"));
            prefixParams.SetParameter(new PrefixGdiParameter(7, "w", "WORD"));
            prefixParams.SetParameter(new PrefixGdiParameter(8, "di", "DINT"));
            prefixParams.SetParameter(new PrefixGdiParameter(9, "ud", "UDINT"));
            prefixParams.SetParameter(new PrefixGdiParameter(10, "dw", "DWORD"));
            prefixParams.SetParameter(new PrefixGdiParameter(11, "li", "LINT"));
            prefixParams.SetParameter(new PrefixGdiParameter(12, "r", "REAL"));
            prefixParams.SetParameter(new PrefixGdiParameter(13, "lr", "LREAL"));
            prefixParams.SetParameter(new PrefixGdiParameter(14, "t", "TIME"));
            prefixParams.SetParameter(new PrefixGdiParameter(15, "str", "STRING"));

            // The new parameters replace the model's before the collection is rebuilt, because the
            // PrefixObservableCollection constructor reads them from Model.PrefixParams.
            Model.PrefixParams = prefixParams;
            // Assigning through the setter also regenerates the primitive and complex subsets and
            // notifies their views.
            PrefixCollection = new PrefixObservableCollection(Model.PrefixParams, Model.HwDefRoot);

            // Raised so bindings re-read Model.UsePrefixes after the parameters were replaced.
            OnPropertyChanged("UsePrefixes");
        }

        #endregion

        /// <summary>
        /// Commits the page: the prefix list is converted back into the model's parameters first,
        /// then the clone becomes the live settings.
        /// </summary>
        public void SaveData()
        {
            if (Model != null)
            {
                // Passes the current UsePrefixes value so the generated parameters carry it.
                Model.PrefixParams = PrefixCollection.ToParams(UsePrefixes);
                // Compares the working Model with the object the application context holds; when
                // they differ the clone is installed and applied, otherwise nothing more runs.
                if (Model != EASApplicationContext.Instance.CurrentSettingsModel.GmasIECProgrammingSettings)
                {
                    EASApplicationContext.Instance.CurrentSettingsModel.GmasIECProgrammingSettings = Model;
                    // Apply is called through the context after installing, on the object just
                    // stored there.
                    EASApplicationContext.Instance.CurrentSettingsModel.GmasIECProgrammingSettings.Apply();
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when at least one handler is attached; with
        /// none attached the call does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
