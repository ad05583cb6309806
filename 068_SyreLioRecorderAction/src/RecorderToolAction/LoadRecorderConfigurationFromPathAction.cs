/*
 * Loads a recording setup from a file path into a recorder tool model and then adjusts it, using
 * methods inherited from the base class. Only the overload taking a model/path pair does any work;
 * the other two throw NotSupportedException. A missing file is only logged, and errors from
 * loading or adjusting are shown to the user rather than rethrown.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model;
using Common.Logging;
using System.IO;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class LoadRecorderConfigurationFromPathAction : LoadRecordingSetupForCurrentTarget, IActionBaseExt<Tuple<RecorderToolModel, String>>, IActionBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadRecorderConfigurationFromPathAction));

        public void Execute()
        {
            throw new NotSupportedException();
        }


        public void Execute(RecorderToolModel toolModel)
        {
            throw new NotSupportedException();
        }

        public void Execute(Tuple<RecorderToolModel, String> pair)
        {

            RecorderToolModel toolModel = pair.Item1;
            String path = pair.Item2;
            // Check existence of the file.
            if (!File.Exists(path))
            {
                Log.Error(String.Format("the file {0} is no exist", path));
                // The model is left untouched when the file is absent.
                return;
            }
            try
            {
                LoadRecordingSetup(toolModel, path);
                // This runs only if loading finished without throwing.
                AdjustSetup(toolModel);
            }
            catch (Exception ex)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "LoadRecordingSetup", ex.Message);
            }
        }
    }
}
