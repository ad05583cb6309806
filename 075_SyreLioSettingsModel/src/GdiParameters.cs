using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// The parameters of one ini file, keyed by their ExtendedKey ("[GROUP]KEY"). Each entry is
    /// read as the most specific parameter type its group, key or value shows.
    /// </summary>
    public class GdiParameters : Dictionary<string, GdiParameter>, ICloneable
    {
        /// <summary>
        /// A deep copy: every parameter is cloned.
        /// </summary>
        public object Clone()
        {
            var parameters = new GdiParameters();
            foreach (var pair in this)
            {
                parameters.SetParameter(pair.Value.Clone() as GdiParameter);
            }
            return parameters;
        }

        /// <summary>
        /// Null when the extended key is empty or not found.
        /// </summary>
        public GdiParameter GetParameter(string extendedKey)
        {
            if (string.IsNullOrEmpty(extendedKey))
            {
                return null;
            }

            GdiParameter parameter;
            return TryGetValue(extendedKey.ToUpper(), out parameter) ? parameter : null;
        }

        public GdiParameter GetParameter(string group, string key)
        {
            return GetParameter(GdiParameter.GetExtendedKey(group, key));
        }

        /// <summary>
        /// Adds the parameter or replaces the one with the same group and key. Null is ignored.
        /// </summary>
        public void SetParameter(GdiParameter parameter)
        {
            if (parameter == null || string.IsNullOrEmpty(parameter.ExtendedKey))
            {
                return;
            }

            this[parameter.ExtendedKey] = parameter;
        }

        /// <summary>
        /// Reads an ini file. A missing file gives an empty set.
        /// </summary>
        public static GdiParameters ReadParameters(string path)
        {
            var parameters = new GdiParameters();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return parameters;
            }

            string group = null;
            foreach (string rawLine in File.ReadAllLines(path, Encoding.Default))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    group = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                int separator = line.IndexOf('=');
                if (group == null || separator <= 0)
                {
                    continue;
                }

                string key = line.Substring(0, separator).Trim();
                string value = line.Substring(separator + 1).Trim();
                parameters.SetParameter(CreateParameter(group, key, value));
            }

            return parameters;
        }

        /// <summary>
        /// Writes every parameter, grouped by section, creating the folder when it is missing.
        /// </summary>
        public void WriteParameters(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var text = new StringBuilder();
            foreach (var group in Values.GroupBy(parameter => parameter.Group))
            {
                text.AppendFormat("[{0}]", group.Key).AppendLine();
                foreach (GdiParameter parameter in group)
                {
                    text.AppendFormat("{0}={1}", parameter.Key, parameter.Value).AppendLine();
                }
                text.AppendLine();
            }

            File.WriteAllText(path, text.ToString(), Encoding.Default);
        }

        private static GdiParameter CreateParameter(string group, string key, string value)
        {
            if (PrefixGdiParameter.IsPrefixEntry(group, key))
            {
                return new PrefixGdiParameter(key, value);
            }

            if (TooltipGdiParameter.IsTooltipKey(key))
            {
                return new TooltipGdiParameter(group, key, value);
            }

            if (FontGdiParameter.IsFontKey(key))
            {
                return new FontGdiParameter(group, key, value);
            }

            if (ColorGdiParameter.IsColorValue(value))
            {
                return new ColorGdiParameter(group, key, value);
            }

            if (BooleanGdiParameter.IsBooleanValue(value))
            {
                return new BooleanGdiParameter(group, key, value);
            }

            return new GdiParameter(group, key, value);
        }
    }
}
