// ReSharper disable once CheckNamespace

namespace SyreLio.Core.UI.WPF.LoadScriptDialog
{
    /// <summary>
    /// Result chosen in the load-script dialog for how loaded code joins the current script.
    /// </summary>
    public enum LoadScriptDialogAction
    {
        /// <summary>
        /// None means no choice was made, which differs from Cancel.
        /// </summary>
        None,    //no operation was done  (maintenance use)
        Append,  //append new code next to the current code in this script
        Replace, //scrach the current code and replace with the new code
        Cancel,  //do nothing

        /// <summary>
        /// Other names callers use: adding to the script is Append, and rewriting, opening or
        /// loading a file in place of the current one is Replace. Add1LineAndRenumber is the
        /// maintenance choice, None, which loads nothing.
        /// </summary>
        Add = Append,
        Rewrite = Replace,
        Open = Replace,
        LoadReplaceFile = Replace,
        LoadCmdPath = Replace,
        Add1LineAndRenumber = None,
    }
}
