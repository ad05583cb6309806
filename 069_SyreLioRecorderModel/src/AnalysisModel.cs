using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Recorder.Model.Analysis;

namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// Analysis Model Holding all parameters relevant for analysis execution and results display
    /// </summary>
    public class AnalysisModel
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisModel"/> class.
        /// </summary>
        public AnalysisModel(AnalysisType type)
        {
            // Both signal collections start out empty but non-null, so callers can add signals or
            // subscribe to change notifications straight away. ResultSignal and XValues are not
            // set here and stay null until they are assigned, as do Name and the numeric settings
            // left at zero.
            this.Type = type;
            this.CollectionOne = new ObservableCollection<SignalData>();
            this.CollectionTwo = new ObservableCollection<SignalData>();
        }

        #endregion
        

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the analysis.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the analysis.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public AnalysisType Type { get; set; }

        /// <summary>
        /// Gets or sets the collection one.
        /// </summary>
        /// <value>
        /// The collection one.
        /// </value>
        public ObservableCollection<SignalData> CollectionOne { get; set; }

        /// <summary>
        /// Gets or sets the collection two.
        /// </summary>
        /// <value>
        /// The collection two.
        /// </value>
        public ObservableCollection<SignalData> CollectionTwo { get; set; }

        /// <summary>
        /// Gets or sets the factor.
        /// </summary>
        /// <value>
        /// The factor.
        /// </value>
        public double Factor { get; set; }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>
        /// The offset.
        /// </value>
        public double Offset { get; set; }

        /// <summary>
        /// Gets or sets the record time.
        /// </summary>
        /// <value>
        /// The record time.
        /// </value>
        public double RecordTime { get; set; }

        /// <summary>
        /// Gets or sets the start index.
        /// </summary>
        /// <value>
        /// The start index.
        /// </value>
        public double StartIndex { get; set; }

        /// <summary>
        /// Gets or sets the end index.
        /// </summary>
        /// <value>
        /// The end index.
        /// </value>
        public double EndIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include axis X into collection one].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [include axis X into collection one]; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeAxisXIntoCollectionOne { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include axis X into collection two].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [include axis X into collection two]; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeAxisXIntoCollectionTwo { get; set; }
        
        /// <summary>
        /// Gets or sets the result signal.
        /// </summary>
        /// <value>
        /// The result signal.
        /// </value>
        public SignalData ResultSignal { get; set; }

        /// <summary>
        /// Gets or sets the X values.
        /// </summary>
        /// <value>
        /// The X values.
        /// </value>
        public List<double> XValues { get; set; }
        #endregion

        #region Clone

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public AnalysisModel Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares CollectionOne,
            // CollectionTwo, ResultSignal and XValues with this instance. Adding or removing a
            // signal through either copy changes both, while reassigning a property on one leaves
            // the other as it was. Value fields such as Factor, Offset and the index range are
            // copied and can differ afterwards.
            var clone = this.MemberwiseClone() as AnalysisModel;

            // The cast cannot produce null here, because MemberwiseClone returns an object of this
            // instance's own runtime type, which is always an AnalysisModel or a class derived
            // from it.
            return clone;
        }

        #endregion

    }
}
