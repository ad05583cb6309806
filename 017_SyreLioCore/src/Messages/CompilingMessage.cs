namespace SyreLio.Core.Messages
{
    /// <summary>
    /// A step or a finding of the drive program compiler. ID: -1 undefined error, 0 started,
    /// 1 not started, 2 builder started, 3 builder error, 4 error, 5 warning, 6 info (4 to 6 at
    /// LineNumber and MemAdr), 7 passed, 8 failed, 9 build finished, 10 compiling ProgramName.
    /// </summary>
    public class CompilingMessage : BaseMessage
    {
        public CompilingMessage(int id = 0)
            : base(MessageType.Compiling)
        {
            ID = id;
        }

        public int ID { get; set; }

        public int LineNumber { get; set; }

        public string MemAdr { get; set; }

        public string ProgramName { get; set; }

        /// <summary>
        /// Gets or sets the compiler's own text for the finding.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the source file.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the program image written by a successful compilation.
        /// </summary>
        public string ImagePath { get; set; }

        public override string PrintMessage()
        {
            string text;
            switch (ID)
            {
                case -1:
                    text = Properties.Resources.CompilingMessage_PrintMessage_1_UndefineError;
                    break;
                case 0:
                    text = Properties.Resources.CompilingMessage_PrintMessage0_CompilationStarted;
                    break;
                case 1:
                    text = Properties.Resources.CompilingMessage_PrintMessage1_notStarted;
                    break;
                case 2:
                    text = Properties.Resources.CompilingMessage_PrintMessage2_BUILDER_STARTED;
                    break;
                case 3:
                    text = Properties.Resources.CompilingMessage_PrintMessage3_START_BUILDER_ERROR;
                    break;
                case 4:
                    text = AtLine(Properties.Resources.CompilingMessage_PrintMessage4_ERROR);
                    break;
                case 5:
                    text = AtLine(Properties.Resources.CompilingMessage_PrintMessage5_WARNING);
                    break;
                case 6:
                    text = AtLine(Properties.Resources.CompilingMessage_PrintMessage6_INFO);
                    break;
                case 7:
                    text = Properties.Resources.CompilingMessage_PrintMessage7_END_COMPILE_PASS;
                    break;
                case 8:
                    text = Properties.Resources.CompilingMessage_PrintMessage8_END_COMPILE_FAIL;
                    break;
                case 9:
                    text = Properties.Resources.CompilingMessage_PrintMessage9_END_BUILD;
                    break;
                case 10:
                    text = Properties.Resources.CompilingMessage_PrintMessage10.Replace("ProgramName", ProgramName ?? string.Empty);
                    break;
                default:
                    text = string.Empty;
                    break;
            }

            return string.IsNullOrEmpty(Text) ? text : text + Text;
        }

        private string AtLine(string format)
        {
            return format.Replace("LineNumber", LineNumber.ToString()).Replace("MemAdr", MemAdr ?? string.Empty);
        }
    }
}
