/*
 * Marker attribute with no members that can be placed only on properties.
 */
using System;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyValidatedAttribute: Attribute
    {
    }
}
