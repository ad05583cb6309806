/*
 * String-keyed dictionary of named elements that adds nothing beyond the standard dictionary.
 */
using System.Collections.Generic;
using SyreLio.Core.Base.Interfaces;

namespace SyreLio.Core.Base.Elements
{
    /// <summary>
    /// Collection of named elements.
    /// </summary>
    public class NamedElements : Dictionary<string, INamedElement>
    {
        public NamedElements()
            : base()
        {
        }
    }
}
