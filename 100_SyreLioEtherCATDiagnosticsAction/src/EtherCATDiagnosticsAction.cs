using System;
using SyreLio.Controller.Action;
using SyreLio.EtherCATDiagnostics.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Tools.Model;
using Common.Logging;


namespace SyreLio.EtherCATDiagnostics.Action
{
    public partial class EtherCATDiagnosticsAction : IActionBaseExt<IToolModel>
    {
        /// <summary>
        /// Other parts of this partial class are shown only through their use from
        /// BusDiagnosticThread, which calls Execute(toolModel) and then reads StMmcCommdiagnostics.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATDiagnosticsAction));
        private EtherCATDiagnosticsToolModel diagnosticToolModel;
        private MMCNetwork mMcNetwork = null;

        public void Execute()
        {
        }
    }
}
