/*
 * Marks a property, at most once and inheritably, with a command name, an optional platform name
 * and a DriveCommandSource; the two-argument constructor leaves PlatName null, while the
 * three-argument one sets all three.
 */
using System;

namespace SyreLio.Target.Model.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DriveCommandAttribute : Attribute
    {
        public string Name { get; set; }
        public string PlatName { get; set; }
        public DriveCommandSource Source { get; set; }

        public DriveCommandAttribute(string name, DriveCommandSource source)
        {
            Name = name;
            PlatName = null;
            Source = source;
        }

        public DriveCommandAttribute(string name, string platName, DriveCommandSource source)
        {
            Name = name;
            PlatName = platName;
            Source = source;
        }
    }
}
