/*
 * Models a Halls-only sensor on port A. It keeps parameter CA[20] in step with whether a socket is
 * assigned, and derives counts per revolution from the generic model's pole pairs. Subscribing to
 * PolePairsChanged recomputes that count whenever the pole pairs change.
 */
using System;

namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class HallsOnlyPortASensorModel : SensorBaseModel
    {
        public HallsOnlyPortASensorModel()
            : base(SensorID.HallsOnlyPortA)
        {
        }

        protected override void OnSocketChanged(Socket oldSocket)
        {
            base.OnSocketChanged(oldSocket);

            // CA[20] is read once here. Each branch writes it only when it holds the opposite
            // value, so repeated socket changes don't rewrite it.
            var fnCommutation = PageModel.ToolModel.GetBestParamValueAsInteger("CA[20]");

            if (Socket == null)
            {
                if (fnCommutation == 1 && PageModel.ToolModel.GetBestParamValueAsInteger("CA[17]") != 1) // If we are selecting None after halls, reset CA[20]
                {
                    PageModel.ToolModel.SafelyUpdateParamByFullName("CA[20]", 0, false);
                }
            }
            else if (fnCommutation == 0 
                && GenericModel.AxisControlConfig != AxisControlEnum.StepperWithFeedback 
                && GenericModel.AxisControlConfig != AxisControlEnum.StepperNoFeedback) // If we are selecting halls after none, set CA[20] to 1
            {
                PageModel.ToolModel.SafelyUpdateParamByFullName("CA[20]", 1, false);
            }
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            // Six counts per pole pair, so 4 pole pairs give 24. Zero or negative pole pairs fall
            // back to 6, the same as one pair.
            CountsPerRevolution = GenericModel.PolePairsPerRevolution > 0 ? GenericModel.PolePairsPerRevolution * 6 : 6;
        }

        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();
            GenericModel.PolePairsChanged += GenericModel_PolePairsChanged;
        }

        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();
            GenericModel.PolePairsChanged -= GenericModel_PolePairsChanged;
        }

        private void GenericModel_PolePairsChanged(object sender, EventArgs e)
        {
            // Recompute so CountsPerRevolution follows the new pole-pair count.
            LoadCountsPerRevolutionValue();
        }

    }
}
