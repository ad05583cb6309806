/*
 * Turns a tool's command line into single drive commands and sends each one to a target, writing a
 * formatted echo or error text back to the tool model after every command.
 * InterpretAndSendCommands splits the line and asks getTarget which target each piece addresses.
 * It then strips any target prefix and sends what remains through the target's communication, with
 * a timeout from TimeoutCalculation. A piece that is only a name ending in '.' or ':' switches the
 * selected target, while a prefixed command such as "AX1.PA" uses the named target for that one
 * command. IsNeedResponse decides whether the reply is echoed, and subclasses supply
 * Execute(param).
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using System;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Communication.Base;
using SyreLio.Main.Model;
using System.Text.RegularExpressions;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Model;
using System.Linq;
using SyreLio.Settings.Model;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Interprets the command line of a CommandSendingToolModel and sends its commands to the targets
    /// </summary>
    public abstract class CommandLineExecAction : IActionBaseExt<IToolModel>
    {
        #region Members

        #region Constants

        /// <summary>
        /// Default reply timeout passed with any command that TimeoutCalculation does not list.
        /// </summary>
        private static int timeout = 500;

        #endregion //Constants

        #endregion

        public abstract void Execute(IToolModel param);

        /// <summary>
        /// Picks the timeout for one command by matching its name in upper case; anything from the
        /// first '=' on is dropped, unless '=' is the first character. Example: "sv=1" becomes "SV"
        /// and gets 2000, "tw[81]" gets 3000, and "PA" falls to the default 500. The match is
        /// exact, so "SVX" also gets 500.
        /// </summary>
        private int TimeoutCalculation(string cmd)
        {
            string cmdToCheck = cmd.ToUpper();
            int i = cmdToCheck.IndexOf('=');
            if (i > 0)
            {
                cmdToCheck = cmdToCheck.Substring(0, i);
            }
            switch (cmdToCheck)
            {
                case "SV":
                    return 2000;
                case "RS":
                    return 2000;
                case "LD":
                    return 2000;
                case "CP":
                    return 2000;
                case "TW[81]":
                    return 3000;
                default:
                    return timeout;
            }
        }

        /// <summary>
        /// Processes the tool's current command line piece by piece and assigns
        /// toolModel.EchoBuffer once per piece, so the echo reflects the latest command.
        /// FromTerminal changes two things: when it is false, every successful command is echoed,
        /// and a target without communication ends the whole batch.
        /// </summary>
        protected void InterpretAndSendCommands(CommandSendingToolModel toolModel, bool FromTerminal)
        {
            string cmds = toolModel.CurrentCommandLine;
            // Tabs are removed everywhere, including inside commands, before splitting.
            cmds = System.Text.RegularExpressions.Regex.Replace(cmds, @"[\t]+", "");

            // Commands are separated by ';' or CRLF; a lone LF does not split, and the Trim below
            // removes stray whitespace at the ends.
            string[] cmdsArray = Regex.Split(cmds, @";|\r\n");

            foreach (string cmd in cmdsArray)
            {
                string currentCmd = cmd.Trim();
                string cmdParam = "";
                if (string.IsNullOrEmpty(currentCmd))
                {
                    // An empty piece clears the echo and sends nothing.
                    toolModel.EchoBuffer = string.Empty;
                    continue;
                }
                bool newTarget, sendCommandToDrive;
                TargetModel targetModel = getTarget(currentCmd, toolModel, out newTarget, out sendCommandToDrive);
                SingleAxisTargetModel target = targetModel as SingleAxisTargetModel;
                string buf = string.Empty;

                /*cmd is param or command querry (TW[1] for example)*/
                int cmdEndIndex = currentCmd.Length;
                // The prefix is cut away only when getTarget recognised a target name; otherwise
                // the whole piece is sent as it is.
                if (newTarget && currentCmd.Contains("."))
                {
                    if (currentCmd.Contains("="))
                    {
                        // For an assignment, the backward search for the dot starts at the last
                        // '=', so dots in the value are kept. Example: in "AX1.PA=1.5" the last
                        // '=' is at 6, the search from 6 finds the dot at 3, and cmdParam becomes
                        // "PA=1.5"; without '=', "AX1.PA" gives "PA".
                        cmdEndIndex = currentCmd.LastIndexOf("=") + 1;
                    }
                    cmdParam = currentCmd.Substring(currentCmd.LastIndexOf('.', cmdEndIndex - 1, cmdEndIndex) + 1);
                }
                else
                {
                    cmdParam = currentCmd;
                }

                // sendCommandToDrive is false for a piece that only selected a target, so nothing
                // is sent for it and its echo stays empty.
                if (target != null && sendCommandToDrive != false)
                {
                    ICommunication currentCom = target.Communication;
                    if (currentCom != null)
                    {
                        // While a data load runs on the target, the command is not sent and an
                        // error echo is produced instead.
                        if (target.DataLoadOn == true)
                        {
                            buf = string.Format(Tools.Action.Properties.Resource.ErrorEchoString, Tools.Action.Properties.Resource.DataLoadOnMessage);
                        }
                        else
                        {
                            SmartTerminalSettings settings = EASApplicationContext.Instance.CurrentSettingsModel.SmartTerminalSettings;
                            string result, error;
                            target.SendCommandCheckErrNoHEXConversion(cmdParam, out result, out error, TimeoutCalculation(cmdParam));
                            // The command is echoed when no error came back and either the batch
                            // is not from the terminal or the command is a query that returned
                            // text.
                            if (string.IsNullOrEmpty(error) && !FromTerminal
                                || string.IsNullOrEmpty(error) && !string.IsNullOrEmpty(result) && !cmdParam.Contains('='))
                            {
                                if (settings.ShowCommand)
                                {
                                    if (settings.ShowAxis)
                                    {
                                        buf += CommandSendingToolModel.GetTargetPartialName(target.DictionaryName) + ".";
                                    }
                                    if (cmdParam.Contains('='))
                                    {
                                        // For an assignment, only the name before '=' is echoed,
                                        // and it is sent again as a query, so result now holds the
                                        // value read back rather than the reply to the write.
                                        string ts = cmdParam.Split('=').First();
                                        buf += ts;
                                        target.SendCommandCheckErrNoHEXConversion(ts, out result, out error, TimeoutCalculation(ts));
                                    }
                                    else
                                        buf += cmdParam;
                                    if (IsNeedResponse(cmdParam, result))
                                    {
                                        buf += "=";
                                    }
                                }
                            }
                            // The reply is appended even when the command itself was not echoed,
                            // as long as IsNeedResponse accepts it.
                            if (IsNeedResponse(cmdParam, result))
                            {
                                buf += result;
                            }
                            if (!string.IsNullOrEmpty(error))
                            {
                                // An error replaces everything built so far in buf.
                                buf = string.Format(Tools.Action.Properties.Resource.ErrorEchoString, error);
                            }
                        }
                    }
                    else
                    {
                        string notConnectMessage = string.Format(Tools.Action.Properties.Resource.NoConnection, CommandSendingToolModel.GetTargetPartialName(targetModel.DictionaryName));
                        buf = buf + string.Format(Tools.Action.Properties.Resource.ErrorEchoString, notConnectMessage);
                        // Outside the terminal, a missing connection stops the batch and the
                        // remaining commands are not processed.
                        if (FromTerminal == false)
                        {
                            toolModel.EchoBuffer = buf;
                            return;
                        }
                    }
                }
                else
                {
                    if (target == null)
                    {
                        // Reached only when no target resolved, neither a named one nor the
                        // selected one; a piece ending in ':' reports the name before it as an
                        // illegal target.
                        if (cmdParam.EndsWith(":"))
                        {
                            buf = buf + string.Format(Tools.Action.Properties.Resource.ErrorEchoString, string.Format(Tools.Action.Properties.Resource.TargetIllegal, cmdParam.Substring(0, cmdParam.Length - 1)));
                        }
                        else
                        {
                            buf = buf + string.Format(Tools.Action.Properties.Resource.ErrorEchoString, Tools.Action.Properties.Resource.NoTargetSelected);
                        }
                    }
                }
                toolModel.EchoBuffer = buf;
            }
        }

        /// <summary>
        /// Tells whether a reply should be shown: never for a blank command or reply, and never for
        /// commands starting with SV, LD, RS, BG or ST in any case. Because this is a prefix test,
        /// "STX" is excluded too, while "PA" with reply "100" returns true.
        /// </summary>
        private bool IsNeedResponse(string cmd, string response)
        {
            if (string.IsNullOrWhiteSpace(response) || string.IsNullOrWhiteSpace(cmd)) return false;
            if (cmd.IndexOf("SV", StringComparison.InvariantCultureIgnoreCase) == 0) return false;
            if (cmd.IndexOf("LD", StringComparison.InvariantCultureIgnoreCase) == 0) return false;
            if (cmd.IndexOf("RS", StringComparison.InvariantCultureIgnoreCase) == 0) return false;
            if (cmd.IndexOf("BG", StringComparison.InvariantCultureIgnoreCase) == 0) return false;
            if (cmd.IndexOf("ST", StringComparison.InvariantCultureIgnoreCase) == 0) return false;
            return true;
        }

        /// <summary>
        /// Checks if cmd holds a target name for this current smart terminal (for initial format "EH-1508.MFI") and returns the target
        /// </summary>
        private TargetModel getTarget(string cmd, CommandSendingToolModel toolModel, out bool newTarget, out bool sendCommandToDrive)
        {
            // Falls back to the selected target when no name in cmd matches a known target, so a
            // piece with an unknown prefix is sent whole to the selected target.
            TargetModel target = toolModel.SelectedTarget;
            newTarget = false;
            sendCommandToDrive = true;
            // First form: a piece that is just a name followed by '.' (optionally with CR), or a
            // name before the last ':', for example "AX1." or "AX1:"; group 1 or group 2 holds the
            // name.
            Match match = Regex.Match(cmd, @"(.+)\.\r?$|(.+):");
            if (match.Success)
            {
                string targetName = null;
                if (match.Groups[1].Success)
                {
                    targetName = match.Groups[1].Value;
                }
                else
                {
                    targetName = match.Groups[2].Value;
                }
                TargetModel otherTarget = findTargetByPartialName(targetName);
                if (otherTarget != null)
                {
                    target = otherTarget;
                    // CanUpdateCommandAxis is switched off while SelectedTarget is assigned and
                    // back on afterwards; here the selection changes for all later commands too.
                    toolModel.CanUpdateCommandAxis = false;
                    toolModel.SelectedTarget = target;
                    toolModel.CanUpdateCommandAxis = true;
                    sendCommandToDrive = false;
                    newTarget = true;
                }
            }
            else
            {
                // Second form: a name, a dot and a command, with or without '=', for example
                // "AX1.PA=5"; the target is used for this command only, and the selection is left
                // unchanged.
                match = Regex.Match(cmd, @"^(.+)\.[^\.]+=|^(.+)\.[^\.]+");
                if (match.Success)
                {
                    string targetName = null;
                    if (match.Groups[1].Success)
                    {
                        targetName = match.Groups[1].Value;
                    }
                    else
                    {
                        targetName = match.Groups[2].Value;
                    }
                    TargetModel otherTarget = findTargetByPartialName(targetName);
                    if (otherTarget != null)
                    {
                        target = otherTarget;
                        newTarget = true;
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Look for a target with the given name in the target collection
        /// </summary>
        /// <param name="partialName">The target name to look for</param>
        /// <returns>Found target or null</returns>
        private TargetModel findTargetByPartialName(string partialName)
        {
            // NG targets are searched first, and SimpleIQ targets only when none of them matches,
            // so an NG target wins a name clash.
            TargetModelsCollection targets = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetNGTargets(ref targets, true);
            TargetModel target = findTargetInCollection(partialName, targets);
            if (target != null)
            {
                return target;
            }
            else
            {
                targets = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetSimpleIQTargets(ref targets, true);
                return findTargetInCollection(partialName, targets);
            }
        }

        private TargetModel findTargetInCollection(string partialName, TargetModelsCollection targets)
        {
            foreach (TargetModel target in targets)
            {
                string targetPartialName = CommandSendingToolModel.GetTargetPartialName(target.DictionaryName);
                // The partial name is compared exactly and case-sensitively, and the first match
                // in collection order is returned.
                if (targetPartialName.Equals(partialName))
                {

                    return target;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns true only for the four listed target types; any other type gives false.
        /// </summary>
        private bool checkTargetLegality(TargetModel target)
        {
            switch (target.TargetType)
            {
                case TargetType.DriveSimpleIQ: return true;
                case TargetType.SingleAxis: return true;
                case TargetType.EASCamRT: return true;
                case TargetType.EASCamRTCore: return true;
                default: return false;
            }
        }

        #region IActionBase Members

        /// <summary>
        /// The parameterless form does nothing; commands run only through Execute(IToolModel).
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
