/*
 * Serves as the base page model for tuner pages and pulls the generic and application-config
 * models from a TunerToolModel whenever the tool model changes. Assigning GenericModel moves the
 * StageEnded subscription from the old model to the new one and activates the new model's
 * recorder, while ConfigModel swaps through overridable register and unregister hooks. Those
 * hooks, GenericModel_StageEnded, GetFileName and StopRecording do nothing here and are left for
 * subclasses. The remaining methods check the target connection and edit the tool model's changed
 * and failed parameter state.
 */
using System.Collections.Generic;
using Common.Logging;

using SyreLio.Tools.Model;
using SyreLio.Tuner.CurrentPageModel.Model;

namespace SyreLio.Tuner.Model
{
    public class TunerPageModel : ParametersPageModel
    {
        private static readonly ILog log = LogManager.GetLogger( typeof( TunerPageModel ) );

        protected TunerGenericModel _genericModel;
        protected ApplicationConfigModel _configModel;

        public virtual TunerGenericModel GenericModel
        {
            get
            {
                return _genericModel;
            }
            set
            {
                // There is no equality check, so assigning the same instance unsubscribes
                // StageEnded, activates the recorder again and resubscribes, which still leaves
                // one subscription.
                TunerGenericModel oldValue = _genericModel;
                _genericModel = value;
                OnGenericModelChanged( oldValue, _genericModel );
            }
        }

        public TunerPageModelID TunerPageID
        {
            get
            {
                // ID is stored as an int and cast to the enum on read; the setter writes only when
                // the number differs.
                return (TunerPageModelID)ID;
            }
            set
            {
                if ( ID != (int)value )
                {
                    ID = (int)value;
                }
            }
        }

        public TunerToolModel TunerToolModel
        {
            get
            {
                // Returns null when ToolModel is null or is not a TunerToolModel.
                return ToolModel as TunerToolModel;
            }
        }

        /// <summary>
        /// Configuration from AppConfigModel is transferred here via TunerToolModel in OnToolModelChange.
        /// </summary>
        public ApplicationConfigModel ConfigModel
        {
            get
            {
                return _configModel;
            }
            set
            {
                // The old model is unregistered before the swap, and the new one is registered
                // only while ToolModel.Visible is true. ToolModel must therefore be non-null
                // whenever a non-null value is assigned, and a later swap can unregister a model
                // that was never registered.
                if (_configModel != value)
                {
                    if (_configModel != null)
                    {
                        UnregisterConfigModelEvents( _configModel );
                    }
                    _configModel = value;
                    if (_configModel != null && ToolModel.Visible)
                    {
                        RegisterConfigModelEvents( _configModel );
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses; UnregisterConfigModelEvents must handle a model that
        /// registration skipped.
        /// </summary>
        public virtual void RegisterConfigModelEvents( ApplicationConfigModel configModel )
        {

        }

        public virtual void UnregisterConfigModelEvents( ApplicationConfigModel configModel )
        {

        }

        protected override void OnToolModelChange( ParametersToolModelWithPages oldValue )
        {
            // Base handling runs first; if the new tool model is not a TunerToolModel,
            // GenericModel and ConfigModel keep their previous values.
            base.OnToolModelChange( oldValue );
            if ( TunerToolModel != null )
            {
                // GenericModel is set before ConfigModel, so its StageEnded subscription is
                // already in place when the config hooks run.
                GenericModel = TunerToolModel.GenericModel;
                ConfigModel = TunerToolModel.AppConfigModel;
            }
        }

        protected virtual void OnGenericModelChanged( TunerGenericModel oldModel, TunerGenericModel newModel )
        {
            if ( oldModel != null )
            {
                oldModel.StageEnded -= GenericModel_StageEnded;
            }
            if ( newModel != null )
            {
                // Any non-null new model needs CommutationData and its RecorderModel, and
                // activation happens before the handler is attached.
                newModel.CommutationData.RecorderModel.Activate();
                newModel.StageEnded += GenericModel_StageEnded;
            }
        }

        public override void UnregisterToolModelEvents()
        {
            base.UnregisterToolModelEvents();
            // GenericModel is dereferenced without a null check, so it must be set when this runs.
            GenericModel.StageEnded -= GenericModel_StageEnded;
        }

        protected virtual void GenericModel_StageEnded( object sender, StageEventArgs e )
        {

        }

        public virtual string GetFileName()
        {
            return string.Empty;
        }

        public virtual void StopRecording()
        {
            
        }

        public bool IsTargetOnline()
        {
            // Short-circuits to false when the tool model or the selected target is missing.
            return ToolModel != null && ToolModel.SelectedTarget != null &&
                ToolModel.SelectedTarget.Connected;
        }

        public void SetForcedUnblockParamsChange()
        {
            // A null tool model leaves the flag untouched; ChangedParams itself is not checked.
            if (ToolModel != null)
                ToolModel.ChangedParams.ForcedUnblock = true;
        }

        public void RemoveForcedUnblockParamsChange()
        {
            if (ToolModel != null)
                ToolModel.ChangedParams.ForcedUnblock = false;
        }

        public void RemoveFailedParam( string fullParamName )
        {
            // An unknown name skips removal, but HasFailedParam is still recomputed from the
            // remaining count; for example, removing the only failed entry sets it to false.
            if (ToolModel.TargetParamsModel.FailedParamsNames.ContainsKey(fullParamName))
                ToolModel.TargetParamsModel.FailedParamsNames.Remove( fullParamName );
            HasFailedParam = FailedParamsCount() > 0;
        }
    }
}
