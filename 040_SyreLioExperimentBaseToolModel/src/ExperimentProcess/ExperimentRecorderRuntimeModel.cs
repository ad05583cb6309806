using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.ExperimentBaseTool.Model.ExperimentProcess
{
    /// <summary>
    /// This class holds the information needed to create the recorder setups and prepare the recorder BL for the experiment.
    /// this is saved here as the for an experiment we should not save data to the database accessed by the recorder.
    /// </summary>
    public class ExperimentRecorderRuntimeModel
    {
        /// <summary>
        /// The recorder setup for the group test.
        /// </summary>
        public RecordingSetup GroupTestSetup { get; set; }
        /// <summary>
        /// The recorder setup for the single axis test.
        /// </summary>
        public RecordingSetup SingleAxisTestSetup { get; set; }
        /// <summary>
        /// The instance of the recorder model which loads the setups: setups for each test case and stores the recording results. 
        /// </summary>
        public RecorderToolModel RecorderModel { get; set; }
        /// <summary>
        /// The instance of the recorder tool BL which is responsible for the recording and the visualization it is used to update the setups in the runtime 
        /// both the recorder logic and the recorder widget are holding this instance.
        /// </summary>
        public IRecorderBL RecorderBL { get; set; }
        /// <summary>
        /// When the recorder widget is opened in trigger mode there is a need to confirm the trigger setup is consistent before the experiment start. 
        /// For this purpose the experiment runtime gets an event (the event exists in the recorder BL instance) in this event the recorder widget will 
        /// set that the trigger is consistent only if the user clicks the close (X) open after the experiment is completed.
        /// </summary>
        public bool RecorderDataAccepted { get; set; }
    }
}
