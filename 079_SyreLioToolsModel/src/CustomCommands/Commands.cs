/*
 * Declares the callback signatures for the custom-command model. Six of the nine delegates take no
 * arguments. The others pass a command index, a text string for the terminal, or an index with a
 * CommandField and a replace flag.
 */
using System.Xml.Serialization;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.CustomCommands;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Collections;
using DraleLix.Common.EASComponents;

namespace SyreLio.Tools.Model.CustomCommands
{
    #region Event Handlers

    public delegate void CommanndEventHandler(int index);

    public delegate void ModelEventHandler();

    public delegate void FileNameChangedHandler();

    public delegate void cleanEchoTextHandler();

    public delegate void PrepareToEditingModeEventHandler();

    /// <summary>
    /// The only delegate here with three parameters, so subscribers must accept all three.
    /// </summary>
    public delegate void CommandChangedEventHandler(int indx, CommandField field, bool replace);

    public delegate void SelectionHandler();

    public delegate void LoadTerminalFileEventHandler(string textToTerminal);

    public delegate void SelectionChange();

    #endregion
}
