using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Interfaces;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// experiment step model
    /// </summary>
    public class ExpStepModel : INotifyPropertyChanged, ICloneable, IDynamicValues, ITableRow
    {
        /// <summary>
        /// Holds the first cell in every step row
        /// </summary>
        public const string StepRowHeader = "Experiment Step:";


        #region members

        /// <summary>
        /// Index of the step in the experiment steps list
        /// </summary>
        private int _index;

        /// <summary>
        /// Dictionary that holds Value for every key (ExperimentBaseTarget) defined in the experiment
        /// </summary>
        private ObservableDictionary<object, DoubleValue> _values;

        #endregion

        #region events

        /// <summary>
        /// Occurred when one of the value in the values dictionary has changed
        /// </summary>
        public event EventHandler<StepValueChangedEventArgs> StepValueChanged;

        #endregion

        #region properties

        /// <summary>
        /// Index of the step in the experiment steps list
        /// </summary>
        public int Index 
        { 
            get { return _index;}
            set
            {
                if (_index != value)
                {
                    _index = value;
                    this.OnPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Dictionary that holds Value for every key (ExperimentBaseTarget) defined in the experiment
        /// </summary>
        public ObservableDictionary<object, DoubleValue> Values
        {
            get { return _values; }
            set
            {
                if (this._values != value)
                {
                    // unregister collection changed event and inner items property change event
                    if (this._values != null)
                    {
                        // Unhook the old dictionary's values before swapping, or values still held
                        // elsewhere would keep raising StepValueChanged on this step.
                        foreach (KeyValuePair<object, DoubleValue> item in this.Values) // unregister from every item changed event
                            item.Value.ValueChanged -= this.DoubleValueChanged;

                        this._values.CollectionChanged -= Values_CollectionChanged; // unregister from the collection changed
                    }

                    this._values = value;

                    // register collection changed event and inner items property change event
                    if (this._values != null)
                    {
                        // Hook every value already present, because CollectionChanged only reports
                        // items added or removed later.
                        foreach (KeyValuePair<object, DoubleValue> item in this.Values) // add property changed event for every item in the collection
                            item.Value.ValueChanged += this.DoubleValueChanged;

                        this.Values.CollectionChanged += Values_CollectionChanged;
                    }

                    this.OnPropertyChanged("Values");
                }
            }
        }
         
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
         
        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        public ExpStepModel()
        {
            // Assigned through the property so the value and collection handlers get attached.
            this.Values = new ObservableDictionary<object, DoubleValue>();
        }

        #region IDynamicValue

        /// <summary>
        /// Returns a deep copy of the instance
        /// </summary>
        /// <returns>Deep copy of the instance</returns>
        public virtual object Clone()
        {
            // clone this instance
            ExpStepModel newStep = (ExpStepModel)this.MemberwiseClone();

            // unbind the events
            newStep.PropertyChanged = null;
            // MemberwiseClone copied the event delegates, so without clearing them the clone would
            // notify the original's subscribers. The Values assignment below runs the setter on
            // the clone. Its unhook uses the clone as target, so the original's handlers stay
            // attached. The keys are shared with the original, and each DoubleValue is new and
            // holds the same number.
            newStep.StepValueChanged = null;

            // clone the inner ObservableDictionary<object, DoubleValue>
            newStep.Values = new ObservableDictionary<object, DoubleValue>(this.Values.ToDictionary(x => x.Key, x => new DoubleValue(x.Value.Value)));

            return newStep;
        }

        /// <summary>
        /// Produce table-row ready tabed data
        /// </summary>
        /// <param name="headers"></param>
        public virtual string ParseToClipboardText(IEnumerable headers)
        {
            // Row layout is the header cell followed by one cell per header, in the order given.
            // With headers A and B holding 1 and 2.5, this produces "Experiment Step:\t1\t2.5".
            char del = '\t';
            StringBuilder sb = new StringBuilder();

            // add "step" header
            sb.Append(StepRowHeader + del);
            
            // add values
            foreach(object header in headers)
            {
                // ToString uses the current culture, as the parse below does, so 2.5 may be
                // written as "2,5". The trailing tab is then cut, which with no headers leaves
                // only the header cell.
                sb.Append(this.Values[header].Value.Value.ToString() + del);
            }

            // remove last spacer
            if (sb[sb.Length - 1] == del) sb.Length--;

            // return data
            return sb.ToString();
        }

        /// <summary>
        /// Parse string that represents table-row data to this object
        /// </summary>
        /// <param name="data"></param>
        /// <param name="headers">column headers in the same order as the expected row</param>
        /// <returns>true if class were able to understand representation, otherwise false</returns>
        public virtual bool ParseFromClipboardText(string data, IEnumerable headers)
        {
            // parse row by columns
            string[] dataarray = data.Split(new char[] { '\t' });

            // make sure it's an experiment step
            if (dataarray.Length < 2 || dataarray[0] != StepRowHeader) return false;

            // Cell 0 is the header, so values start at 1. A row without the exact header text or
            // with fewer than two cells is rejected before anything changes.
            int i = 1;
            double vt;
            foreach (object header in headers)
            {
                // If the row has fewer cells than there are headers, the remaining headers keep
                // their values. Extra cells are ignored.
                if (i >= dataarray.Length) break;

                // A cell that doesn't parse stores 0, and the row is still accepted.
                double.TryParse(dataarray[i++], out vt);
                // This replaces the DoubleValue object instead of changing its value, so
                // DoubleValueChanged is not what reports this change.
                this.Values[header] = new DoubleValue(vt);
            }

            return true;
        }
        #endregion

        #region eventHandlers

        /// <summary>
        /// Handles the CollectionChanged event of the Values property (add/remove listener)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A replace reports the old pair in OldItems and the new one in NewItems, so the old
            // value is unhooked before the new one is hooked.
            if (e.OldItems != null)
            {
                foreach (KeyValuePair<object, DoubleValue> item in e.OldItems)
                {
                    item.Value.ValueChanged -= this.DoubleValueChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (KeyValuePair<object, DoubleValue> item in e.NewItems)
                {
                    item.Value.ValueChanged += this.DoubleValueChanged;
                }
            }
        }

        /// <summary>
        /// Occurrs when one of the values in the values dictionary has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoubleValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            ExperimentBaseTarget baseTarget;

            if (this.StepValueChanged != null)
            {
                // Reverse lookup by reference, scanning every entry. The target is null if no
                // entry matches or its key isn't an ExperimentBaseTarget. The scan runs only when
                // someone listens.
                baseTarget = this.Values.FirstOrDefault(x => x.Value == sender).Key as ExperimentBaseTarget;
                this.StepValueChanged(this, new StepValueChangedEventArgs { BaseTarget = baseTarget, OldValue = e.OldValue });
            }
        }

        #endregion
    }
}
