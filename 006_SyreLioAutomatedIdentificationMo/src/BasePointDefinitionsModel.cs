/*
 * Holds a named set of DoubleValue entries keyed by arbitrary objects and re-raises a change in
 * any entry as DefinitionValueChanged. The Values setter and the collection-changed handler keep a
 * ValueChanged subscription on each stored value, so entries added later are watched as well. When
 * a value changes, its key is found by reference and passed on as the base target. Changes to the
 * name or to the whole dictionary are announced through PropertyChanged.
 */
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Interfaces;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace SyreLio.AutomatedIdentification.Model
{
    public class BasePointDefinitionsModel : INotifyPropertyChanged,IDynamicValues
    {
        public event EventHandler<DefinitionValueChangedEventArgs> DefinitionValueChanged;

        private string _definitionName;
        public string DefinitionName
        {
            get
            {
                return _definitionName;
            }
            set
            {
                if (_definitionName != value)
                {
                    _definitionName = value;
                    OnPropertyChanged("DefinitionName");
                }
            }
        }

        private ObservableDictionary<object, DoubleValue> _values;

        public ObservableDictionary<object, DoubleValue> Values
        {
            get
            {
                return _values;
            }
            set
            {
                if (_values != value)
                {
                    // Detaches from the outgoing dictionary and its values first, so a replaced
                    // dictionary stops forwarding changes to this model.
                    if (_values != null)
                    {
                        foreach (var entry in Values)
                        {
                            entry.Value.ValueChanged -= DoubleValueChanged;
                        }
                        _values.CollectionChanged -= Values_CollectionChanged;
                    }
                    _values = value;
                    // Null may be assigned; in that case nothing is subscribed.
                    if (_values != null)
                    {
                        foreach (var entry in Values)
                        {
                            entry.Value.ValueChanged += DoubleValueChanged;
                        }
                        Values.CollectionChanged += Values_CollectionChanged;
                    }

                    OnPropertyChanged("Values");
                }
            }
        }

        public BasePointDefinitionsModel()
        {
            // Goes through the setter rather than the field so that even the initial empty
            // dictionary gets its CollectionChanged handler attached.
            Values = new ObservableDictionary<object, DoubleValue>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string name)
        {
            // Copies the delegate to a local so a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Items arrive as KeyValuePair&lt;object, DoubleValue&gt;, which the casts below rely on.
        /// </summary>
        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((KeyValuePair<object,DoubleValue>)item).Value.ValueChanged -= DoubleValueChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((KeyValuePair<object,DoubleValue>)item).Value.ValueChanged += DoubleValueChanged;
                }
            }
        }

        /// <summary>
        /// Finds the key by reference equality. If no entry holds the sender, the default pair's
        /// null key yields a null BaseTarget. A key that is not an ExperimentBaseTarget also gives
        /// null. If one DoubleValue sits under two keys, the first match wins.
        /// </summary>
        private void DoubleValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            if (DefinitionValueChanged!=null)
            {
                DefinitionValueChanged(this,new DefinitionValueChangedEventArgs
                {
                    BaseTarget = Values.FirstOrDefault(x => x.Value == sender).Key as ExperimentBaseTarget
                });
            }
        }


    }
}
