/*
 * Array-like personality parameter with a ParamName, an inclusive StartIndex to EndIndex range and
 * a sparse map from index to element entries; the inherited Type gives the element type of every
 * element.
 */
using System.Collections.Generic;

namespace SyreLio.Settings.Model
{
    public class ExtraVirtualPersonalityParam : ExtraPersonalityParam
    {
        private string _paramName;
        private int _startIndex;
        private int _endIndex;
        private Dictionary<int, ExtraPersonalityParam> _sparseArray;

        public ExtraVirtualPersonalityParam()
        {
            _sparseArray = new Dictionary<int, ExtraPersonalityParam>();
        }

        public string ParamName
        {
            get { return _paramName; }
            set { _paramName = value; }
        }

        public int StartIndex
        {
            get { return _startIndex; }
            set { _startIndex = value; }
        }

        public int EndIndex
        {
            get { return _endIndex; }
            set { _endIndex = value; }
        }

        /// <summary>
        /// Reading an index that was never set gives string.Empty. Writing outside
        /// StartIndex..EndIndex is ignored, and inside the range the entry is created on first
        /// write. With StartIndex 1 and EndIndex 10, this[5] = "3" stores "3", while this[11] = "3"
        /// does nothing and this[11] then reads as empty. Both bounds start at 0, so only index 0
        /// is writable until they are set.
        /// </summary>
        public string this[int indx]
        {
            get
            {
                if (!_sparseArray.ContainsKey(indx))
                {
                    return string.Empty;
                }
                else
                {
                    return _sparseArray[indx].Value;
                }
            }
            set
            {
                if (indx < StartIndex || indx > EndIndex)
                {
                    return;
                }
                if (!_sparseArray.ContainsKey(indx))
                {
                    _sparseArray.Add(indx, new ExtraPersonalityParam());
                }
                _sparseArray[indx].Value = value;
            }
        }
    }
}
