/*
 * Represents a named, typed node in a tree of function block entries. Items maps each entry's Name
 * to either an FBItem leaf or a nested FBLibrary folder, so items and folders share one key space.
 * Setters raise PropertyChanged only on a real change. Lookups search one level (GetItem,
 * GetSubFolder) or two (the library-name overloads), while GetItemEx and GetItemsList recurse
 * through all nesting. Equality compares Name, Type and contents, hashing uses Name alone, and
 * Clear/Dispose dispose leaves throughout the tree before emptying it.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SyreLio.GmasIEC61131Programming.Helper.XML;

#endregion

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// FBLibrary (FBLibrary) Class
    /// Contains FBItems and sub libraries
    /// </summary>
    public class FBLibrary : INotifyPropertyChanged, IComparable, ICloneable, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Builds the root "All" library of type All, which IsAllLib recognises.
        /// </summary>
        public FBLibrary()
            : this("All", FBLibraryType.All)
        {
        }

        public FBLibrary(string libName, FBLibraryType libType)
        {
            Name = libName;
            Type = libType;
            Color = "Default";
            // Items starts empty and non-null; the add, get and contains methods use Items without
            // a null check, while Count, Clear and Clone tolerate a null Items.
            Items = new OrderedDictionary();
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            // Clear disposes every FBItem down the tree and leaves this library empty but still
            // usable.
            Clear();
        }

        #endregion

        #region Implementation of ICloneable

        public object Clone()
        {
            // The new instance starts with no PropertyChanged subscribers; Color is copied through
            // the initializer.
            var clone = new FBLibrary(Name, Type)
            {
                Color = Color
            };
            if (Items != null)
            {
                // Skipped when Items is null, so the clone keeps the empty dictionary its
                // constructor made.
                clone.Items = CollectionHelper.CloneCollection(Items);
            }
            return clone;
        }

        #endregion

        #region Fields

        private string name;
        private FBLibraryType type;
        private OrderedDictionary items;
        private string color;

        #endregion

        #region Properties

        /// <summary>
        /// Library Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // An equal value returns early so no notification fires; the other setters follow
                // the same pattern.
                if (value == name) return;
                name = value;
                OnPropertyChanged("Name");
            }
        }


        /// <summary>
        /// Library Type
        /// </summary>
        public FBLibraryType Type
        {
            get { return type; }
            set
            {
                if (value == type) return;
                type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Library Items
        /// </summary>
        public OrderedDictionary Items
        {
            get { return items; }
            set
            {
                // OrderedDictionary does not override Equals, so assigning a different dictionary
                // with identical content still notifies; the old contents are not disposed.
                if (Equals(value, items)) return;
                items = value;
                OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// Library Color
        /// </summary>
        public string Color
        {
            get { return color; }
            set
            {
                if (value == color) return;
                color = value;
                OnPropertyChanged("Color");
            }
        }

        #endregion

        #region Readonly Properties

        /// <summary>
        /// Counts only direct entries: a subfolder counts as one regardless of what it holds, and a
        /// null Items gives 0.
        /// </summary>
        public int Count => Items != null ? Items.Count : 0;

        /// <summary>
        /// Substring match, unlike the whole-name checks below: "MyGallerexTools" counts.
        /// </summary>
        public bool IsGallerexLib => Name.IndexOf("Gallerex", StringComparison.InvariantCultureIgnoreCase) != -1;

        /// <summary>
        /// Whole-name, case-insensitive: "project" matches, "Project1" does not.
        /// </summary>
        public bool IsProjectLib =>
            String.Compare(Name, "Project", StringComparison.InvariantCultureIgnoreCase) == 0;

        public bool IsAllLib => String.Compare(Name, "All", StringComparison.InvariantCultureIgnoreCase) == 0;

        public bool IsLibrariesLib =>
            String.Compare(Name, "Libraries", StringComparison.InvariantCultureIgnoreCase) == 0;

        /// <summary>
        /// A null Color compares unequal to "Default", so this reports false.
        /// </summary>
        public bool IsDefaultColor => String.Compare(Color, "Default", StringComparison.InvariantCultureIgnoreCase) == 0;

        #endregion

        #region Methods

        /// <summary>
        /// Add item to collection.
        /// </summary>
        /// <param name="value"> Item. </param>
        public bool AddItem(FBItem value)
        {
            // Checking first makes a duplicate name return false instead of letting
            // OrderedDictionary.Add throw; a subfolder with the same name also blocks the item.
            if (value == null || Items.Contains(value.Name)) return false;
            Items.Add(value.Name, value);
            return true;
        }

        public bool AddSubFolder(FBLibrary value)
        {
            // Folders use the same Name keys as items, so a folder cannot share a name with an
            // item at this level.
            if (value == null || Items.Contains(value.Name)) return false;
            Items.Add(value.Name, value);
            return true;
        }

        public bool AddItemToSubFolder(string library, FBItem value)
        {
            FBLibrary subFolder = GetSubFolder(library);
            // Fails when the name is missing or maps to an FBItem (GetSubFolder gives null), or
            // when that folder already holds the item's name; only direct subfolders are reached.
            if (subFolder == null || subFolder.Items == null || subFolder.Items.Contains(value.Name))
                return false;
            subFolder.Items.Add(value.Name, value);
            return true;
        }

        public bool AddItemToSubFolder(FBItem value)
        {
            // Routes by the item's own LibName, e.g. an item whose LibName is "Math" goes into the
            // direct subfolder "Math" if one exists.
            return value != null && AddItemToSubFolder(value.LibName, value);
        }

        public void Clear()
        {
            if (Items == null) return;
            // Subfolders are cleared recursively rather than disposed; only FBItem leaves are
            // disposed, and any other value is simply dropped.
            foreach (DictionaryEntry entry in Items)
            {
                if (entry.Value is FBLibrary)
                {
                    (entry.Value as FBLibrary).Clear();
                }
                else if (entry.Value is FBItem)
                {
                    (entry.Value as FBItem).Dispose();
                }
            }
            // Emptied after the loop because changing the dictionary while enumerating it would
            // throw.
            Items.Clear();
        }

        /// <summary>
        /// Gets the sub folder.
        /// </summary>
        /// <param name="value"> The value. </param>
        /// <returns> Sub folder library. </returns>
        public FBLibrary GetSubFolder(string value)
        {
            // The as cast yields null when the key maps to an FBItem, so null means either missing
            // or not a folder.
            return !Items.Contains(value) ? null : Items[value] as FBLibrary;
        }

        public FBItem GetItem(string library, string value)
        {
            var subFolder = GetSubFolder(library);
            // Two-level lookup: the item must sit directly inside the named direct subfolder.
            return subFolder == null ? null : subFolder.GetItem(value);
        }

        public FBItem GetItem(string value)
        {
            return !Items.Contains(value) ? null : Items[value] as FBItem;
        }

        public FBItem GetItemEx(string value)
        {
            // A direct match wins; otherwise subfolders are searched depth-first in insertion
            // order. The query is lazy, so FirstOrDefault stops at the first hit and later
            // subfolders are never searched.
            if (ContainsItem(value)) return GetItem(value);
            var result = from DictionaryEntry entry in Items select entry.Value into items
                         where items is FBLibrary
                         select (items as FBLibrary).GetItemEx(value) into item
                         where item != null
                         select item;
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Contains the sub folder.
        /// </summary>
        /// <param name="value"> The value. </param>
        public bool ContainsSubFolder(string value)
        {
            // False when the name exists but maps to an FBItem.
            return Items.Contains(value) && Items[value] is FBLibrary;
        }

        /// <summary>
        /// Contains the library item.
        /// </summary>
        /// <param name="value"> The value. </param>
        public bool ContainsItem(string value)
        {
            return Items.Contains(value) && Items[value] is FBItem;
        }

        public bool ContainsItem(string library, string value)
        {
            // The short-circuit ensures the cast is only done once the entry is known to be a
            // folder.
            return ContainsSubFolder(library) && (Items[library] as FBLibrary).ContainsItem(value);
        }

        /// <summary>
        /// Get list of all FBItems in the library
        /// </summary>
        public static System.Collections.Generic.List<string> GetItemsList(FBLibrary library)
        {
            // Flattens item names depth-first in insertion order. Folder names are not included, a
            // name found in two folders appears twice, and a null library gives an empty list.
            var result = new System.Collections.Generic.List<string>();
            if (library != null)
            {
                foreach (DictionaryEntry entry in library.Items)
                {
                    if (entry.Value is FBLibrary)
                    {
                        var subList = GetItemsList(entry.Value as FBLibrary);
                        if (subList.Count > 0)
                        {
                            result.AddRange(subList);
                        }
                    }
                    else if (entry.Value is FBItem)
                    {
                        result.Add((entry.Value as FBItem).Name);
                    }
                }
            }
            return result;
        }

        public System.Collections.Generic.List<string> GetItemsList()
        {
            return GetItemsList(this);
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber removed on another thread after the
            // null check cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The runtime types must match exactly, so a subclass instance never equals a plain
            // FBLibrary.
            if (GetType() != obj.GetType())
            {
                return false;
            }
            var fbLibrary = (FBLibrary)obj;
            // The name check is case-sensitive, unlike the Is...Lib properties, and Color takes no
            // part in equality.
            if (String.Compare(Name, fbLibrary.Name, StringComparison.InvariantCulture) != 0)
            {
                return false;
            }
            if (Type != fbLibrary.Type)
            {
                return false;
            }
            // Two libraries whose Items are both null count as equal once Name and Type match.
            if (Items == null && fbLibrary.Items == null)
            {
                return true;
            }
            if (Items == null || fbLibrary.Items == null)
            {
                return false;
            }
            return CollectionHelper.DictionariesAreEqual(Items, fbLibrary.Items);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Hashing by Name alone stays consistent with Equals, since equal libraries share a
            // Name. Renaming a library held in a hashed collection changes its hash.
            return string.IsNullOrEmpty(Name) ? 0 : Name.GetHashCode();
        }

        public static bool operator ==(FBLibrary objA, FBLibrary objB)
        {
            // ReferenceEquals is used so that checking for null does not recurse into this
            // operator.
            if (ReferenceEquals(objA, null) && ReferenceEquals(objB, null)) return true;
            if (ReferenceEquals(objA, null) || ReferenceEquals(objB, null)) return false;
            return objA.Equals(objB);
        }

        public static bool operator !=(FBLibrary objA, FBLibrary objB)
        {
            return !(objA == objB);
        }

        public int CompareTo(object obj)
        {
            // Orders libraries by Name, then Type; null and non-library objects sort first.
            if (this.Equals(obj)) return 0;
            var other = obj as FBLibrary;
            // A non-library argument also becomes null through the as cast and returns 1.
            if (ReferenceEquals(other, null)) return 1;
            // Libraries with the same Name and Type but different Items are not Equal, yet still
            // reach 0 here through the Type comparison.
            int result = String.Compare(Name, other.Name, StringComparison.InvariantCulture);
            if (result != 0) return result;
            return Type.CompareTo(other.Type);
        }

        #endregion
    }
}
