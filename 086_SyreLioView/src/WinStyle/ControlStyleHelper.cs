using System;
using System.Collections.Generic;

namespace SyreLio.View.WinStyle
{
    /// <summary>
    /// Holds the style used for each kind of Windows Forms control. The base Control type always
    /// has a style, so any control can be painted through it.
    /// </summary>
    public class ControlStyleHelper
    {
        private static readonly ControlStyleHelper instance = new ControlStyleHelper();

        public static ControlStyleHelper Instance
        {
            get { return instance; }
        }

        private readonly Dictionary<Type, IControlStyle> styleDictionary = new Dictionary<Type, IControlStyle>();

        private ControlStyleHelper()
        {
            styleDictionary[typeof(System.Windows.Forms.Control)] = new ControlStyle();
        }

        public Dictionary<Type, IControlStyle> StyleDictionary
        {
            get { return styleDictionary; }
        }
    }
}
