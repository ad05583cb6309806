using System;
using Microsoft.Practices.Prism.Events;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model.Properties;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// A project item whose ComponentType drives its icon, its tab header and whether it has a
    /// graphic view.
    /// </summary>
    public class ComponentModel : ProjectContainer
    {
        #region Events

        public SmartWeakEvent<EventHandler<DataEventArgs<GraphicDescription>>> SelectedGraphicChanged;

        #endregion

        #region Constructors

        public ComponentModel(String name, ProjectModel project)
            : base(name, project)
        {
            // The event is created in the base constructor, so it exists for every constructor
            // path.
            SelectedGraphicChanged = new SmartWeakEvent<EventHandler<DataEventArgs<GraphicDescription>>>();
        }

        public ComponentModel(String name, ProjectModel project, ComponentType componentType)
            : this(name, project)
        {
            ComponentType = componentType;
        }

        #endregion

        #region Public Properties

        public AuxiliariesLayoutType LayoutType { get; set; }

        public virtual ComponentType ComponentType { get; private set; }

        public virtual String IconName
        {
            get
            {
                switch (ComponentType)
                {
                    case ComponentType.DataTypes:
                    case ComponentType.Profiles:
                    case ComponentType.Graphic:
                        // The name is built from the enum member, so DataTypes gives
                        // "IECDataTypes". Types not listed return null.
                        return String.Format("IEC{0}", ComponentType);

                    case ComponentType.GlobalDefines:
                        return "IECDefines";

                    case ComponentType.Variables:
                        return "IECDictionary";
                }
                return null;
            }
        }

        public virtual String TabHeader
        {
            get
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                String resourceName = Resources.ResourceManager.GetString(String.Format("{0}TabHeader", ComponentType));

                // The resource text is a format string, and {0} receives the project name. A
                // missing or blank resource falls back to the component Name.
                return !String.IsNullOrWhiteSpace(resourceName) ? String.Format(resourceName, Project.Name) : Name;
            }
        }

        public virtual String Path { get; set; }

        public String Folder { get; set; }

        public virtual String Comment { get; set; }

        public virtual FolderModel ProjectTreeFolder { get; set; }

        #endregion

        #region Private Members

        private GraphicDescription selectedGraphic;

        #endregion

        #region Public Members

        public GraphicDescription SelectedGraphic
        {
            get { return selectedGraphic; }
            set
            {
                // When the same instance is assigned again, no event is raised.
                if (selectedGraphic == value)
                {
                    return;
                }
                selectedGraphic = value;
                OnSelectedGraphicChanged(value);
            }
        }

        #region Helper methods

        protected void OnSelectedGraphicChanged(GraphicDescription graphic)
        {
            // The event field is public and can be set to null from outside, hence the check.
            if (SelectedGraphicChanged != null)
            {
                SelectedGraphicChanged.Raise(this, new DataEventArgs<GraphicDescription>(graphic));
            }
        }

        /// <summary>
        /// Returns <code>true</code> if the specified component is enabled if the graphic view.
        /// <list type="bullet">
        /// <item><description>IL programs always fail</description></item>
        /// <item><description>ST programs always fail</description></item>
        /// <item><description>LD programs always fail</description></item>
        /// <item><description>FBD programs always succeed</description></item>
        /// <item><description>SFC programs always succeed</description></item>
        /// <item><description>Graphic components always succeed</description></item>
        /// </list>
        /// </summary>
        /// <param name="component">The component to test</param>
        /// <returns><code>true</code> if the specified component is enabled if the graphic view</returns>
        public static bool IsGraphicsEnabled(ComponentModel component)
        {
            // A component typed Program is cast to ProgramModel, so it must be one or the cast
            // throws. A null component also throws.
            switch (component.ComponentType)
            {
                case ComponentType.Program:
                    return IsGraphicEnabled(((ProgramModel)component).ProgramLanguage);

                case ComponentType.Graphic:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns <code>true</code> if the specified programming language might be represented
        /// using graphic symbols instead of plain text.
        /// <list type="bullet">
        /// <item><description>IL programs always fail</description></item>
        /// <item><description>ST programs always fail</description></item>
        /// <item><description>LD programs always fail</description></item>
        /// <item><description>FBD programs always succeed</description></item>
        /// <item><description>SFC programs always succeed</description></item>
        /// <item><description>Others always fail</description></item>
        /// </list>
        /// </summary>
        /// <param name="language">The programming language to test</param>
        /// <returns><code>true</code> if the programming language is FBD or SFC</returns>
        public static bool IsGraphicEnabled(ProgramLanguage language)
        {
            // Unlisted languages fall to the default and are treated as text-only.
            switch (language)
            {
                case ProgramLanguage.IL:
                case ProgramLanguage.ST:
                case ProgramLanguage.LD:
                    return false;

                case ProgramLanguage.FBD:
                case ProgramLanguage.SFC:
                    return true;

                default:
                    return false;
            }
        }

        #endregion

        #endregion
    }
}
