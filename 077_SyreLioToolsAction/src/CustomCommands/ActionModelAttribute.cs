using System;

namespace SyreLio.Tools.Action.CustomCommands
{
    /// <summary>
    /// Names the model type that belongs to a custom commands action.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActionModelAttribute : Attribute
    {
        public ActionModelAttribute(Type modelType)
        {
            ModelType = modelType;
        }

        public Type ModelType { get; private set; }
    }

    // The model types that the custom commands actions name in their ActionModel attribute; the
    // actions carry no members of them.

    public class CopyCommandsToClipboardActionModel
    {
    }

    public class CustomCommandsExecActionModel
    {
    }

    public class CutCommandsActionModel
    {
    }

    public class DeleteCommandsActionModel
    {
    }

    public class DeselectAllCommandsActionModel
    {
    }

    public class LoadCommandsFromFileActionModel
    {
    }

    public class LoadStatusMonitorFileActionModel
    {
    }

    public class LoadTerminalTraceActionModel
    {
    }

    public class MoveDownCommandActionModel
    {
    }

    public class MoveDownStatusMonitorActionModel
    {
    }

    public class MoveUpCommandActionModel
    {
    }

    public class MoveUpStatusMonitorActionModel
    {
    }

    public class PasteCommandsActionModel
    {
    }

    public class RunCustomCommandsActionModel
    {
    }

    public class SaveAllCommandsToFileActionModel
    {
    }

    public class SaveAsActionModel
    {
    }

    public class SaveCommandsToFileActionModel
    {
    }

    public class SaveStatusMonitorFileActionModel
    {
    }

    public class SaveTerminalCommandsToFileActionModel
    {
    }

    public class SaveTerminalTraceActionModel
    {
    }

    public class SelectAllCommandsActionModel
    {
    }

    public class SelectAllStatusMonitorActionModel
    {
    }

    public class StartTraceActionModel
    {
    }
}
