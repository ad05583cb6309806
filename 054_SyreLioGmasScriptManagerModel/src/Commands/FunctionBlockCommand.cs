using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System;
using System.Reflection;

namespace SyreLio.GmasScriptManager.Model.Commands
{    
    /// <summary>
    /// Runs a controller method chosen by name at run time through reflection, passing this
    /// command's property list as the first argument.
    /// </summary>
    public class FunctionBlockCommand : ScriptCommand
    {
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(FunctionBlockCommand));

        private string _methodName;
        /// <summary>
        /// The MetohodName of this FunctionBlock command must match a method in the GMASCommunication RuntimeTarget model. 
        /// When executing this command, we assume that the method exists and attempt to call it using reflection.
        /// </summary>
        public string MethodName
        {
            get { return _methodName; }
            set { _methodName = value; }
        }

        private string _functionBlockName;
        public string FunctionBlockName
        {
            get { return _functionBlockName; }
            set { _functionBlockName = value; }
        }

        public override void Execute(GmasScriptRuntimeModel runtimeModel) 
        {
            base.Execute(runtimeModel);
            // If no public method has this name, the command does nothing and reports no error.
            MethodInfo mi = runtimeModel.GMASCommunication.GetType().GetMethod(MethodName);
            if (mi != null)
            {
                // Arguments beyond the ones filled in below stay null, so the called method must
                // accept null there.
                object[] parameters = new object[mi.GetParameters().Length];

                if (parameters.Length > 0)
                    parameters[0] = this.PropertyList;

                //Always add an additional parameter if the command is a FunctionBlockDependentCommand and the method expects it 
                if (this is FunctionBlockDependentCommand && parameters.Length > 1)
                    parameters[1] = (this as FunctionBlockDependentCommand).AxisTarget;

                try
                {
                    mi.Invoke(runtimeModel.GMASCommunication, parameters);
                }
                catch (Exception ex)
                {
                    // Invoke wraps what the called method throws in a TargetInvocationException;
                    // the inner exception is rethrown so callers see the controller's own error.
                    if (ex.InnerException != null)
                        throw ex.InnerException;
                    else throw ex;
                }
            }
        }
    }
}
