namespace SyreLio.GmasIEC61131Programming.Model.Events
{
    /// <summary>
    /// SFC Level-2 Startup layout class.
    /// </summary>
    public class SfcLevelTwoStartupLayout
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SfcLevelTwoStartupLayout()
            : this(0)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SfcLevelTwoStartupLayout(int qualifierMode)
        {
            QualifierMode = qualifierMode;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SfcLevelTwoStartupLayout(string layout) 
            : this(ProgrammingLayoutModel.GetSubItemSfcLevelTwoQualifierMode(layout))
        {
            // Mode 0 and unknown modes leave every other property at 0. Modes 1 and 3 restore one
            // step, transition and qualifier. Mode 2 also restores the inner splitter and a second
            // set.
            switch (QualifierMode)
            {
                default:
                    break;
                case 1:
                case 3:
                    SplitterDistance = ProgrammingLayoutModel.GetSubItemSfcLevelTwoSplitterDistance(layout);
                    Step1 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoStep1Reference(layout);
                    Transition1 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoTransition1Reference(layout);
                    Qualifier1 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoQualifier1(layout);
                    break;
                case 2:
                    SplitterDistance = ProgrammingLayoutModel.GetSubItemSfcLevelTwoSplitterDistance(layout);
                    SplitterDistanceInner = ProgrammingLayoutModel.GetSubItemSfcLevelTwoSplitterDistanceInner(layout);
                    Step1 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoStep1Reference(layout);
                    Transition1 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoTransition1Reference(layout);
                    Qualifier1 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoQualifier1(layout);
                    Step2 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoStep2Reference(layout);
                    Transition2 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoTransition2Reference(layout);
                    Qualifier2 = ProgrammingLayoutModel.GetSubItemSfcLevelTwoQualifier2(layout);
                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Return or Set a value indicating the Qualifier Mode 
        /// </summary>
        public int QualifierMode { get; set; }

        /// <summary>
        /// Return or Set a value indicating the Splitter Distance value.
        /// </summary>
        public double SplitterDistance { get; set; }

        /// <summary>
        /// Return or Set a value indicating the inner Splitter Distance value.
        /// </summary>
        public double SplitterDistanceInner { get; set; }

        /// <summary>
        /// Return or Set a value indicating the Step 1 value.
        /// </summary>
        public int Step1 { get; set; }

        /// <summary>
        /// Return or Set a value indicating the Transition 1 value.
        /// </summary>
        public int Transition1 { get; set; }

        /// <summary>
        /// Return or Set a value indicating the Qualifier 1 value.
        /// </summary>
        public int Qualifier1 { get; set; }

        /// <summary>
        /// Return or Set a value indicating the Step 2 value.
        /// </summary>
        public int Step2 { get; set; }

        /// <summary>
        /// Return or Set a value indicating the Transition 2 value.
        /// </summary>
        public int Transition2 { get; set; }

        /// <summary>
        /// Return or Set a value indicating the Qualifier 2 value.
        /// </summary>
        public int Qualifier2 { get; set; }

        #endregion
    }
}
