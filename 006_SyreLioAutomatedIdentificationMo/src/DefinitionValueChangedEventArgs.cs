/*
 * Event arguments that carry one experiment base target to handlers.
 */
using System;
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.AutomatedIdentification.Model
{
    public class DefinitionValueChangedEventArgs : EventArgs
    {
        public ExperimentBaseTarget BaseTarget { get; set; }
    }
}
