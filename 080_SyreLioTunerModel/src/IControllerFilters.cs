/*
 * Exposes read-only expanded flags for each category, keyed by category name.
 */
using System.Collections.Generic;

namespace SyreLio.Tuner.Model
{
    public interface IControllerFilters
    {
        Dictionary<string, bool> CategoriesExpandState { get; }
    }
}
