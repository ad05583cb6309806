/*
 * Event data carrying a base target and a nullable old value.
 */
using System;

namespace SyreLio.ExperimentBaseTool.Model
{
    public class StepValueChangedEventArgs : EventArgs
    {
        public ExperimentBaseTarget BaseTarget { get; set; }
        public Nullable<double> OldValue;
    }
}
