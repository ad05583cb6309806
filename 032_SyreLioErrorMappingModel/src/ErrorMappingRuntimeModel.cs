/*
 * Holds the state of an error-mapping run: flags for completion, thread, verification and drive
 * mode, the mapping model, the selected target and two editing models. Only IsStopping notifies,
 * through StoppingChanged.
 */
using System;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.Model;
using SyreLio.Target.Model;

namespace SyreLio.ErrorMapping.Model
{
    public class ErrorMappingRuntimeModel : IErrorMappingToolModel
    {
        public bool IsDone { get; set; }
        public bool IsThreadRunning { get; set; }
        public bool IsVerification { get; set; }
        public bool IsDrive { get; set; }
        public ErrorMappingModel Model { get; set; }
        public TargetModel SelectedTarget { get; set; }
        public ErrorMappingEditingModel EditingModelParametersFirst { get; set; }
        public ErrorMappingEditingModel EditingModelParametersSecond { get; set; }
        public bool IsEnableChanged { get; set; }

        private bool isStopping;
        public bool IsStopping
        {
            get { return isStopping; }
            set
            {
                // StoppingChanged fires only when the value flips, so setting true twice notifies
                // once.
                if (isStopping != value)
                {

                    isStopping = value;
                    if (StoppingChanged != null)
                        StoppingChanged(this, new EventArgs());
                }
            }
        }
        public event EventHandler StoppingChanged;
    }
}
