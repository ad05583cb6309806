/*
 * Parses a text firmware file into one or two download images plus a few tagged values. Init must
 * run before any getter. It first scans header lines for a version marker until it meets a line
 * that is exactly "$$" or "$!". A "$!" line means a second image follows, and its lines are
 * collected up to the next "$$". Each remaining non-empty line either carries one of the paired
 * start/end tags, whose enclosed text goes into the matching field, or is added to the first
 * image. The download methods then flatten the stored lines into byte arrays.
 */
using System.Collections;
using System.IO;
using System.Text;

namespace DraleLix.Drive.EASComponents
{
    internal class SimpliqFirmwareReader
    {
        /// <summary>
        /// The start and end markers of a pair appear on the same line, and the value is the text
        /// between them.
        /// </summary>
        const string SignBeginPersBlock = "<START_PERS_PART>";
        const string SignEndPersBlock = "<END_PERS_PART>";
        const string SignBeginFactBlock = "<START_FACT_PART>";
        const string SignEndFactBlock = "<END_FACT_PART>";

        const string SignBeginFactAddress = "<START_FACT_ADD>";
        const string SignEndFactAddress = "<END_FACT_ADD>";

        const string SignBeginPasswordAddress = "<START_PW_ADD>";
        const string SignEndPasswordAddress = "<END_PW_ADD>";

        const string SignBeginPassword = "<START_PW>";
        const string SignEndPassword = "<END_PW>";

        /// <summary>
        /// fwArray holds the lines of the first image and fwArrayDS the lines of the optional
        /// second image, each line stored with a trailing newline.
        /// </summary>
        ArrayList fwArray;
        ArrayList fwArrayDS;
        string _sPersonality;
        string _sFactory;
        string _sFacoryAddr;
        string _sPassword;
        string _sPasswordAddr;
        string _path;

        string _version;
        /// <summary>
        /// Set when the header ends with "$!", which means a second image comes before the main
        /// one.
        /// </summary>
        bool _dualABS;

        public ArrayList DSP1
        {
            get { return fwArray; }
        }

        /// <summary>
        /// Character count of all stored lines including their newlines; it sets the size of the
        /// array built by GetDSP1_DownloadArr.
        /// </summary>
        public int DSP1_length { get; protected set; }

        /// <summary>
        /// Returns null rather than an empty list when no second image was read.
        /// </summary>
        public ArrayList DSP2
        {
            get
            {
                if ((fwArrayDS == null) || (fwArrayDS.Count <= 0))
                    return null;
                return fwArrayDS;
            }
        }

        public int DSP2_length { get; protected set; }


        public string PersonalityPart { get { return _sPersonality; } }
        public string FactoryPart { get { return _sFactory; } }
        public string FactoryPartAddress { get { return _sFacoryAddr; } }
        public string PasswordPart { get { return _sPassword; } }
        public string PasswordPartAddress { get { return _sPasswordAddr; } }


        public SimpliqFirmwareReader(string path)
        {
            _path = path;
            fwArray = new ArrayList();
            fwArrayDS = new ArrayList();
            _version = string.Empty;
            _dualABS = false;
        }

        public bool Init()
        {
            // A missing file yields false before any field is touched.
            if (!File.Exists(_path))
            {
                return false;
            }
            DSP1_length = 0;
            DSP2_length = 0;

            StreamReader sr = new StreamReader(_path);
            sr.BaseStream.Seek(0, SeekOrigin.Begin);

            string line = string.Empty;
            int ind = 0;
            int ind1 = 0;
            while ((line = sr.ReadLine()) != null)
            {
                // The version is the text from the marker up to the word "project", or to the end
                // of the line when that word is absent. For example, the marker at index 3 and
                // "project" at index 15 give the 12 characters starting at index 3.
                if(line.Contains("Harmonica"))
                {
                    ind1 = line.IndexOf("Harmonica");
                    ind = line.IndexOf("project");
                    if (ind == -1)
                        _version = line.Substring(ind1);
                    else
                        _version = line.Substring(ind1, ind - ind1);
                }
                // The header can end only at one of these two lines; if neither appears, this loop
                // consumes the whole file and both images stay empty.
                if (line.CompareTo("$$") == 0)
                {
                    break;
                }
                if (line.CompareTo("$!") == 0)
                {
                    _dualABS = true;
                    break;
                }
            }
            if (_dualABS)
            {
                // Second-image lines run until the next "$$", and blank lines are dropped.
                while ((line = sr.ReadLine()) != null)
                {
                    if (line == string.Empty)
                        continue;
                    if (line.CompareTo("$$") == 0)
                    {
                        break;
                    }
                    // ReadLine strips line endings, so one newline is restored for each line and
                    // counted in the length.
                    line = line + "\n";
                    fwArrayDS.Add(line);
                    DSP2_length += line.Length;
                }
            }
            
            // The tag checks are tried in order and the first match consumes the line, so a tagged
            // line never reaches the image.
            while ((line = sr.ReadLine()) != null)
            {
                 if (line == string.Empty)
                    continue;
                if (line.Contains(SignBeginPersBlock))
                {
                    int trBegin = line.IndexOf(SignBeginPersBlock);
                    if (trBegin == -1)
                    {
                        sr.Close();
                        return false;
                    }
                    int trEnd = line.IndexOf(SignEndPersBlock);
                    // If the end tag is not on the same line, the field keeps its previous value.
                    if (trEnd != -1)
                    {
                        trBegin += SignBeginPersBlock.Length;
                        _sPersonality = line.Substring(trBegin, trEnd - trBegin);
                    }
                    continue;
                }
                if (line.Contains(SignBeginFactBlock))
                {
                    int trBegin = line.IndexOf(SignBeginFactBlock);
                    if (trBegin == -1)
                    {
                        sr.Close();
                        return false;
                    }
                    int trEnd = line.IndexOf(SignEndFactBlock);
                    if (trEnd != -1)
                    {
                        trBegin += SignBeginFactBlock.Length;
                        _sFactory = line.Substring(trBegin, trEnd - trBegin);
                    }
                    continue;
                }

                if (line.Contains(SignBeginFactAddress))
                {
                    int trBegin = line.IndexOf(SignBeginFactAddress);
                    if (trBegin == -1)
                    {
                        sr.Close();
                        return false;
                    }
                    int trEnd = line.IndexOf(SignEndFactAddress);
                    if (trEnd != -1)
                    {
                        trBegin += SignBeginFactAddress.Length;
                        _sFacoryAddr = line.Substring(trBegin, trEnd - trBegin);
                    }
                    continue;
                }

                if (line.Contains(SignBeginPasswordAddress))
                {
                    int trBegin = line.IndexOf(SignBeginPasswordAddress);
                    if (trBegin == -1)
                    {
                        sr.Close();
                        return false;
                    }
                    int trEnd = line.IndexOf(SignEndPasswordAddress);
                    if (trEnd != -1)
                    {
                        trBegin += SignBeginPasswordAddress.Length;
                        _sPasswordAddr = line.Substring(trBegin, trEnd - trBegin);
                    }
                    continue;
                }

                if (line.Contains(SignBeginPassword))
                {
                    int trBegin = line.IndexOf(SignBeginPassword);
                    if (trBegin == -1)
                    {
                        sr.Close();
                        return false;
                    }
                    int trEnd = line.IndexOf(SignEndPassword);
                    if (trEnd != -1)
                    {
                        trBegin += SignBeginPassword.Length;
                        _sPassword = line.Substring(trBegin, trEnd - trBegin);
                    }
                    continue;
                }
                {
                    line = line + "\n";
                    fwArray.Add(line);
                    DSP1_length += line.Length;
                }
            }
            sr.Close();
            return true;
        }
        /// <summary>
        /// Concatenates the first image's lines into one buffer of DSP1_length bytes. Each line is
        /// encoded with Encoding.Default, and the write offset advances by the line's character
        /// count. Returns null when Init found no content.
        /// </summary>
        public byte[] GetDSP1_DownloadArr()
        {
            if (DSP1_length == 0)
                return null;
            byte[] arr = new byte[DSP1_length];
            arr.Initialize();
            string temp = string.Empty;
            byte[] tempByteArr;
            int ind = 0;
            for (int i = 0; i < DSP1.Count; i++)
            {
                temp = DSP1[i] as string;
                tempByteArr = Encoding.Default.GetBytes(temp);
                for (int j = 0; j < tempByteArr.Length; j++)
                {
                    arr[ind + j] = tempByteArr[j];
                }
                ind += temp.Length;
            }
            return arr;
        }

        /// <summary>
        /// Same flattening as GetDSP1_DownloadArr, applied to the second image; returns null when
        /// no second image was read.
        /// </summary>
        public byte[] GetDSP2_DownloadArr()
        {
            if (DSP2_length == 0)
                return null;
            
            byte[] arr = new byte[DSP2_length];
            arr.Initialize();
            string temp = string.Empty;
            byte[] tempByteArr;
            int ind = 0;
            for (int i = 0; i < DSP2.Count; i++)
            {
                temp = DSP2[i] as string;
                tempByteArr = Encoding.Default.GetBytes(temp);
                for (int j = 0; j < tempByteArr.Length; j++)
                {
                    arr[ind + j] = tempByteArr[j];
                }
                ind += temp.Length;
            }
            return arr;
        }
    }
}
