/*
 * Records which target a drive project is linked to and when it was last compiled and loaded. It
 * stores this as UserProgramEnv.xml in a given folder through XmlSerializer. Every public setter
 * marks the model dirty; Save writes only dirty models and clears the flag on success, and Load
 * clears it after reading. Replacing Project resets both times, which is why Load re-applies the
 * times read from the root element.
 */
using System;
using System.IO;
using SyreLio.Core.XML;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;
using Common.Logging;

namespace SyreLio.DriveProgramming.Model
{
    [Serializable]
    public class DriveProjectRelationshipModel
    {
        public delegate void TimeChanged(DriveProjectRelationshipModel model, DateTime time);

        public event TimeChanged OnLoadTimeChanged;
        public event TimeChanged OnCompilationTimeChanged;

        private bool _isDirty;
        private string _targetName;
        private LinkToDriveProjectModel _project;
        private DateTime _lastCompilationTime;
        private DateTime _lastLoadTime;
        static readonly ILog log = LogManager.GetLogger(typeof(DriveProjectRelationshipModel));

        public DriveProjectRelationshipModel()
        {
            _targetName = null;
            _project = null;
            // Tick 0 equals DateTime.MinValue; the Project setter resets both times to this same
            // value.
            _lastCompilationTime = new DateTime(0);
            _lastLoadTime = new DateTime(0);
            _isDirty = false;
        }

        /// <summary>
        /// Not serialized; it reflects only changes made since construction, the last successful
        /// Save or the last Load.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty { get { return _isDirty; } private set { _isDirty = value; } }

        [XmlAttribute]
        public string Target { get { return _targetName; } set { _targetName = value; IsDirty = true; } }

        /// <summary>
        /// Assigning a value equal under != does nothing. A different value resets both times to
        /// tick 0, which fires both change events.
        /// </summary>
        [XmlElement]
        public LinkToDriveProjectModel Project { get { return _project; } set { if (_project != value) { _project = value; CompilationTime = new DateTime(0); LoadTime = new DateTime(0); IsDirty = true; } } }
        
        /// <summary>
        /// Raises OnCompilationTimeChanged and marks the model dirty even when the new value equals
        /// the old one.
        /// </summary>
        [XmlAttribute]
        public DateTime CompilationTime { get { return _lastCompilationTime; } set { _lastCompilationTime = value; IsDirty = true; if (OnCompilationTimeChanged != null) OnCompilationTimeChanged(this, _lastCompilationTime); } }
        
        [XmlAttribute]
        public DateTime LoadTime { get { return _lastLoadTime; } set { _lastLoadTime = value; IsDirty = true; if (OnLoadTimeChanged != null) OnLoadTimeChanged(this, _lastLoadTime); } }
        
        /// <summary>
        /// path is a folder, and the file written is UserProgramEnv.xml inside it, replacing any
        /// existing copy. Failures are logged, not thrown, and leave IsDirty true so a later call
        /// tries again.
        /// </summary>
        internal void Save(string path)
        {
            if (IsDirty)
            {
                log.Debug(string.Format("Saving to '{0}'", path));
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DriveProjectRelationshipModel));
                    XmlWriterSettings set = new XmlWriterSettings();
                    set.Indent = true;
                    var fname = Path.Combine(path, "UserProgramEnv.xml");
                    log.Debug(string.Format("Save Path is -> '{0}'", fname));                    
                    using (var w = XmlWriter.Create(fname, set))
                    {
                        serializer.Serialize(w, this);
                        w.Close();
                    }
                    IsDirty = false;
                }
                catch (Exception x)
                {
                    log.Error(string.Format("Fail to Save DriveProjectRelationshipModel path='{0}'\n{1}", path, x.ToString()));
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read; errors are logged rather than
        /// thrown.
        /// </summary>
        internal static DriveProjectRelationshipModel Load(string path)
        {
            DriveProjectRelationshipModel returnValue = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DriveProjectRelationshipModel));
                var fname = Path.Combine(path, "UserProgramEnv.xml");

                if(File.Exists(fname))
                {
                    using (var r = XmlReader.Create(fname))
                    {
                        // Moves onto the root element so its attributes can be read before
                        // Deserialize consumes it.
                        r.MoveToContent();
                        var compilationTime = r.GetAttribute("CompilationTime");
                        var loadTime = r.GetAttribute("LoadTime");
                        returnValue = serializer.Deserialize(r) as DriveProjectRelationshipModel;
                        // The Project element is read after the attributes and resets both times.
                        if (returnValue != null && compilationTime != null)
                            returnValue.CompilationTime = XmlConvert.ToDateTime(compilationTime, XmlDateTimeSerializationMode.RoundtripKind);
                        if (returnValue != null && loadTime != null)
                            returnValue.LoadTime = XmlConvert.ToDateTime(loadTime, XmlDateTimeSerializationMode.RoundtripKind);
                        r.Close();
                    }
                }
            }
            catch (Exception x)
            {
                log.Error(string.Format("Fail to load DriveProjectRelationshipModel path='{0}'\n{1}", path, x.ToString()));
            }

            // Deserialization and the re-applied times went through setters that mark the model
            // dirty, so the flag is cleared to make a fresh load count as unchanged.
            if (returnValue != null)
                returnValue.IsDirty = false;
            return returnValue;
        }
    }
}
