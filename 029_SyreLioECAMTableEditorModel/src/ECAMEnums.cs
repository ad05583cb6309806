using SyreLio.Target.Model.Config.Enums;

namespace SyreLio.ECAMTableEditor.Model
{
    /// <summary>
    /// Enum to hold curve style value.
    /// </summary>
    public enum CurveStyle
    {
        /// <summary>
        /// Linear curve style.
        /// </summary>
        [DescriptionAndTooltip(1, "Linear", "Linear Interpolation")]
        LinearInterp = 1,
        /// <summary>
        /// Polynom 5 curve style.
        /// </summary>
        [DescriptionAndTooltip(2, "Polynom 5", "5th Order Polynomial")]
        Polynom5Interp = 2,
        /// <summary>
        /// Polynom 7 curve style.
        /// </summary>
        [DescriptionAndTooltip(3, "Polynom 7", "7th Order Polynomial")]
        Polynom7Interp = 3,
        /// <summary>
        /// Cycloid Position curve style.
        /// </summary>
        [DescriptionAndTooltip(4, "Cycloid Position", "Cycloid Position Sinusoidal velocity")]
        CycloidPositionInterp = 4,
        /// <summary>
        /// Modified Cycloid Position curve style.
        /// </summary>
        [DescriptionAndTooltip(5, "Modified Cycloid Pos", "Modified Cycloid Position Sinusoidal velocity")]
        CycloidVelocityInterp = 5,
        /// <summary>
        /// Sinusoidal Trapezoid Acceleration curve style.
        /// </summary>
        [DescriptionAndTooltip(6, "Sine Trapezoid Acc", "Sinusoidal Trapezoid Acceleration")]
        SinusoidalTrapezAC = 6,
    }

    /// <summary>
    /// Table types.
    /// </summary>
    public enum TableTypes
    {
        /// <summary>
        /// DriveECAM
        /// </summary>
        DriveECAM,
        /// <summary>
        /// GmasECAM
        /// </summary>
        GmasECAM,
    }

    /// <summary>
    /// Event kinds published between the model and other parts through ECAMGlobalEventData.
    /// </summary>
    public enum ECAMGlobalEventTypes
    {
        ValidateMasterGapConsistent,
        ValidateCycleTime,
        PitchChanged,
        RawMasterPosChanged,
        RawFixMasterPosByGap,
        FixedCurveStyleChanged,
        CurveStyleChanged,
        DataModelChanged,
        UpdateECAMMultiTableIsDirty,
        /// <summary>
        /// The misspelled name is used in publishers as it stands, so renaming it means changing
        /// every use.
        /// </summary>
        UpadateRawModelTablesIndexes,
        IsEcamActiveChanged,
        DriveSettingsChanged,
        GmasMasterGapIsFixedOrValueChanged,
        LastGapShorteningChanged,
        AddRemoveOrRowsUndoableActionAdded,

    }

    /// <summary>
    /// Event kinds for the editor user interface.
    /// </summary>
    public enum ECAMGuiEventTypes
    {
        TableCountChanged,
        ViewAllTablePlotsChanged,
        CurrentSheetModelChanged,
        TableRemoved,
        AddOrRemoveRowsFromUndoableAction,
        SelectedTableChanged,
        NumberOfPointsChanged,
        LockCommonMasterPointsWhenRelativeMasterPoint,
    }
}
