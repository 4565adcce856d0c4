/*
 * Pairs one assembly with the dot-separated resource name prefix under which its icons are
 * embedded, and answers whether a resource with that prefix ends with a given name. The assembly's
 * manifest resource names are read once, on the first query, and cached.
 */
using System;
using System.Reflection;

namespace ZZApplicationSpecific
{
    public class AssemblyIconInfo
    {
        public Assembly Assem;
        public string IconPath;

        
        private bool f_init = false;
        private string[] _resources = null;

        public AssemblyIconInfo(Assembly assem,string iconpath_With_Dot_As_Separator)
        {
            Assem = assem;
            IconPath = iconpath_With_Dot_As_Separator;
        }

        public bool ResourceExists(string relName_Separated_By_Dot, out string resource)
        {
            if (!f_init) { init(); }
            resource = null;
            if (_resources == null) { return false; }
            foreach (string resourceName in _resources)
            {
                resource = resourceName;
                if (resourceName.StartsWith(IconPath) && resourceName.EndsWith(relName_Separated_By_Dot))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With no assembly the flag stays unset and _resources stays null, so every query returns
        /// false.
        /// </summary>
        private void init()
        {
            if (Assem == null) { return; }
            f_init = true;
            _resources = this.Assem.GetManifestResourceNames();
        }
    }
}
