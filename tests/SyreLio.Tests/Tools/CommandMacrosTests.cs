using System;
using System.IO;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.CustomCommands;
using SyreLio.Core.Model;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.CustomCommands;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The drive's command macros tool shown and activated on the drive activity's current toolset,
    /// with the action its tab's Save runs. Its Load and the other tools' Save As first ask for a
    /// file in a modal dialog, which the tests don't open: the test sets the files they point the
    /// tool and the settings at.
    /// </summary>
    public class CommandMacrosTests
    {
        /// <summary>
        /// Save writes all rows to the file the tool loaded, not to the scripts file that another
        /// tool's Save As named since.
        /// </summary>
        [Fact]
        public void SaveWritesToTheToolsOwnFileNotToTheLastSavedScriptsFile()
        {
            StandInDrive.InWorkspace((toolset, drives) =>
            {
                var files = EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings;
                string scriptsFile = files.ScriptsFile;
                string folder = Path.Combine(Path.GetTempPath(), "macros-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                var tool = (DriveCustomCmdToolModel)ToolModelFactory.Instance.GetToolModel("DriveCustomCmdToolModel");
                tool.Visible = true;
                toolset.ActivateTool(tool);
                try
                {
                    // The tool's Load points both at the file it reads.
                    string macros = Path.Combine(folder, "macros.scr");
                    files.ScriptsFile = macros;
                    tool.CommandModel.ScriptFilePath = macros;
                    tool.UpdateCommandFileld("AC=1000", 0, CommandField.Body);
                    // The terminal's Save As then points the scripts file at its own file.
                    string terminal = Path.Combine(folder, "terminal.scr");
                    File.WriteAllText(terminal, "kept");
                    files.ScriptsFile = terminal;

                    ((IActionBaseExt<IToolModel>)ActionsRepository.Instance.GetIAction(typeof(SaveAllCommandsToFileAction))).Execute(tool);

                    Assert.Equal("kept", File.ReadAllText(terminal));
                    var read = new CustomCommandsModel();
                    Assert.True(read.ReplaceFromFile(macros, 0));
                    Assert.Equal("AC=1000", read.Commands.First().CommandBody);
                }
                finally
                {
                    files.ScriptsFile = scriptsFile;
                    tool.Deactivate();
                    Directory.Delete(folder, true);
                }
            }, "Drive01");
        }

        /// <summary>
        /// Its grid (Drive/CommandMacrosDataGridView) selects rows, and Ctrl+Up runs the move-up
        /// action on the tool.
        /// </summary>
        [Fact]
        public void MovingUpRowsFromTheFirstRowKeepsTheirOrder()
        {
            Definitions.Load();
            var tool = (DriveCustomCmdToolModel)ToolModelFactory.Instance.GetToolModel("DriveCustomCmdToolModel");
            var rows = tool.CommandModel.Commands.ToList();
            rows[0].IsSelected = true;
            rows[1].IsSelected = true;

            ((IActionBaseExt<IToolModel>)ActionsRepository.Instance.GetIAction(typeof(MoveUpCommandAction))).Execute(tool);

            Assert.Equal(rows, tool.CommandModel.Commands);
        }
    }
}
