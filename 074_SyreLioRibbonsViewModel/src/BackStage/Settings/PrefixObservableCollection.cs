using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using SyreLio.Settings.Model;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// <see cref="ObservableCollection{PrefixPair}"/> of <see cref="PrefixPair"/> for
    /// each primitive data type and data type defined using FBs.
    /// </summary>
    /// <remarks>
    /// This class declares methods for converting the prefixes to parameters
    /// and parsing Blocks.def.
    /// </remarks>
    public class PrefixObservableCollection : ObservableCollection<PrefixPair>
    {
        #region Constructor

        /// <summary>
        /// Creates the new instance of <see cref="PrefixObservableCollection"/> with
        /// default prefix for each primitive data type. <paramref name="parameters"/>
        /// can be used for overriding the default prefix and <paramref name="path"/>
        /// provide path of the Blocks.def files that contains domain types with prefix.
        /// </summary>
        /// <param name="parameters">Prefix parameters.</param>
        /// <param name="path">Path of the project directory.</param>
        public PrefixObservableCollection(GdiParameters parameters, string path)
        {
            //Creates the type prefix for primitive type
            AddPrefixForDataType(parameters, "BOOL");
            // Order here sets the row order shown to the user; every primitive type gets a row
            // even when parameters hold no prefix for it, using an empty prefix.
            AddPrefixForDataType(parameters, "SINT");
            AddPrefixForDataType(parameters, "USINT");
            AddPrefixForDataType(parameters, "BYTE");
            AddPrefixForDataType(parameters, "INT");
            AddPrefixForDataType(parameters, "UINT");
            AddPrefixForDataType(parameters, "WORD");
            AddPrefixForDataType(parameters, "DINT");
            AddPrefixForDataType(parameters, "UDINT");
            AddPrefixForDataType(parameters, "DWORD");
            AddPrefixForDataType(parameters, "LINT");
            AddPrefixForDataType(parameters, "REAL");
            AddPrefixForDataType(parameters, "LREAL");
            AddPrefixForDataType(parameters, "TIME");
            // Blocks.def types are parsed after the primitives, so a block type whose name matches
            // a primitive (case-insensitively) is skipped by the duplicate check.
            AddPrefixForDataType(parameters, "STRING");

            //Append content of the Block.def
            ParseHwDef(parameters, path);
        }

        /// <summary>
        /// Creates the new instance of <see cref="PrefixObservableCollection"/> with empty list.
        /// </summary>
        protected PrefixObservableCollection()
        {
        }
        #endregion
        
        #region Methods
        
        /// <summary>
        /// Clones this instance of <see cref="PrefixObservableCollection"/>. 
        /// </summary>
        /// <returns>New instance of <see cref="PrefixObservableCollection"/> 
        /// based on this instance.</returns>
        public PrefixObservableCollection Clone(bool primitiveDataType)
        {

            // The protected empty constructor skips both the primitive defaults and the Blocks.def
            // scan.
            PrefixObservableCollection result = new PrefixObservableCollection();

            foreach (var item in this.Where(pair => primitiveDataType == pair.IsPrimitiveDataType))
            {
                // Items are shared by reference, so editing a pair in the result also edits it in
                // this collection.
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Check the prefix in the parameters for data type and pre-fill <see cref="PrefixObservableCollection"/>
        /// with valid item.
        /// </summary>
        /// <param name="parameters">Parameters which can contain prefix value.</param>
        /// <param name="dataType">Primitive or domain type.</param>
        protected void AddPrefixForDataType(GdiParameters parameters,
                                            string dataType)
        {
            //Do not add duplicate data type
            if (ContainsDataType(dataType))
            {
                // Duplicates are matched ignoring case, so the first spelling added wins and later
                // ones are dropped.
                return;
            }

            this.Add(new PrefixPair(FindPrefixForDataType(parameters, dataType), dataType));
        }

        /// <summary>
        /// Find prefix for specific data type in <paramref name="parameters"/>.
        /// </summary>
        /// <param name="parameters">Parameters to search in.</param>
        /// <param name="dataType">Data type to which corresponse prefix.</param>
        /// <returns>Prefix is found.</returns>
        protected string FindPrefixForDataType(GdiParameters parameters,
                                               string dataType)
        {
            // Only the first matching PrefixGdiParameter is used; if parameters hold several for
            // one type, the rest are ignored.
            foreach (var prefixGdi in parameters.Select(pair => pair.Value).OfType<PrefixGdiParameter>()
                                                .Where(parameter => String.Compare(parameter.DataType,
                                                                                   dataType,
                                                                                   StringComparison.InvariantCultureIgnoreCase) == 0))
            {
                return prefixGdi.Prefix;
            }

            // An empty prefix means no prefix was saved for this type, not an error.
            return String.Empty;
        }

        /// <summary>
        /// Check if the <paramref name="dataType"/> is contains in this collection.
        /// Search is performed in the <see cref="PrefixPair.DataType"/>.
        /// </summary>
        /// <param name="dataType">Data type name to search for.</param>
        /// <returns>True of <paramref name="dataType"/> is contains in this collection.
        /// False - otherwise.</returns>
        public bool ContainsDataType(string dataType)
        {
            return this.Any(pair => String.Compare(pair.DataType,
                                                   dataType,
                                                   StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        private void ParseHwDef(GdiParameters parameters, string path)
        {
            // A missing project directory leaves only the primitive types, with no exception.
            DirectoryInfo directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                return;
            }

            // Only direct subdirectories are searched; a Blocks.def in the project root or deeper
            // levels is not read.
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                String pathBlocksDef = Path.Combine(subDirectory.FullName, "Blocks.def");
                if (File.Exists(pathBlocksDef))
                {
                    ParseBlocksDef(parameters, pathBlocksDef);
                }
            }
        }

        private void ParseBlocksDef(GdiParameters parameters, string pathBlocksDef)
        {
            List<string> lines = ReadTextFile(pathBlocksDef);           
            // A read failure yields null from ReadTextFile, so an unreadable file is skipped
            // silently.
            if (lines == null)
            {
                return;
            }

            for (int i = 0; i < lines.Count; i++ )
            {
                string line = lines[i];
                if (String.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                // This line declare function block
                if (line.IndexOf("<CB", StringComparison.InvariantCultureIgnoreCase) == 0
                    || line.IndexOf("<SB", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // Read the following lines for the type name
                    i++;
                    // The outer loop's i++ runs after this inner loop exits, so the line that
                    // ended the block is not examined again as a new block start.
                    for (; i < lines.Count; i++ )
                    {
                        line = lines[i];
                        if (String.IsNullOrWhiteSpace(line))
                        {
                            continue;
                        }

                        // A line starting with ">" closes the block; a block with no "N:" line
                        // adds no type.
                        if (line.IndexOf(">", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            break; // Read next block
                        }

                        // This line define data type
                        if (line.IndexOf("N:", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // from format like : "N:  BasicNetLimits"
                            String typeName = line.Length > 2 
                                              ? line.Substring(2).Trim() 
                                              : String.Empty;
                            // For "N:  BasicNetLimits", Substring(2).Trim() yields
                            // "BasicNetLimits"; an empty name keeps the search going inside the
                            // same block.
                            if (!String.IsNullOrWhiteSpace(typeName))
                            {
                                AddPrefixForDataType(parameters, typeName);
                                // Only the first non-empty "N:" line of a block names its type.
                                break; // Go to next block!!
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read the content of text file.
        /// </summary>
        /// <param name="path">Path to the file to read.</param>
        /// <returns>Content of the file split to array of lines.</returns>
        public static List<String> ReadTextFile(string path)
        {
            try
            {
                List<String> lines = new List<string>();

                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing.
                using (FileStream stream = new FileStream(path, FileMode.Open, 
                                                          FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(stream))
                {
                    while (!reader.EndOfStream)
                    {
                        lines.Add(reader.ReadLine());
                    }
                }

                return lines;
            }
            catch
            {
                // Every exception, including a missing file or a denied access, is turned into a
                // null result.
                return null;
            }
            
        }

        /// <summary>
        /// Convert all properties to set of <see cref="GdiParameter"/>.
        /// </summary>
        /// <param name="usePrefixes">Value indicating if to use prefix.</param>
        public GdiParameters ToParams(bool usePrefixes = true)
        {
            var parameters = new GdiParameters();
            // USEPREFIX is always written, even when no pair is valid.
            parameters.SetParameter(
                new BooleanGdiParameter("PREFIX", "USEPREFIX", usePrefixes));

            // Indices start at 1 and increase only for valid pairs, so skipped pairs leave no
            // gaps; for pairs A (valid), B (invalid), C (valid), A gets 1 and C gets 2.
            int i = 1;
            foreach (var pair in this)
            {
                if (!pair.IsValid)
                {
                    continue;
                }

                // The prefix is trimmed on save, so surrounding spaces typed by the user are not
                // stored.
                parameters.SetParameter(
                    new PrefixGdiParameter(i++,
                                           pair.Prefix.Trim(),
                                           pair.DataType));
            }

            return parameters;
        }
        #endregion
    }
}
