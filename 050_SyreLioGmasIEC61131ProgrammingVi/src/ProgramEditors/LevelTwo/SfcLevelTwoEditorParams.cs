using System;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    /// <summary>
    /// Contains additional information for an editor as it appears in LevelTwo editor.
    /// </summary>
    public class SfcLevelTwoEditorParams
    {
        /// <summary>
        /// IsActive always starts false. The step/transition role is one flag, so every instance is
        /// exactly one of the two.
        /// </summary>
        public SfcLevelTwoEditorParams(bool isStep, int reference, int qualifier)
        {
            IsStep = isStep;
            Reference = reference;
            Qualifier = qualifier;
            IsActive = false;
        }

        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        /// <value>The reference.</value>
        public int Reference { get; set; }

        /// <summary>
        /// Gets or sets the qualifier.
        /// </summary>
        /// <value>The qualifier.</value>
        public int Qualifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is step.
        /// </summary>
        /// <value><c>true</c> if this instance is step; otherwise, <c>false</c>.</value>
        public bool IsStep { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is transition.
        /// </summary>
        /// <value><c>true</c> if this instance is transition; otherwise, <c>false</c>.</value>
        public bool IsTransition
        {
            get
            {
                // Derived from IsStep, so a value can never be both a step and a transition.
                return !IsStep;
            }

            set
            {
                // Setting IsTransition flips IsStep, so the two can never disagree.
                IsStep = !value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier condition.
        /// </summary>
        /// <value>True if editor has a transition condition qualifier</value>
        public bool IsQualifierCondition
        {
            get
            {
                // Qualifier 30 means "condition" on a transition and "action" on a step. The same
                // number reads differently depending on the role.
                return IsTransition && Qualifier == 30;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier notes.
        /// </summary>
        /// <value>True if editor has a notes qualifier</value>
        public bool IsQualifierNotes
        {
            get
            {
                // Unlike 30, the values 31 to 34 mean the same thing for steps and transitions.
                return Qualifier == 31;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier action.
        /// </summary>
        /// <value>True if editor has an action qualifier</value>
        public bool IsQualifierAction
        {
            get
            {
                // The step counterpart of IsQualifierCondition: it uses the same value 30.
                return IsStep && Qualifier == 30;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier P1.
        /// </summary>
        ///  <value>True if editor has a P1 qualifier</value>
        public bool IsQualifierP1
        {
            get
            {
                return Qualifier == 32;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier N.
        /// </summary>
        ///  <value>True if editor has a N qualifier</value>
        public bool IsQualifierN
        {
            get
            {
                return Qualifier == 33;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier P0.
        /// </summary>
        ///  <value>True if editor has a P0 qualifier</value>
        public bool IsQualifierP0
        {
            get
            {
                return Qualifier == 34;
            }
        }
    }

    /// <summary>
    /// Specifies an SFC Level two step parameters.
    /// </summary>
    public class SfcLevelTwoStepEditorParams : SfcLevelTwoEditorParams
    {
        /// <summary>
        /// Fixes IsStep to true. The role can still be changed later through IsStep or
        /// IsTransition.
        /// </summary>
        public SfcLevelTwoStepEditorParams(int reference, int qualifier)
            : base(true, reference, qualifier)
        {
            // Empty body
        }
    }

    /// <summary>
    /// Specifies an SFC Level two transition parameters.
    /// </summary>
    public class SfcLevelTwoTransitionEditorParams : SfcLevelTwoEditorParams
    {
        /// <summary>
        /// Fixes IsStep to false, which makes this a transition.
        /// </summary>
        public SfcLevelTwoTransitionEditorParams(int reference, int qualifier)
            : base(false, reference, qualifier)
        {
            // Empty body
        }
    }

    /// <summary>
    /// Contains arguments to events triggered by the SFC Level two editor
    /// </summary>
    public class SfcLevelTwoEventArgs : EventArgs
    {
        /// <summary>
        /// With no argument, the event type defaults to Modified.
        /// </summary>
        public SfcLevelTwoEventArgs()
            : this(SfcLevelTwoEventType.Modified)
        {
            // Do nothing here as means defines default event type
        }

        public SfcLevelTwoEventArgs(SfcLevelTwoEventType type)
        {
            EventType = type;
        }

        /// <summary>
        /// Gets or sets the type of event.
        /// </summary>
        public SfcLevelTwoEventType EventType { get; set; }
    }
}
