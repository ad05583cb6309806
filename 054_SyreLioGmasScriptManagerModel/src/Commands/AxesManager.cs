/*
 * Builds ScriptTargetModel descriptions of controller axes and groups from target models and
 * caches them by name, so later requests for a name return the same object. A new entry for a
 * network axis can load the parent controller's Gallerex PI data, copy its output PI variables,
 * and copy its display units. Later calls refresh units or PI variables on cached entries.
 * ClearAxes empties the cache, so the next request builds fresh entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Strings;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.Main.Model;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    // Checks whether the axes were already read, saves them for future references.
    public class AxesManager
    {
        #region Fields
        /// <summary>
        /// Keyed by target name, not ID, so two targets with the same name resolve to one entry.
        /// </summary>
        private readonly Dictionary<string, ScriptTargetModel> _scriptTargets = new Dictionary<string, ScriptTargetModel>( );
        /// <summary>
        /// Fixed at construction; when false, new network entries get no PI variables from
        /// GetScriptTarget, although UpdateScriptTargetsPIVaiables still fills them.
        /// </summary>
        private bool _updatePIVariables;
        #endregion
        #region C'tor
        public AxesManager( bool updatePIVariables = true )
        {
            _updatePIVariables = updatePIVariables;
        }
        #endregion
        #region Public Methods
        public ScriptTargetModel GetScriptTarget( ITargetModel target )
        {
            // A cached entry is returned as it is, without re-reading anything from the target.
            if (_scriptTargets.ContainsKey(target.Name))
            {
                return _scriptTargets[target.Name];
            }

            // The target is expected to be a GMAS child whose parent is a Maestro controller; that
            // parent supplies the CAN flag and the PI data.
            MaestroTargetModel parent = (target as GMASChildTargetModel).Parent as MaestroTargetModel;
            // AxisRef starts at -1 and changes only for groups with an MMC axis; NumAxes is the
            // group's axis count and 0 for anything else.
            ScriptTargetModel scriptTarget = new ScriptTargetModel( )
            {
                ID = target.ID,
                Name = target.Name,
                IsGroup = target.TargetType == TargetType.Group,
                AxisRef = -1,
                NumAxes = target is GMASGroupTargetModel
                                            ? ( (GMASGroupTargetModel)target ).Axes.Count
                                            : 0,
                IsCAN = parent.IsCanMaestro()
            };

            GMASNetworkTargetModel networkTarget = target as GMASNetworkTargetModel;
            if ( networkTarget != null )
            {
                if ( _updatePIVariables )
                {
                    // The parent's PI data is loaded from the workspace path only while its loaded
                    // flag is still false, so several axes of one controller load it once.
                    if ( !parent.GallerexPILoaded )
                    {
                        parent.LoadGallerexPI( MainModel.Instance.Workspace.Path );
                    }

                    UpdatePIVariables( networkTarget, scriptTarget );
                }

                // Display units are copied for network axes whether or not PI variables are
                // updated.
                scriptTarget.PositionDisplayUnits = (PositionDisplayUnits)networkTarget.PositionDisplayUnits;
                scriptTarget.VelocityDisplayUnits = (VelocityDisplayUnits)networkTarget.VelocityDisplayUnits;
            }

            // Non-group targets keep AxisRef at -1.
            if ( scriptTarget.IsGroup )
            {
                IGmasNodeModel gmasTarget = target as IGmasNodeModel;
                if ( gmasTarget != null && gmasTarget.MmcAxis != null )
                {
                    scriptTarget.AxisRef = (int)gmasTarget.MmcAxis.AxisReference;
                }
            }

            // Added under the same name checked on entry, so a second call with this name takes
            // the cached path.
            _scriptTargets.Add( scriptTarget.Name, scriptTarget );
            return scriptTarget;
        }

        public void UpdateScriptTargetsUU( IList<ITargetModel> toolModelAxisTargets )
        {
            // Groups are skipped, and among the rest only network targets are touched; missing
            // entries are created through GetScriptTarget first.
            var networkTargets = from x in toolModelAxisTargets
                                 where x.TargetType != TargetType.Group
                                 select x;
            foreach ( ITargetModel target in networkTargets )
            {
                if ( target is GMASNetworkTargetModel )
                {
                    ScriptTargetModel scriptTarget = GetScriptTarget( target );
                    scriptTarget.PositionDisplayUnits = (PositionDisplayUnits)( target as GMASNetworkTargetModel ).PositionDisplayUnits;
                    scriptTarget.VelocityDisplayUnits = (VelocityDisplayUnits)( target as GMASNetworkTargetModel ).VelocityDisplayUnits;
                }
            }
        }

        private void UpdatePIVariables( GMASNetworkTargetModel target, ScriptTargetModel scriptTarget )
        {
            ObservableCollection<VariableGallerexPIEx> variables = null;
            ( (MaestroTargetModel)target.Parent ).GetOutputGallerexPIList(target.ID, out variables);
            // When the parent returns no list, the entry's existing PIVariables stay as they were;
            // otherwise they are replaced by a new list.
            if (variables != null)
            {
                scriptTarget.PIVariables = new List<ScriptPIVariable>();
                foreach (var variable in variables)
                {
                    // Variables whose alias appears in the non-editable alias list are left out of
                    // the copy.
                    if (GmasScriptManagerToolModel.NonEditableAliasesList.All(x => x != variable.Alias) )
                    {
                        var scriptModel = new ScriptPIVariable()
                        {
                            Name = variable.Name,
                            Index = variable.VarOffset,
                            DisplayType = variable.DisplayType,
                            VarType = variable.VarType,
                            LargeVarType = variable.LargeVarType
                        };
                        scriptTarget.PIVariables.Add(scriptModel);
                    }
                }
            }
        }

        // Update PI variables of network targets
        public void UpdateScriptTargetsPIVaiables( IList<ITargetModel> toolModelAxisTargets )
        {
            // Each network target gets an entry if it has none, and its PI variables are then
            // rebuilt from the parent.
            foreach ( ITargetModel target in toolModelAxisTargets )
            {
                GMASNetworkTargetModel network = target as GMASNetworkTargetModel;
                if ( network != null )
                {
                    ScriptTargetModel scriptTarget = GetScriptTarget( target );
                    if ( scriptTarget != null )
                    {
                        UpdatePIVariables( network, scriptTarget );
                    }
                }
            }
        }

        public void ClearAxes()
        {
            // Only the cache is emptied; ScriptTargetModel objects already handed out keep their
            // data.
            _scriptTargets.Clear();
        }
        #endregion  // Public Methods
    }
}
