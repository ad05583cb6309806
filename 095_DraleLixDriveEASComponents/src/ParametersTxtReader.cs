/*
 * Collects the meaningful lines of a text file into Parameters during construction, and closes the
 * reader whether or not reading fails.
 */
using System.Collections.Generic;
using System.IO;

namespace DraleLix.Drive.EASComponents
{
    internal class ParametersTxtReader
    {
        public List<string> Parameters;

        public ParametersTxtReader(string path)
        {
            StreamReader sr = null;
            try
            {
                Parameters = new List<string>();

                sr = new StreamReader(path);

                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Skips blank lines and lines whose first non-blank character is '%'; the
                    // lines that are kept are stored untrimmed.
                    if (line.Trim().StartsWith("%") || string.IsNullOrWhiteSpace(line))
                        continue;
                    Parameters.Add(line);
                }
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }  
        }
    }
}
