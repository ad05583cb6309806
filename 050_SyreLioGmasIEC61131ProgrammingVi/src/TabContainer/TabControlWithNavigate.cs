/*
 * Declares the generic handler delegate for tab-control navigation events, contravariant in its
 * EventArgs-derived argument type.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;

namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    public delegate void TabContolWithNavigateEventHandler<in T>(object sender, T args) where T : EventArgs;
}
