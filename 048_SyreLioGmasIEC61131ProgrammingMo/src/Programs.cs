using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
    #region Class Programs
    /// <summary>
    /// A class that presents a list of programs and makes some work with it
    /// </summary>
    public class Programs : SerializableDictionary<string, ProgramModel>
    {
        #region Properties
        /// <summary>
        /// An indexer ID
        /// </summary>
        /// <param name="id">An index</param>
        /// <returns>The program model</returns>
        public ProgramModel this[uint id]
        {
            // The lookup is a linear scan over the values and returns the first match or null,
            // because the dictionary is keyed by name and not by ID.
            get
            {
                // Return
                return Values.FirstOrDefault(programModel => programModel.ProgramID == id);
            }
        }
        #endregion

        #region Add, Remove

        /// <summary>
        /// Adds the program to the list
        /// </summary>
        /// <param name="programModel">The program to add</param>
        public new void Add(ProgramModel programModel)
        {
            // Verify
            if (programModel == null || ContainsKey(programModel.Name))
            {
                // A null program or a name already present is ignored without a warning, so the
                // first program added under a name is the one kept.
                return;
            }

            // Add
            base.Add(programModel.Name, programModel);
        }

        /// <summary>
        /// Removes the program from the list
        /// </summary>
        /// <param name="programModel">The program to remove</param>
        public void Remove(ProgramModel programModel)
        {
            // Verify
            if (programModel == null || !ContainsKey(programModel.Name))
            {
                // Removal goes by the program's current name; if the program was renamed after it
                // was added, its old key no longer matches and nothing is removed.
                return;
            }

            // Remove
            base.Remove(programModel.Name);
        }
        #endregion

        #region Vearch
        /// <summary>
        /// Checkes for a program with the specified name
        /// </summary>
        /// <param name="name">A program name</param>
        /// <returns>True if the list contains the program</returns>
        public bool ContainsProgram(string name)
        {
            // Search
            return Values.Any(program => string.Compare(name, program.Name, StringComparison.InvariantCultureIgnoreCase) == 0 );
        }

        /// <summary>
        /// Retrievs the first program with the specified name
        /// </summary>
        /// <param name="name">A program name</param>
        /// <returns>The program found or null</returns>
        public ProgramModel GetProgram(string name)
        {
            // Search
            return Values.FirstOrDefault(program => string.Compare(name, program.Name, StringComparison.InvariantCultureIgnoreCase) == 0 );
        }
        #endregion

        #region Convertions
        /// <summary>
        /// Converts the list of programs to the programs tree
        /// </summary>
        /// <param name="value">The list</param>
        /// <returns>The tree</returns>
        public static explicit operator ProgramsOrder(Programs value)
        {
            ProgramsOrder result = new ProgramsOrder();
            // The order follows the dictionary's enumeration, which the Dictionary type does not
            // promise to match insertion order.
            result.AddRange(value.Select(pair => pair.Value));
            return result;
        }

        /// <summary>
        /// Converts the list of programs to the programs catalog
        /// </summary>
        /// <param name="value">The list</param>
        /// <returns>The catalog</returns>
        public static explicit operator ProgramsCatalog(Programs value)
        {
            ProgramsCatalog result = new ProgramsCatalog();
            result.AddRange(value.Select(pair => pair.Key));
            return result;
        }
        #endregion

        #region Select
        /// <summary>
        /// Select the programs by language
        /// </summary>
        /// <param name="language">A language</param>
        /// <returns>The programs list</returns>
        public Programs SelectByLanguage(ProgramLanguage language)
        {
            Programs result = new Programs();
            foreach (ProgramModel programModel in Values.Where(pm => pm.ProgramLanguage == language))
            {
                // The filtered copy goes through Add, so null entries and duplicate names are
                // dropped again.
                result.Add(programModel);
            }
            return result;
        }

        /// <summary>
        /// Selects the programs by section
        /// </summary>
        /// <param name="section">A section</param>
        /// <returns>The programs list</returns>
        public Programs SelectBySection(ProgramSection section)
        {
            Programs result = new Programs();
            foreach (ProgramModel programModel in Values.Where(pm => pm.ProgramSection == section))
            {
                result.Add(programModel);
            }
            return result;
        }
        #endregion

        #region Object members
        /// <summary>
        /// Lists the program names separated by commas
        /// </summary>
        /// <returns>The names</returns>
        public override string ToString()
        {
            // The output looks like "A, B, C"; an empty list gives an empty string.
            string result = "";
            foreach (string name in Keys)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += string.Format(", {0}", name);
                }
                else
                {
                    result += name;
                }
            }
            return result;
        }
        #endregion
    }
    #endregion
}
