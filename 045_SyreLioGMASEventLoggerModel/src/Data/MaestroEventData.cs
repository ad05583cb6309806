/*
 * Holds one logged event as a bindable record and turns it into, and back from, a single text
 * line. Setters report changes through OnPropertyChanged, which logs any exception a handler
 * throws instead of passing it on. ToString and ToLogExelString write the same eight fields in the
 * same order with different separators. FromString splits on either separator and feeds the parts
 * back through the setters, using SetDataTime for the timestamp. Search matches text against the
 * ToString line, and AdditionalInformation is derived from AxisName and ErrorId.
 */
using Common.Logging;
using SyreLio.GMASEventLogger.Model.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace SyreLio.GMASEventLogger.Model.Data
{
    public class MaestroEventData : INotifyPropertyChanged
    {
        #region members

        private static readonly ILog Log = LogManager.GetLogger(typeof(MaestroEventData));

        #endregion

        #region public properties

        private DateTime _datetime;

        /// <summary>
        /// Datetime, GmasName and EventId raise PropertyChanged only when the value differs, while
        /// the other setters raise it on every assignment, even for an equal value.
        /// </summary>
        public DateTime Datetime
        {
            get { return _datetime; }
            set
            {
                if (_datetime != value)
                {
                    _datetime = value;
                    OnPropertyChanged("Datetime");
                }
            }
        }

        private string _gmasName;

        public string GmasName
        {
            get { return _gmasName; }
            set
            {
                if (_gmasName != value)
                {
                    _gmasName = value;
                    OnPropertyChanged("GmasName");
                }
            }
        }
        private int _eventId;
        public int EventId
        {
            get { return _eventId; }
            set
            {
                if (_eventId != value)
                {
                    _eventId = value;
                    OnPropertyChanged("EventId");
                }
            }
        }

        private string _eventName;

        public string EventName
        {
            get { return _eventName; }
            set
            {
                _eventName = value;
                OnPropertyChanged("EventName");
            }
        }

        private string _categoryName;

        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                _categoryName = value;
                OnPropertyChanged("CategoryName");
            }
        }

        private string _axisName;

        /// <summary>
        /// The setter announces AdditionalInformation, the property computed from this value, and
        /// ErrorId's setter does the same.
        /// </summary>
        public string AxisName
        {
            get { return _axisName; }
            set
            {
                _axisName = value;
                OnPropertyChanged("AdditionalInformation");
            }
        }

        private int _errorId;

        public int ErrorId
        {
            get { return _errorId; }
            set
            {
                _errorId = value;
                OnPropertyChanged("AdditionalInformation");
            }
        }


        /// <summary>
        /// Computed on each read. The axis part is left out when AxisName is null, empty or the N_A
        /// resource, and the error part is left out when ErrorId is 0. For example, AxisName "X1"
        /// with ErrorId 5 gives the two formatted parts joined by ", ", while the constructor
        /// defaults give an empty string.
        /// </summary>
        public string AdditionalInformation
        {
            get 
            {
                var additionalInfo = new List<string>();

                if (!string.IsNullOrEmpty(AxisName) && AxisName != Resources.N_A)
                    additionalInfo.Add(String.Format(Resources.AxisNameFormat, AxisName));

                if (ErrorId != 0)
                    additionalInfo.Add(String.Format(Resources.ErrorIdFormat, ErrorId));

                return string.Join(", ", additionalInfo);
            }
        }


        private string _eventData;

        public string EventData
        {
            get { return _eventData; }
            set
            {
                _eventData = value;
                OnPropertyChanged("EventData");
            }
        }

        private string _details;

        public string Details
        {
            get { return _details; }
            set
            {
                _details = value;
                OnPropertyChanged("Details");
            }
        }

        private string _backgroundColor;

        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// GmasName and CategoryName are not set here and stay null, so they appear as empty text
        /// in ToString. The setters fire during construction, but no handler can be attached yet.
        /// </summary>
        public MaestroEventData()
        {
            Datetime = DateTime.Now;
            EventName = Resources.N_A;
            AxisName = Resources.N_A;
            EventData = Resources.N_A;
            ErrorId = 0;
            Details = Resources.N_A;
            BackgroundColor = "Gray";
        }

        /// <summary>
        /// The timestamp uses the exact pattern SetDataTime tries first, and the field order
        /// matches the cases in FromString, so this line reads back.
        /// </summary>
        public override string ToString()
        {
            var str = Datetime.ToString("yyyy.MM.dd HH:mm:ss.fff") + " : " +
                      GmasName + " : " +
                      EventId + " : " +
                      EventName + " : " +
                      CategoryName + " : " +
                      AxisName + " : " +
                      EventData + " : " +
                      ErrorId.ToString();

            return str;
        }

        /// <summary>
        /// Same fields and order as ToString, separated by " , " instead; FromString accepts this
        /// form too.
        /// </summary>
        public string ToLogExelString()
        {
            var str = Datetime.ToString("yyyy.MM.dd HH:mm:ss.fff") + " , " +
                      GmasName + " , " +
                      EventId + " , " +
                      EventName + " , " +
                      CategoryName + " , " +
                      AxisName + " , " +
                      EventData + " , " +
                      ErrorId;

            return str;
        }

        /// <summary>
        /// Fields are assigned as the parts are read, so a line with the wrong count still
        /// overwrites the fields it reached before false is returned. For example, an EventData of
        /// "a : b" splits into nine parts: ErrorId is read from "b", the ninth part is ignored, and
        /// the result is false.
        /// </summary>
        public bool FromString(string str)
        {
            // Both separators are accepted, so lines from ToString and ToLogExelString both read
            // back. Empty parts are kept, so every field stays in its place.
            var splitedStr = str.Split(new[] { " : ", " , " }, StringSplitOptions.None);

            for (int i = 0; i < splitedStr.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        SetDataTime(splitedStr[0]);
                        break;
                    case 1:
                        GmasName = splitedStr[1];
                        break;
                    case 2:
                        // A part that is not a number is logged and reported as failure. ErrorId below
                        // uses TryParse and falls back to 0.
                        int eventId;
                        if (!int.TryParse(splitedStr[2], out eventId))
                        {
                            Log.Error("str-" + str);
                            return false;
                        }
                        EventId = eventId;
                        break;
                    case 3:
                        EventName = splitedStr[3];
                        break;
                    case 4:
                        CategoryName = splitedStr[4];
                        break;
                    case 5:
                        AxisName = splitedStr[5];
                        break;
                    case 6:
                        EventData = splitedStr[6];
                        break;
                    case 7:
                        int errorId;
                        // A part that is not a number leaves errorId at 0, so the record still
                        // loads with no error number.
                        int.TryParse(splitedStr[7], out errorId);
                        ErrorId = errorId;
                        break;
                }
            }

            if (splitedStr.Length != 8)
            {
                Log.Error("str-" + str);
                return false;
            }

            return true;
        }

        /// <summary>
        /// MemberwiseClone copies every field as it is, including the PropertyChanged handler list,
        /// so the copy starts with the same subscribers.
        /// </summary>
        public MaestroEventData Clone(MaestroEventData data)
        {
            return (MaestroEventData)MemberwiseClone();
        }

        #endregion

        #region private methods
        /// <summary>
        /// Tries the pattern ToString writes, then a day-first pattern without milliseconds on the
        /// trimmed text. If both fail, TryParseExact yields DateTime.MinValue, and that value is
        /// stored.
        /// </summary>
        private void SetDataTime(string data)
        {
            DateTime dataTime;
            var result = DateTime.TryParseExact(data, "yyyy.MM.dd HH:mm:ss.fff", null, DateTimeStyles.None, out dataTime);

            if (result == false)
            {
                DateTime.TryParseExact(data.Trim(), "dd/MM/yyyy HH:mm:ss", null, DateTimeStyles.None, out dataTime);
            }

            Datetime = dataTime;
        }

        /// <summary>
        /// Searches the whole ToString line, so the timestamp and every field can match. Without
        /// matchCaseSearch both sides are upper-cased first. Only the first occurrence is tested:
        /// for a whole-word match it must touch the start or end of the line or have a space on
        /// each side. For example, "Node" matches in "... : Node Error : ..." but "Nod" does not.
        /// </summary>
        public bool Search(string text, bool matchCaseSearch, bool wholeWordSearch)
        {
            var toSearch = text;
            var whole = ToString();

            if (matchCaseSearch == false)
            {
                toSearch = toSearch.ToUpper();
                whole = whole.ToUpper();
            }

            int x = whole.IndexOf(toSearch, StringComparison.Ordinal);
            if (x == -1)
                return false;

            if (wholeWordSearch)
            {
                if (x > 0 && whole[x - 1] != ' ')
                    return false;

                if (x + text.Length < whole.Length && whole[x + text.Length] != ' ')
                    return false;
            }

            return true;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions from any handler are logged and swallowed, so a failing subscriber does not
        /// break the setter or the constructor that called it.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                Log.Error(String.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }
        #endregion
    }
}
