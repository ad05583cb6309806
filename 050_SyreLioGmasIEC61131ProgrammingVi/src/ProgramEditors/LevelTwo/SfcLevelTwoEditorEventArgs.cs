/*
 * Generic delegates for level-two editor close and qualifier-change events, contravariant in their
 * EventArgs type.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    public delegate void CloseLevelTwoEditorEventHandler<in T>(object sender, T args) where T : EventArgs;
    public delegate void ChangeLevelTwoEditorQualifierHandler<in T>(object sender, T args) where T : EventArgs;
}
