using System;
using System.Linq;
using System.Threading;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.ErrorProcessing;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// A base class for the wait commands - suspends the execution of the current thread for the specified number of
    /// milliseconds. 
    /// </summary>
    public class WaitCommand : FlowScriptCommand
    {
        #region fields
        /// <summary>
        /// DateTime.MinValue means not started; IsTimeOut sets the real start on the first call and
        /// PauseWait puts it back to MinValue.
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;    // the time from which we start to count
        /// <summary>
        /// Time used before a pause; it is subtracted from the timeout so a resumed wait only waits
        /// for what is left.
        /// </summary>
        private double   msAlreadyWaited; // mS already awaited
        #endregion fields
        //*********************************************************************************************
        //**************                        Properties                       **************

        #region property TimeoutPropertyName


        /// <summary>
        /// Returns the the display name, of the timeout property
        /// </summary>
        /// <returns></returns>
        protected virtual string TimeoutPropertyName
        {
            get
            {
                return "WaitTime";
            }
        }
        #endregion  property TimeoutPropertyName

        //***************************************************************************

        #region function IsTimeOut

        /// <summary>
        /// Checks whether the command execution time is finished 
        /// </summary>
        /// <returns></returns>
        private bool IsTimeOut()
        {
            if (_startTime == DateTime.MinValue)
            {
                _startTime = DateTime.Now;
            }

            var infiniteItem = PropertyList.FirstOrDefault(x => x.Name == "Infinite");
            if (infiniteItem != null)
            {
                var varInfinite = (bool)infiniteItem.GetValue();

                if (varInfinite)
                {
                    return false;
                }
            }
       

            // Remaining budget is the configured timeout minus time already used: with WaitTime
            // 1000 and 300 ms used before a pause, the wait times out once 700 ms have passed
            // since resuming.
            var timeout = (int)(PropertyList.FirstOrDefault(x => x.Name == TimeoutPropertyName).GetValue()) - (int)msAlreadyWaited;
            var delta = DateTime.Now.Subtract(_startTime).TotalMilliseconds;

            if ( delta >= timeout)
            {
                return true;
            }	

            // Only the plain wait-time command sleeps here, and only while at least 50 ms remain,
            // so it finishes close to the deadline; condition waits poll with no sleep.
            if((ID == "WaitTimeCommand")   // a bad solution to ignore regular wait time - we want to stop exactly 
                                        // at the time when the time is over but when we need to wait for a 
                                        // condition we don't nned to be so acurate.
                                        // but in this state if the reaming time is esaier than 50mS we exit to fast
                && (delta + 50) <= timeout)
            {                
                Thread.Sleep(50);
            }
            return false;
        }
        #endregion function IsTimeOut

        //****************************************************************

        #region function Execute

        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);
            // IsTimeOut must run before the condition check because it records the start time on
            // the first pass.
            var isTimeOut = IsTimeOut();   // call this peace of code first to enter right away the StartTime


            if (!isTimeOut && !ConditionStaisfied(runtimeModel))
            {
                // Queues this same command to run again, so the wait repeats pass by pass until it
                // times out or the condition holds.
                runtimeModel.GoToCommand(this);
            }
            else
            {
                // if time has passed, and the condition wasn't staisfied we finish the command and write an exception to the exceptions list 
                if (isTimeOut && (!Name.Contains("Time"))) // for the regular wait time command we don't want to pass an exception in this case
                {
                    throw new ScriptException(MessageCategoryEnum.Error, "CommandTimeOut", Name);
                }

                // Clears the start time and paused time so the next run of this command starts a
                // fresh wait.
                ResetProperties();
            }
        }
        #endregion function Execute


        #region ResetProperties


        public override void ResetProperties()
        {
             base.ResetProperties();

            _startTime = DateTime.MinValue;
            msAlreadyWaited = 0;
        }
        #endregion                    
        /// <summary>
        /// Checks whether the command condition was satisfied
        /// </summary>
        /// <returns></returns>
        protected virtual bool ConditionStaisfied(GmasScriptRuntimeModel runtimeModel)
        {
            return false;
        }

        public void PauseWait()
        {
            // Does nothing while the wait hasn't started, so calling it twice in a row doesn't
            // count the same time twice.
            if (_startTime > DateTime.MinValue)
            {
                msAlreadyWaited = msAlreadyWaited + DateTime.Now.Subtract(_startTime).TotalMilliseconds;

                _startTime = DateTime.MinValue;
            }
            
        }
    }
}
