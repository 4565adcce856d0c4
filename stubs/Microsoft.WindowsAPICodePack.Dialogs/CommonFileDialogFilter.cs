// STAND-IN for the Windows API Code Pack dialogs (not served by any registry here): only what
// QuariVik calls. See README.md, "Stand-ins".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// A file type filter of the open dialog: a display name and a list of extensions, separated
    /// by commas or semicolons, each written as "gif", ".gif" or "*.gif".
    /// </summary>
    public class CommonFileDialogFilter
    {
        private readonly string _displayName;
        private readonly List<string> _extensions;

        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            _displayName = displayName ?? string.Empty;
            _extensions = (extensionList ?? string.Empty)
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim().TrimStart('*').TrimStart('.'))
                .Where(x => x.Length > 0)
                .ToList();
        }

        /// <summary>
        /// The filter in the Windows Forms form "GIF (*.gif)|*.gif"; no extension matches all files.
        /// </summary>
        internal string ToFormsFilter()
        {
            string patterns = _extensions.Count == 0 ? "*.*" : string.Join(";", _extensions.Select(x => "*." + x));
            return _displayName + " (" + patterns.Replace(";", ", ") + ")|" + patterns;
        }
    }
}
