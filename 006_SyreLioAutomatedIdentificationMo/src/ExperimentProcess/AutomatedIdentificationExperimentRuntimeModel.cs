/*
 * Extends the runtime model with a settable command and a plants-file path that callers supply.
 */
using System;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using System.Windows.Input;

namespace SyreLio.AutomatedIdentification.Model.ExperimentProcess
{
    public class AutomatedIdentificationExperimentRuntimeModel : ExperimentRuntimeModel
    {
        #region Public Properties
        public ICommand AIExperimentCommand { get; set; }
		public String ExperimentPlantsFilePath { get; set; }
        #endregion
    }
}
