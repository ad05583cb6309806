using System;
using System.Linq;

using SyreLio.Core.Base.Elements;

namespace  SyreLio.GmasIEC61131Programming.View.ProgramEditors
{
    /// <summary>
    /// Implements an argument for select editor event
    /// </summary>
    public class SelectEditorEventArgs : EventArgs 
    {
        /// <summary>
        /// Constructs the event arguments from given selected element 
        /// </summary>
        /// <param name="val">the selected element</param>
        public SelectEditorEventArgs(NamedElement  val)
        {
            // May be null, which the parameterless constructor uses to mean that no element was
            // selected.
            SelectedObject   = val;
        }
        
        /// <summary>
        /// Constructs the event arguments from null reference,
        /// No element is passed to select editor.
        /// </summary>
        public SelectEditorEventArgs():
            this(null)
        {

        }
         
        /// <summary>
        /// Gets or sets a selected object value.
        /// </summary>
        public NamedElement  SelectedObject { get; set; }
    }
}
