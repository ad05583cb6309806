/*
 * Base for actions that connect a target and, for single-axis drives, refresh the status register
 * afterwards. Subclasses supply Connect and can read produceErrorMessage to decide whether a
 * failure shows a message.
 */
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;

namespace SyreLio.Workspace.Action
{
    using Common.Logging;


    public abstract class ConnectTargetAction : IActionBaseExt<TargetModel>
    {
        /// <summary>
        /// default: produce error message on failure to connect
        /// </summary>
        protected bool produceErrorMessage = true;

        public abstract bool Connect(TargetModel target);

        public void Execute(TargetModel targetModel)
        {
            if (Connect(targetModel))
            {
                // The cast gives null for targets that are not single-axis, and ReadSR then does
                // nothing.
                ReadSR(targetModel as SingleAxisTargetModel);
            }
        }

        public void ExecuteWithoutErrorMessage(TargetModel targetModel)
        {
            try
            {
                // The flag is an instance field and is set back to true in finally, so an
                // exception in Connect still restores the default for later calls.
                produceErrorMessage = false;
                if (Connect(targetModel))
                {
                    ReadSR(targetModel as SingleAxisTargetModel);
                }
            }
            finally
            {
                produceErrorMessage = true;
            }

        }

        private void ReadSR(SingleAxisTargetModel trg)
        {
            if (trg == null)
                return;
            const int MAX_TIMEOUT = 4000;
            string resp;
            // The "SR" reply is parsed as an integer, for example "17" becomes 17. A reply that is
            // not numeric leaves StatusRegister unchanged.
            trg.SendCommand("SR", out resp, MAX_TIMEOUT);
            int nSR;
            if (int.TryParse(resp, out nSR))
            {
                trg.CurrentStatus.StatusRegister = nSR;
            }
        }


        public virtual void Execute()
        {
            throw new System.NotImplementedException("Execute has to come with a parameter");
        }
    }
}
