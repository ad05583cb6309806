/*
 * Holds the state of a settings page that edits one fast reference value. It is an int whose upper
 * 16 bits select an axis reference and whose lower 16 bits select a parameter kind. The value can
 * be entered as one decimal number, as separate high and low text or numbers, or through axis and
 * parameter selectors. Each setter updates the axis and parameter fields, then reaches
 * UpdateValueAndLowHigh, which rebuilds every other form and reports the combined value as
 * FAST_REFERENCE. When the selected target changes or the page updates, the axis list is rebuilt
 * from the GMAS target's children and the parameter list from the chosen axis's type. A separate
 * check looks for object 0x2005 subindex 0 in the selected target's output GallerexPI list and
 * sets a notice's text and visibility.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using SyreLio.Core.Base.Strings;
using SyreLio.GmasConfigurator.ViewModel.Properties;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;

#endregion Using Directives

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    /// <summary>
    /// FastReferenceSettingPageModel model
    /// </summary>
    public class FastReferenceSettingPageModel : GmasConfiguratorPageModel
    {
        /// <summary>
        /// The combined value is parameter + axis * 0x10000. Dividing by Left16Bits gives the axis
        /// and masking with Right16Bits gives the parameter, so 0x30002 (196610) splits into axis 3
        /// and parameter 2. Integer division truncates toward zero, so -1 gives axis 0 and, after
        /// masking, parameter 65535.
        /// </summary>
        private const int Left16Bits = 0x00010000;
        private const int Right16Bits = 0x0000FFFF;

        private FastReferenceModeEnum _fastReferenceModeOptionsIndex;
        private ObservableCollection<KeyValuePair<FastReferenceParameterEnum, string>> _fastReferenceParameterOptions;
        /// <summary>
        /// Holds the parameter kind, which is also the low 16 bits of the combined value. Several
        /// members write this field directly, which skips the property setter's own call to
        /// UpdateValueAndLowHigh.
        /// </summary>
        private FastReferenceParameterEnum _fastReferenceParameterOptionsIndex;
        /// <summary>
        /// The text, ushort and int forms of the value are caches of one number.
        /// UpdateValueAndLowHigh rewrites all of them from the axis and parameter fields.
        /// </summary>
        private string _fastReferenceValueLow;
        private ushort _fastReferenceValueLowD;
        private ObservableCollection<KeyValuePair<int, string>> _fastReferenceAxesOptions;
        /// <summary>
        /// Holds an axis reference as produced by GetAxisReference, not a position in
        /// FastReferenceAxesOptions, and forms the upper 16 bits of the combined value.
        /// </summary>
        private int _fastReferenceAxesOptionsIndex;
        private string _fastReferenceValueHigh;
        private ushort _fastReferenceValueHighD;
        private int _fastReferenceValueD;
        private string _fastReferenceValue;
        private bool _object2005Mapped;
        private string _object2005MappedVisibility;
        private string _textObject_0X2005;
        private bool _hexMode;
        private bool _splitView;
        private string _visibleNoSplitView;
        private string _visibleSplitView;
        private bool _isUserValue;
        private bool _isEnabledFastReferenceValue;
        private string _dataBackground;
        private string _dataBackgroundLow;
        private string _dataBackgroundHigh;
        private string _toolTipFastReferenceValue;
        private string _toolTipFastReferenceValueHigh;
        private string _toolTipFastReferenceValueLow;
        private bool _fastReferenceParameterInternalVisibility;

        /// <summary>
        /// Constructor
        /// </summary>
        public FastReferenceSettingPageModel()
        {
            // Starts in the non-split layout, matching what the SplitView setter picks for false.
            // The parameter selector is shown, as it is in AsIs mode.
            ID = GmasConfiguratorPageModelID.FastReferenceSetting;
            VisibleSplitView = "Hidden";
            VisibleNoSplitView = "Visible";
            FastReferenceParameterInternalVisibility = true;
        }

        /// <summary>
        /// Read only when the parameter list is rebuilt: when true, group and drive axes also offer
        /// Velocity. Changing it does not rebuild the list until the next rebuild.
        /// </summary>
        public bool VelocitySupport { get; set; }

        /// <summary>
        /// Gets or sets the fast reference mode ISV.
        /// </summary>
        /// <value>The FR mode ISV.</value>
        public FastReferenceModeEnum FastReferenceModeOptionsIndex
        {
            get { return _fastReferenceModeOptionsIndex; }
            set
            {
                _fastReferenceModeOptionsIndex = value;
                OnPropertyChanged("FastReferenceModeOptionsIndex");
                // The mode is reported before the dependent state below changes, so listeners see
                // the new mode ahead of the FAST_REFERENCE report that each branch triggers.
                OnParameterChanged("FAST_REFERENCE_MODE", _fastReferenceModeOptionsIndex);
                if (_fastReferenceModeOptionsIndex == FastReferenceModeEnum.AsIs)
                {
                    IsUserValue = false;
                    IsEnabledFastReferenceValue = true;
                    FastReferenceParameterInternalVisibility = true;
                    // Setting the combined value to 0 clears both axis and parameter and reports
                    // FAST_REFERENCE as 0, leaving the value open for editing.
                    FastReferenceValueD = 0;
                }
                else
                {
                    IsUserValue = true;
                    IsEnabledFastReferenceValue = false;
                    FastReferenceParameterInternalVisibility = false;
                    // Forces the current axis and parameter into the ranges allowed for the axis
                    // type, then recomputes and reports the combined value.
                    UpdateIndexParameters();
                }
            }
        }

        /// <summary>
        /// Gets or sets the fast reference mode options.
        /// </summary>
        /// <value>The FR mode options.</value>
        public ObservableCollection<KeyValuePair<FastReferenceParameterEnum, string>>
        FastReferenceParameterOptions
        {
            get { return _fastReferenceParameterOptions; }

            set
            {
                _fastReferenceParameterOptions = value;
                OnPropertyChanged("FastReferenceParameterOptions");
            }
        }

        /// <summary>
        /// Gets or sets the fast reference parameter options index.
        /// </summary>
        /// <value>The fast reference parameter options index.</value>
        public FastReferenceParameterEnum FastReferenceParameterOptionsIndex
        {
            get { return _fastReferenceParameterOptionsIndex; }

            set
            {
                // The field is written before notifying and recomputing so UpdateValueAndLowHigh
                // sees the new parameter. The value is not checked against
                // FastReferenceParameterOptions.
                _fastReferenceParameterOptionsIndex = value;
                OnPropertyChanged("FastReferenceParameterOptionsIndex");
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets the fast reference value low.
        /// </summary>
        /// <value>The fb value1.</value>
        public string FastReferenceValueLow
        {
            get { return _fastReferenceValueLow; }

            set
            {
                _fastReferenceValueLow = value;
                OnPropertyChanged("FastReferenceValue");
                ushort fastRefLowResult;
                // On a failed parse the raw text stays in the field and the parameter is
                // unchanged. A parsed number is cast straight to the enum, so numbers with no
                // named member are kept; text "2" with axis 3 yields a combined value of 196610.
                if (!StringHelper.TryParseUint16(_fastReferenceValueLow, out fastRefLowResult))
                {
                    return;
                }
                // Going through the property runs UpdateValueAndLowHigh once inside the setter and
                // once more below, so FAST_REFERENCE is reported twice with the same value.
                FastReferenceParameterOptionsIndex = (FastReferenceParameterEnum)fastRefLowResult;
                OnPropertyChanged("FastReferenceParameterOptionsIndex");

                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets the fast reference value low d.
        /// </summary>
        /// <value>The fast reference value1 d.</value>
        public ushort FastReferenceValueLowD
        {
            get { return _fastReferenceValueLowD; }

            set
            {
                _fastReferenceValueLowD = value;
                OnPropertyChanged("FastReferenceValueLowD");
                // Writes the field directly, so only the single UpdateValueAndLowHigh below
                // refreshes every form and the parameter list is left as it is.
                _fastReferenceParameterOptionsIndex = (FastReferenceParameterEnum)_fastReferenceValueLowD;

                OnPropertyChanged("FastReferenceParameterOptionsIndex");
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets the fast reference aixs options.
        /// </summary>
        /// <value>The FR aixs options.</value>
        public ObservableCollection<KeyValuePair<int, string>> FastReferenceAxesOptions
        {
            get { return _fastReferenceAxesOptions; }

            set
            {
                _fastReferenceAxesOptions = value;
                OnPropertyChanged("FastReferenceAxesOptions");
            }
        }

        /// <summary>
        /// Gets or sets the fast reference aixs options index
        /// </summary>
        /// <value>The selected fast reference axis.</value>
        public int FastReferenceAxesOptionsIndex
        {
            get { return _fastReferenceAxesOptionsIndex; }
            set
            {
                // A new axis rebuilds the parameter list for that axis's type before recomputing.
                // The current parameter is kept even when the new list does not offer it.
                _fastReferenceAxesOptionsIndex = value;
                OnPropertyChanged("FastReferenceAxesOptionsIndex");
                SetFastReferenceParameterOptions();
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets the fast reference value high.
        /// </summary>
        /// <value>The fast ref value2.</value>
        public string FastReferenceValueHigh
        {
            get { return _fastReferenceValueHigh; }

            set
            {
                _fastReferenceValueHigh = value;
                OnPropertyChanged("FastReferenceValueHigh");
                ushort fastRefHighResult;
                // Parsed text goes through the FastReferenceAxesOptionsIndex setter, so the
                // parameter list is rebuilt for the new axis. Text that does not parse is stored
                // but changes nothing else.
                if (!StringHelper.TryParseUint16(_fastReferenceValueHigh, out fastRefHighResult))
                {
                    return;
                }
                FastReferenceAxesOptionsIndex = fastRefHighResult;
                OnPropertyChanged("FastReferenceAxesOptionsIndex");
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets the fast reference1 value high d.
        /// </summary>
        /// <value>The FR value2 d.</value>
        public ushort FastReferenceValueHighD
        {
            get { return _fastReferenceValueHighD; }

            set
            {
                _fastReferenceValueHighD = value;
                // Unlike FastReferenceValueLowD, this goes through the property setter, which also
                // rebuilds the parameter list for the new axis.
                FastReferenceAxesOptionsIndex = _fastReferenceValueHighD;
                OnPropertyChanged("FastReferenceAxesOptionsIndex");
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets the fast reference value d.
        /// </summary>
        /// <value>The fast ref value int.</value>
        public int FastReferenceValueD
        {
            get { return _fastReferenceValueD; }

            set
            {
                _fastReferenceValueD = value;
                // Splits the combined int into the axis and parameter fields without their
                // setters, so the parameter list is not rebuilt here. For example, 196610 gives
                // axis 3 and parameter 2.
                _fastReferenceAxesOptionsIndex = _fastReferenceValueD / Left16Bits;
                OnPropertyChanged("FastReferenceAxesOptionsIndex");
                _fastReferenceParameterOptionsIndex = (FastReferenceParameterEnum)(_fastReferenceValueD & Right16Bits);
                OnPropertyChanged("FastReferenceParameterOptionsIndex");
                OnPropertyChanged("FastReferenceValueD");
                // FAST_REFERENCE is reported here with the raw value and again by
                // UpdateValueAndLowHigh with the recombined one. Both match when the value is
                // non-negative and its upper part fits the axis field. For -1 the second report is
                // 65535.
                OnParameterChanged("FAST_REFERENCE", _fastReferenceValueD);
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets the fast reference value.
        /// </summary>
        /// <value>The fast ref value.</value>
        public string FastReferenceValue
        {
            get { return _fastReferenceValue; }

            set
            {
                _fastReferenceValue = value;

                int fastRefResult;
                // This setter parses the text as decimal. UpdateValueAndLowHigh then writes
                // the value back as decimal text. On a failed parse, the raw text is kept and
                // nothing else changes.
                if (!StringHelper.TryParseInt32(_fastReferenceValue, out fastRefResult))
                {
                    return;
                }

                // Same split as FastReferenceValueD, but the parameter list is not rebuilt and
                // only UpdateValueAndLowHigh reports the recombined value.
                _fastReferenceAxesOptionsIndex = fastRefResult / Left16Bits;
                _fastReferenceParameterOptionsIndex = (FastReferenceParameterEnum)(fastRefResult & Right16Bits);
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Object_0x2005 mapped].
        /// </summary>
        public bool Object2005Mapped
        {
            get { return _object2005Mapped; }
            set
            {
                _object2005Mapped = value;
                OnPropertyChanged("Object2005Mapped");
            }
        }

        /// <summary>
        /// Gets or sets the Object_0x2005 mapped visibility.
        /// </summary>
        /// <value>The Object_0x2005 mapped visibility.</value>
        public string Object2005MappedVisibility
        {
            get { return _object2005MappedVisibility; }

            set
            {
                _object2005MappedVisibility = value;
                OnPropertyChanged("Object2005MappedVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the Text_Object_0x2005.
        /// </summary>
        /// <value>The Text_Object_0x2005.</value>
        public string TextObject_0X2005
        {
            get { return _textObject_0X2005; }

            set
            {
                _textObject_0X2005 = value;
                OnPropertyChanged("TextObject_0X2005");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hex mode].
        /// </summary>
        public bool HexMode
        {
            get { return _hexMode; }

            set
            {
                _hexMode = value;
                OnPropertyChanged("HexMode");
                // Triggers a full recompute, which raises every value notification and reports
                // FAST_REFERENCE again even though axis and parameter are unchanged.
                UpdateValueAndLowHigh();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [split view].
        /// </summary>
        public bool SplitView
        {
            get { return _splitView; }

            set
            {
                _splitView = value;
                OnPropertyChanged("SplitView");

                // The two visibility strings are always set opposite each other, so exactly one of
                // the split and non-split layouts is shown.
                if (!_splitView)
                {
                    VisibleSplitView = "Hidden";
                    VisibleNoSplitView = "Visible";
                    return;
                }
                VisibleSplitView = "Visible";
                VisibleNoSplitView = "Hidden";
            }
        }

        /// <summary>
        /// Gets or sets the visible.
        /// </summary>
        /// <value>The visible no split.</value>
        public string VisibleNoSplitView
        {
            get { return _visibleNoSplitView; }

            set
            {
                _visibleNoSplitView = value;
                OnPropertyChanged("VisibleNoSplitView");
            }
        }

        /// <summary>
        /// Gets or sets the visible split.
        /// </summary>
        /// <value>The visible split.</value>
        public string VisibleSplitView
        {
            get { return _visibleSplitView; }

            set
            {
                _visibleSplitView = value;
                OnPropertyChanged("VisibleSplitView");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [IsUser Value].
        /// </summary>
        public bool IsUserValue
        {
            get { return _isUserValue; }

            set
            {
                _isUserValue = value;
                OnPropertyChanged("IsUserValue");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [IsEnabledFastReferenceValue].
        /// </summary>
        public bool IsEnabledFastReferenceValue
        {
            get { return _isEnabledFastReferenceValue; }

            set
            {
                _isEnabledFastReferenceValue = value;
                OnPropertyChanged("IsEnabledFastReferenceValue");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is update.
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// Gets or sets the data background.
        /// </summary>
        /// <value>The data background.</value>
        public string DataBackground
        {
            get { return _dataBackground; }

            set
            {
                _dataBackground = value;
                OnPropertyChanged("DataBackground");
            }
        }

        /// <summary>
        /// Gets or sets the data background low.
        /// </summary>
        /// <value>The data background low.</value>
        public string DataBackgroundLow
        {
            get { return _dataBackgroundLow; }

            set
            {
                _dataBackgroundLow = value;
                OnPropertyChanged("DataBackgroundLow");
            }
        }

        /// <summary>
        /// Gets or sets the high byte data background.
        /// </summary>
        /// <value>The data background high.</value>
        public string DataBackgroundHigh
        {
            get { return _dataBackgroundHigh; }

            set
            {
                _dataBackgroundHigh = value;
                OnPropertyChanged("DataBackgroundHigh");
            }
        }

        /// <summary>
        /// Gets or sets the tool tip FastReference value.
        /// </summary>
        /// <value>The tool tip FastReference value.</value>
        public string ToolTipFastReferenceValue
        {
            get { return _toolTipFastReferenceValue; }

            set
            {
                _toolTipFastReferenceValue = value;
                OnPropertyChanged("ToolTipFastReferenceValue");
            }
        }

        /// <summary>
        /// Gets or sets the tool tip FastReference1 value high.
        /// </summary>
        /// <value>The tool tip FastReference value high.</value>
        public string ToolTipFastReferenceValueHigh
        {
            get { return _toolTipFastReferenceValueHigh; }

            set
            {
                _toolTipFastReferenceValueHigh = value;
                OnPropertyChanged("ToolTipFastReferenceValueHigh");
            }
        }

        /// <summary>
        /// Gets or sets the tool tip FastReference1 value low.
        /// </summary>
        /// <value>The tool tip FastReference value low.</value>
        public string ToolTipFastReferenceValueLow
        {
            get { return _toolTipFastReferenceValueLow; }

            set
            {
                _toolTipFastReferenceValueLow = value;
                OnPropertyChanged("ToolTipFastReferenceValueLow");
            }
        }

        /// <summary>
        /// True in AsIs mode and false in the other modes, as set by the mode setter. The
        /// constructor starts it true.
        /// </summary>
        public bool FastReferenceParameterInternalVisibility
        {
            get
            {
                return _fastReferenceParameterInternalVisibility;
            }

            set
            {
                _fastReferenceParameterInternalVisibility = value;
                OnPropertyChanged("FastReferenceParameterInternalVisibility");
            }
        }

        /// <summary>
        /// Sets the fast reference parameter options.
        /// </summary>
        private void SetFastReferenceParameterOptions()
        {
            // The current parameter is saved before the list is replaced and written back into the
            // field afterwards. Rebuilding the list therefore never changes the selected
            // parameter, even when the new list lacks that entry.
            int axisRef = (int)_fastReferenceParameterOptionsIndex;
            // Every list starts with NoSet, so an unmatched axis or an unsupported target type
            // still leaves one selectable entry.
            FastReferenceParameterOptions = new ObservableCollection<KeyValuePair<FastReferenceParameterEnum, string>>
            {
                new KeyValuePair<FastReferenceParameterEnum, string>(FastReferenceParameterEnum.NoSet,
                    Resources.Not_Set)
            };
            TargetModelsCollection targetModelsCollection = TargetModelsCollection();
            foreach (TargetModel axis in targetModelsCollection)
            {
                ushort axisReference;
                // Only targets whose axis reference equals the selected axis add entries. If
                // several targets share that reference, each adds its own, so entries can repeat.
                if (GetAxisReference(axis, out axisReference) && axisReference == FastReferenceAxesOptionsIndex)
                {
                    // Groups offer PositionAlongPath, and the drive types below offer
                    // TargetPosition and ActualPosition. Both add Velocity only when
                    // VelocitySupport is true.
                    if (axis.TargetType == TargetType.Group)
                    {
                        FastReferenceParameterOptions.Add
                            (new KeyValuePair<FastReferenceParameterEnum, string>
                            (FastReferenceParameterEnum.PositionAlongPath, Resources.Position_Along_Path));
                        if (VelocitySupport)
                        {
                            FastReferenceParameterOptions.Add
                                (new KeyValuePair<FastReferenceParameterEnum, string>
                                     (FastReferenceParameterEnum.Velocity, Resources.Velocity));
                        }
                    }
                    if ((axis.TargetType == TargetType.GMASDrive) || (axis.TargetType == TargetType.DriveNGGMASNetwork) || (axis.TargetType == TargetType.DriveSimpleIQGMASNetwork))
                    {
                        FastReferenceParameterOptions.Add
                            (new KeyValuePair<FastReferenceParameterEnum, string>
                            (FastReferenceParameterEnum.TargetPosition, Resources.Target_Position));
                        FastReferenceParameterOptions.Add
                            (new KeyValuePair<FastReferenceParameterEnum, string>
                            (FastReferenceParameterEnum.ActualPosition, Resources.Actual_Position));
                        if (VelocitySupport)
                        {
                            FastReferenceParameterOptions.Add
                             (new KeyValuePair<FastReferenceParameterEnum, string>
                                  (FastReferenceParameterEnum.Velocity, Resources.Velocity));
                        }
                    }
                }
            }

            // Assigning the property to itself raises its change notification again now that all
            // entries are in place.
            FastReferenceParameterOptions = FastReferenceParameterOptions;
            _fastReferenceParameterOptionsIndex = (FastReferenceParameterEnum)axisRef;
            // Raised so a bound selector re-reads the restored parameter against the rebuilt list.
            OnPropertyChanged("FastReferenceParameterOptionsIndex");
        }

        /// <summary>
        /// Targets the models collection.
        /// </summary>
        /// <returns>Collection of all target models</returns>
        private TargetModelsCollection TargetModelsCollection()
        {
            // Requires ToolModel.GmasTarget to be set, since its Name is read without a null
            // check. The children are gathered into a fresh collection on each call.
            TargetModelsCollection targetModelsCollection = new TargetModelsCollection();
            WorkspaceModel workspaceModel = Main.Model.MainModel.Instance.Workspace;
            workspaceModel.Targets.GetMaestroChildren(ToolModel.GmasTarget.Name, ref targetModelsCollection);
            return targetModelsCollection;
        }

        /// <summary>
        /// Called when [tool model change].
        /// </summary>
        /// <param name="oldModel">The old model.</param>
        protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
            // Moves the SelectedTargetChanged handler from the old tool model to the new one. Only
            // the current model's target changes then reach this page, and the old model stops
            // calling it.
            if (oldModel != null)
            {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }

            if (ToolModel != null)
            {
                ToolModel.SelectedTargetChanged += TargetChanged;
            }

            base.OnToolModelChange(oldModel);
        }

        /// <summary>
        /// Called when [selected target changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="Target.Model.TargetSelectionEventArgs"/> instance containing the event data.</param>
        private void TargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // GetRangeParameter runs first, then the axis and parameter lists are rebuilt for the
            // newly selected target.
            GetRangeParameter();
            UpdateCombo();
        }

        /// <summary>
        /// Updates the combo.
        /// </summary>
        private void UpdateCombo()
        {
            WorkspaceModel workspaceModel = Main.Model.MainModel.Instance.Workspace;
            // The axis list is emptied before the null check. With no GMAS target the page shows
            // no axes, and the parameter list is left as it was.
            FastReferenceAxesOptions = new ObservableCollection<KeyValuePair<int, string>>();
            TargetModelsCollection targetModelsCollection = new TargetModelsCollection();
            if (ToolModel.GmasTarget == null)
            {
                return;
            }
            workspaceModel.Targets.GetMaestroChildren(ToolModel.GmasTarget.Name, ref targetModelsCollection);
            foreach (TargetModel axis in targetModelsCollection)
            {
                ushort axisReference;
                if (GetAxisReference(axis, out axisReference))
                {
                    // Entries are keyed by axis reference, which is why
                    // FastReferenceAxesOptionsIndex holds a reference rather than a list position.
                    // Children whose type GetAxisReference rejects are left out.
                    FastReferenceAxesOptions.Add((new KeyValuePair<int, string>(axisReference, axis.Name)));
                }
            }
            FastReferenceAxesOptions = FastReferenceAxesOptions;
            // Raised so a bound selector matches the kept axis reference against the new list.
            OnPropertyChanged("FastReferenceAxesOptionsIndex");
            // The parameter list depends on the type of the target behind the selected axis, so it
            // is rebuilt after the axis list.
            SetFastReferenceParameterOptions();
        }

        /// <summary>
        /// Updates the value and its low and high parts.
        /// </summary>
        private void UpdateValueAndLowHigh()
        {
            // Recombines parameter + axis * 65536 and writes the fields directly, so no setter
            // parses again. Axis 3 and parameter 2 give "196610", high "3", low "2" and
            // FastReferenceValueD 196610.
            _fastReferenceValue = (((int)_fastReferenceParameterOptionsIndex) + (_fastReferenceAxesOptionsIndex * 65536))
                .ToString(CultureInfo.InvariantCulture);
            _fastReferenceValueHigh = ((ushort)FastReferenceAxesOptionsIndex).ToString(CultureInfo.InvariantCulture);
            _fastReferenceValueLow = ((ushort)(int)_fastReferenceParameterOptionsIndex).ToString(CultureInfo.InvariantCulture);
            OnPropertyChanged("FastReferenceValueHigh");
            OnPropertyChanged("FastReferenceValueLow");
            OnPropertyChanged("FastReferenceValue");
            _fastReferenceValueD = (int)_fastReferenceParameterOptionsIndex + (_fastReferenceAxesOptionsIndex * 65536);
            _fastReferenceValueLowD = (ushort)(int)_fastReferenceParameterOptionsIndex;
            _fastReferenceValueHighD = (ushort)_fastReferenceAxesOptionsIndex;
            OnPropertyChanged("FastReferenceValueD");
            OnPropertyChanged("FastReferenceValueLowD");
            OnPropertyChanged("FastReferenceValueHighD");
            // Every path that changes axis or parameter ends here, so FAST_REFERENCE is reported
            // at least once per such change.
            OnParameterChanged("FAST_REFERENCE", _fastReferenceValueD);
        }

        private bool Is2005Mapped()
        {
            // Returns false when there is no GMAS target or it is not an EtherCAT one, before any
            // GallerexPI loading happens.
            if (ToolModel.GmasTarget == null)
            {
                return false;
            }
            MaestroTargetModel target = ToolModel.GmasTarget;
            if (!target.IsEthercatMaestro())
            {
                return false;
            }
            var selectedTarget = ToolModel.SelectedTarget;
            // The GallerexPI data is loaded from the workspace path only when not yet loaded for
            // this target, and that happens even when no target is selected.
            if (!target.GallerexPILoaded)
            {
                target.LoadGallerexPI(Main.Model.MainModel.Instance.Workspace.Path);
            }

            if (selectedTarget != null)
            {
                ObservableCollection<VariableGallerexPIEx> varList;
                // Only the selected target's output list is searched. A null list, or no entry
                // with index 0x2005 and subindex 0, gives false.
                target.GetOutputGallerexPIList(selectedTarget.ID,out varList);
                if (varList != null)
                {
                    foreach (VariableGallerexPIEx ent in varList)
                    {
                        if ((ent.Index == 0x2005) && (ent.SubIndex == 0))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the index parameters.
        /// </summary>
        private void UpdateIndexParameters()
        {
            // originIndex records whether any axis target has the selected reference, and
            // virtualGroup whether any such target is a group.
            bool originIndex = false;
            bool virtualGroup = false;
            TargetModelsCollection targetModelsCollection = TargetModelsCollection();
            foreach (TargetModel axis in targetModelsCollection)
            {
                ushort axisReference;
                if (GetAxisReference(axis, out axisReference) && axisReference == FastReferenceAxesOptionsIndex)
                {
                    originIndex = true;
                    if (axis.TargetType == TargetType.Group)
                    {
                        virtualGroup = true;
                    }
                }
            }
            if (!originIndex)
            {
                // Goes through the property, which rebuilds the parameter list and recomputes
                // before the parameter checks below run.
                FastReferenceAxesOptionsIndex = 0;
            }
            if (virtualGroup)
            {
                // For groups only parameter values 3 and 4 are kept and any other value becomes
                // NoSet. For other axes, values 0 to 4 are kept except PositionAlongPath.
                if (((int)_fastReferenceParameterOptionsIndex > 4) || ((int)_fastReferenceParameterOptionsIndex < 3))
                {
                    FastReferenceParameterOptionsIndex = FastReferenceParameterEnum.NoSet;
                }
            }
            else
            {
                if (((int)_fastReferenceParameterOptionsIndex > 4)
                    || ((int)_fastReferenceParameterOptionsIndex < 0)
                    || (_fastReferenceParameterOptionsIndex == FastReferenceParameterEnum.PositionAlongPath))
                {
                    FastReferenceParameterOptionsIndex = FastReferenceParameterEnum.NoSet;
                }
            }
            // Runs even when nothing was reset, so entering a non-AsIs mode always reports
            // FAST_REFERENCE.
            UpdateValueAndLowHigh();
        }

        /// <summary>
        /// Gets the axis reference.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        /// <param name="axisReference">axisReference</param>
        /// <returns>Returns if the function succeeds.</returns>
        private static bool GetAxisReference(TargetModel targetModel, out ushort axisReference)
        {
            // Defaults to the target ID cast to ushort, which keeps only its low 16 bits. Network
            // drive types and groups replace it with their own reference when one is present.
            axisReference = (ushort)targetModel.ID;
            switch (targetModel.TargetType)
            {
                case TargetType.DriveNGGMASNetwork:
                case TargetType.DriveSimpleIQGMASNetwork:
                    // If the drive has no Axis, the ID default is kept and the method still
                    // returns true.
                    if (targetModel is GMASNetworkTargetModel)
                    {
                        GMASNetworkTargetModel axis = targetModel as GMASNetworkTargetModel;
                        if ((axis != null) && (axis.Axis != null))
                        {
                            axisReference = axis.Axis.AxisReference;
                        }
                    }
                    break;
                case TargetType.Group:
                    if (targetModel is GMASGroupTargetModel)
                    {
                        GMASGroupTargetModel group = targetModel as GMASGroupTargetModel;
                        // A group with no AxisRef value keeps the ID default and still counts as
                        // an axis.
                        if ((group != null) && ((int?)(group.AxisRef) != null))
                        {
                            axisReference = group.AxisRef.Value;
                        }
                    }
                    break;
                default:
                    // Any other target type is excluded from both lists, while axisReference still
                    // holds the ID default.
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the page.
        /// </summary>
        /// <param name="source">Update source</param>
        public override void UpdatePage(UpdateSource source)
        {
            // Order matters: UpdateCombo rebuilds the axis list and then the parameter list, then
            // the 0x2005 state is refreshed, and only then does the base page update run.
            UpdateCombo();
            SetObject2005Mapped();
            OnUpdatePage(source);
        }

        /// <summary>
        /// Set variable for Object_0x2005 mapped to PTT
        /// </summary>
        public void SetObject2005Mapped()
        {
            Object2005Mapped = Is2005Mapped();
            // When 0x2005 is mapped the notice text is empty and hidden. Otherwise
            // Resources.Object_0x2005 is shown.
            string obj2005Txt = Object2005Mapped ? string.Empty : Resources.Object_0x2005;
            TextObject_0X2005 = obj2005Txt;
            Object2005MappedVisibility = Object2005Mapped ? "Hidden" : "Visible";
        }
    }
}
