// Stand-in for CocosSharp 1.6: CCContentManager, which finds asset files under DeviceHost.AssetRoot/<root>/<search path>/.
using System;
using System.Collections.Generic;
using System.IO;

namespace CocosSharp
{
    public class CCContentManager
    {
        public static CCContentManager SharedContentManager = new CCContentManager();

        internal CCContentManager()
        {
            SearchPaths = new List<string>();
            RootDirectory = string.Empty;
        }

        public List<string> SearchPaths { get; internal set; }

        internal string RootDirectory { get; set; }

        // The full path of an asset, trying the root then each search path, with ".png" added when the name has no extension; null when missing.
        internal string ResolvePath(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            string relative = name.Replace('\\', '/');
            if (Path.IsPathRooted(relative) && File.Exists(relative))
            {
                return relative;
            }

            List<string> variants = new List<string>();
            variants.Add(relative);
            if (!Path.HasExtension(relative))
            {
                variants.Add(relative + ".png");
            }

            string root = Path.Combine(DeviceHost.AssetRoot ?? string.Empty, RootDirectory ?? string.Empty);
            List<string> directories = new List<string>();
            directories.Add(string.Empty);
            if (SearchPaths != null)
            {
                directories.AddRange(SearchPaths);
            }

            foreach (string directory in directories)
            {
                foreach (string variant in variants)
                {
                    string candidate = Path.Combine(root, directory ?? string.Empty, variant.TrimStart('/'));
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }

            return null;
        }
    }
}
