/*
 * A list of tool model names, with constructors that pre-fill empty slots or copy another list,
 * and equality by content. Two lists are equal when both are exactly this type, have the same
 * count and hold equal strings at each index. The == and != operators apply the same rule and
 * treat two nulls as equal.
 */
using SyreLio.Core.Base.Collections;
using System;
using System.Collections.Generic;

namespace SyreLio.Perspectives.Model
{
    

    [Serializable]
    public class PerspectiveToolsList : ListWithEvents<string>
    {
        public PerspectiveToolsList()
            : base()
        { 
        }

        public PerspectiveToolsList(int count)
            : base()
        {
            // Each slot starts as string.Empty, which Perspective reads as an empty pane.
            for (int i = 0; i < count; i++)
                this.Add(string.Empty);
        }

        public PerspectiveToolsList(IList<string> list)
            : base()
        {
            // A null source gives an empty list rather than an exception.
            if (list != null)
            {
                foreach (var item in list)
                {
                    this.Add(item);
                }
            }
        }


        public override bool Equals(object obj)
        {
            // Requires an exact type match, so an instance of a derived list type never equals one
            // of this type.
            if (obj == null || obj.GetType() != typeof(PerspectiveToolsList))
                return false;

            PerspectiveToolsList other = (PerspectiveToolsList)obj;
            if (this.Count != other.Count)
                return false;

            for (int i = 0; i < this.Count; i++)
            {
                // String == compares by value, and two null slots count as equal.
                if (this[i] != other[i])
                    return false;
            }

            return true;
        }

        public static bool operator ==(PerspectiveToolsList left, PerspectiveToolsList right)
        {
            if ((Object)left == null && (Object)right == null)
                return true;

            if ((Object)left == null || (Object)right == null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(PerspectiveToolsList left, PerspectiveToolsList right)
        {
            return (!(left == right));
        }
    }
}
