using System;
using SyreLio.GmasIEC61131Programming.Helper;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class FolderModel : ProjectContainer
    {
        /// <summary>
        /// For the XML serializer: a folder without name or project, at the root.
        /// </summary>
        public FolderModel() : this(string.Empty, null)
        {
        }

        public FolderModel(string name, ProjectModel prj) :
            base(name, prj)
        {
            // Empty means the folder sits directly under the project root.
            Parents = new Folders();
        }

        public FolderModel(string name, ProjectModel prj, FolderModel parent)
            : this(name, prj)
        {
            // Replaces the empty chain set by the other constructor.
            SetParent(parent);
        }

        /// <summary>
        /// Returns a list of all the parents that exist from lower level to higher level.
        /// </summary>
        public Folders Parents { get; protected set; }

        /// <summary>
        /// Returns the parent of a folder
        /// </summary>
        /// <returns></returns>
        public FolderModel Parent
        {
            get
            {
                // The immediate parent is the last entry of the chain.
                return ParentIsRoot ? null : Parents[Parents.Count - 1];
            }
        }

        /// <summary>
        /// Is parent root of project tree
        /// </summary>
        public bool ParentIsRoot
        {
            get
            {
                return Parents == null || Parents.Count == 0;
            }
        }

        /// <summary>
        /// Is parent is not root of project tree
        /// </summary>
        public bool ParentIsNotRoot
        {
            get
            {
                return !ParentIsRoot;
            }
        }

        public void SetParent(FolderModel parent)
        {
            // The chain is rebuilt from the parent's chain at this moment, so later changes to the
            // parent's chain are not picked up here.
            Parents = new Folders();

            if (parent == null)
            {
                return;
            }

            if (parent.ParentIsNotRoot)
            {
                // Ancestors come first and the immediate parent is added last: for A > B > C,
                // C.Parents is [A, B].
                Parents.AddRange(parent.Parents);
            }

            Parents.Add(parent);
        }

        #region Overrides Object

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            var item = (FolderModel)obj;

            if (Project != item.Project)
            {
                return false;
            }

            if (Name != item.Name)
            {
                return false;
            }

            // Comparing the parents with == repeats this check up the whole chain; two top-level
            // folders both have a null Parent.
            return Parent == item.Parent;
        }

        public override int GetHashCode()
        {
            return !string.IsNullOrEmpty(Name) ? Name.GetHashCode() : 0;
        }

        public static bool operator ==(FolderModel objA, FolderModel objB)
        {
            if (Object.Equals(objA, null) && Object.Equals(objB, null))
            {
                return true;
            }

            if (Object.Equals(objA, null) || Object.Equals(objB, null))
            {
                return false;
            }

            return objA.Equals(objB);
        }

        public static bool operator !=(FolderModel objA, FolderModel objB)
        {
            return !(objA == objB);
        }
        #endregion
    }
}
