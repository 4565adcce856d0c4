// STAND-IN for the Windows API Code Pack dialogs (not served by any registry here): only what
// QuariVik calls, shown with the framework's own Windows Forms dialogs. See README.md, "Stand-ins".
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// Lets the user pick one file (OpenFileDialog) or, with IsFolderPicker, one folder
    /// (FolderBrowserDialog). After ShowDialog returned Ok, FileName holds the chosen path.
    /// </summary>
    public class CommonOpenFileDialog : IDisposable
    {
        private CommonDialog _dialog;

        public string Title { get; set; }
        public bool IsFolderPicker { get; set; }
        /// <summary>Folder the dialog opens in; a file path opens its folder.</summary>
        public string InitialDirectory { get; set; }
        /// <summary>Used in place of InitialDirectory when that is empty or does not exist.</summary>
        public string DefaultDirectory { get; set; }
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();
        public bool EnsurePathExists { get; set; }
        /// <summary>The chosen file is opened read-only (the dialog's read-only box starts checked).</summary>
        public bool EnsureReadOnly { get; set; }
        public bool EnsureValidNames { get; set; }
        public bool Multiselect { get; set; }
        /// <summary>The framework's dialogs always show their places bar; kept for the callers.</summary>
        public bool ShowPlacesList { get; set; } = true;
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            _dialog?.Dispose();
            string startFolder = StartFolder();
            DialogResult result;
            if (IsFolderPicker)
            {
                var folderDialog = new FolderBrowserDialog
                {
                    Description = Title ?? string.Empty,
                    ShowNewFolderButton = true
                };
                if (startFolder != null)
                    folderDialog.SelectedPath = startFolder;
                _dialog = folderDialog;
                result = folderDialog.ShowDialog();
                if (result == DialogResult.OK)
                    FileName = folderDialog.SelectedPath;
            }
            else
            {
                var fileDialog = new OpenFileDialog
                {
                    Title = Title ?? string.Empty,
                    CheckPathExists = EnsurePathExists,
                    CheckFileExists = EnsurePathExists,
                    ValidateNames = EnsureValidNames,
                    ReadOnlyChecked = EnsureReadOnly,
                    Multiselect = Multiselect,
                    Filter = string.Join("|", Filters.Select(f => f.ToFormsFilter()))
                };
                if (startFolder != null)
                    fileDialog.InitialDirectory = startFolder;
                _dialog = fileDialog;
                result = fileDialog.ShowDialog();
                if (result == DialogResult.OK)
                    FileName = fileDialog.FileName;
            }
            return result == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        /// <summary>
        /// The existing folder of InitialDirectory (or of the file it names), else DefaultDirectory
        /// when that exists, else null for the dialog's own choice.
        /// </summary>
        private string StartFolder()
        {
            foreach (string candidate in new[] { InitialDirectory, DefaultDirectory })
            {
                if (string.IsNullOrEmpty(candidate)) continue;
                if (Directory.Exists(candidate)) return candidate;
                if (File.Exists(candidate)) return Path.GetDirectoryName(candidate);
            }
            return null;
        }

        public void Dispose()
        {
            _dialog?.Dispose();
            _dialog = null;
        }
    }
}
