/*
 * Records a tool model ID together with a file path, plus a flag saying whether that file can be
 * saved.
 */
namespace SyreLio.Tools.Model
{
    public class FileModel
    {
        private string _toolModelID;
        private bool _canBeSaved;
        private string _fileName;
       
        public FileModel()
        {
        }

        /// <summary>
        /// CanBeSaved reflects whether the file existed at construction time and is not refreshed
        /// afterwards. The parameterless constructor leaves both strings null and the flag false.
        /// </summary>
        public FileModel(string modelID, string path)
        {
            ToolModel = modelID;
            FileName = path;
            CanBeSaved = System.IO.File.Exists(FileName);
        }

        public string ToolModel 
        {
            get { return _toolModelID; } 
            set { _toolModelID = value;}
        }

        public bool CanBeSaved 
        {
            get { return _canBeSaved; } 
            set { _canBeSaved = value; }
        }

        public string FileName 
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
    }
}
