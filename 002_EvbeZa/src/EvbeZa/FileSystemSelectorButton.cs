using Microsoft.WindowsAPICodePack.Dialogs;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using QuariVik.Helper;
using ZZDelegates;
using DIALOGS = Microsoft.WindowsAPICodePack.Dialogs;

namespace EvbeZa
{
    /// <summary>
    /// <para>
    /// This is a simple GUI-Element hat can be used for the selection of
    /// either a directory or a file in the local file system.
    /// </para>
    /// <para>
    /// To use the control either set it modally in XAML or:
    /// <list type="number">
    /// <item><description>For a directory selector ignore <see cref="IsFileSelector"/>.
    /// To change that appearance set <see cref="DialogTitle"/>.</description></item>
    /// 
    /// <item><description><para>For a file selector set <see cref="IsFileSelector"/> to <see langword="true"/>.</para>
    /// <para>You can also set <see cref="DialogFilters"/> to filter the files that are
    /// displayed in the dialog.</para></description></item>
    /// </list>
    /// The GUI par of the control that allows the actual selection i.e. the <see cref="ButtonBase"/>
    /// must be named as <code>PART_OpenDialog</code> in the template.
    /// </para>
    /// </summary>
    public class FileSystemSelectorButton : System.Windows.Controls.Control
    {
        #region Members

        /// <summary>
        /// Event data sent with PathChanged: the new path, the invalid characters found in it, and
        /// whether it exists.
        /// </summary>
        public class PathChangedEventArgs : System.Windows.RoutedEventArgs
        {
            #region Members

            #region Fields

            private string mPath;
            private IEnumerable<char> mInvalidChars;
            private bool mExists;

            #endregion

            #region Properties

            public string Path { get { return this.mPath; } }
            public IEnumerable<char> InvalidChars { get { return this.mInvalidChars; } }
            public bool Exists { get { return this.mExists; } }
            #endregion

            #endregion
            #region Methods

            #region Constructors

            public PathChangedEventArgs(string path, IEnumerable<char> invalidChars, bool exists)
            {
                this.mPath = path;
                this.mInvalidChars = invalidChars;
                this.mExists = exists;
            }

            #endregion

            #endregion
        }


        #region Events

        #region PathChanged

        /// <summary>
        /// Bubbles, so a hosting window can handle changes from any selector it contains.
        /// </summary>
        public static readonly RoutedEvent PathChangedEvent =
            EventManager.RegisterRoutedEvent("PathChanged", RoutingStrategy.Bubble, typeof(RoutedEventT<PathChangedEventArgs>), typeof(FileSystemSelectorButton));

        public event RoutedEventT<PathChangedEventArgs> PathChanged
        {
            add { this.AddHandler(PathChangedEvent, value); }
            remove { this.RemoveHandler(PathChangedEvent, value); }
        }

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Default text of DisplayPath while no path is set.
        /// </summary>
        public const string NoPathString = "PathSelector.NoPath.Translation";

        #endregion

        #region Dependency Properties

        #region IsFileSelector

        public static readonly DependencyProperty IsFileSelectorProperty =
            DependencyProperty.Register(nameof(IsFileSelector), typeof(bool), typeof(FileSystemSelectorButton), new PropertyMetadata(false));

        public bool IsFileSelector { get { return (bool)this.GetValue(IsFileSelectorProperty); } set { this.SetValue(IsFileSelectorProperty, value); } }

        #endregion

        #region PathExists

        /// <summary>
        /// Null means no path is set; it is false for a path with invalid characters.
        /// </summary>
        private static readonly DependencyPropertyKey PathExistsKey = DependencyProperty.RegisterReadOnly(nameof(PathExists), typeof(bool?), typeof(FileSystemSelectorButton), new PropertyMetadata(null));
        public static readonly DependencyProperty PathExistsProperty = PathExistsKey.DependencyProperty;

        public bool? PathExists { get { return (bool?)this.GetValue(PathExistsProperty); } }

        #endregion

        #region PathValid

        private static readonly DependencyPropertyKey PathValidKey = DependencyProperty.RegisterReadOnly(nameof(PathValid), typeof(bool?), typeof(FileSystemSelectorButton), new PropertyMetadata(null));
        public static readonly DependencyProperty PathValidProperty = PathValidKey.DependencyProperty;

        /// <summary>
        /// Null (no path) is reported as false.
        /// </summary>
        public bool PathValid { get { return (bool?)this.GetValue(PathValidProperty) == true; } }

        #endregion

        #region Dialog Title

        public static readonly DependencyProperty DialogTitleProperty =
            DependencyProperty.Register(nameof(DialogTitle), typeof(string), typeof(FileSystemSelectorButton), new PropertyMetadata(null));

        /// <summary>
        /// The title of the dialog that will be shown for the selection:<br/>
        /// I.e it tells the user <strong>what</strong> he should select.
        /// </summary>
        /// <seealso cref="DialogFilters"/>
        public string DialogTitle { get { return (string)this.GetValue(DialogTitleProperty); } set { this.SetValue(DialogTitleProperty, value); } }

        #endregion

        #region DisplayPath

        private static readonly DependencyPropertyKey DisplayPathKey = DependencyProperty.RegisterReadOnly(nameof(DisplayPath), typeof(string), typeof(FileSystemSelectorButton), new PropertyMetadata(NoPathString));
        public static readonly DependencyProperty DisplayPathProperty = DisplayPathKey.DependencyProperty;

        public string DisplayPath { get { return (string)this.GetValue(DisplayPathProperty); } }

        #endregion

        #region Path

        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register(nameof(Path), typeof(string), typeof(FileSystemSelectorButton), new PropertyMetadata(null, OnPathChanged));
        /// <summary>
        /// Invalid characters of the current Path; empty when no path is set.
        /// </summary>
        private IEnumerable<char> InvalidCharsInPath = new List<char>();

        public string Path { get { return (string)this.GetValue(PathProperty); } set { this.SetValue(PathProperty, value); } }

        #endregion

        #region DialogFilters

        private List<CommonFileDialogFilter> mFilters;
        /// <summary>
        /// Only used when IsFileSelector is true; null keeps the dialog's own filters.
        /// </summary>
        public List<CommonFileDialogFilter> DialogFilters { get { return this.mFilters; } set { this.mFilters = value; } }

        #endregion

        #endregion

        #region Methods

        #region Static

        #region OnPathChanged

        private static void OnPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (FileSystemSelectorButton)(d);
            // The incoming path drives display text, validity and existence.
            var newPath = (string)e.NewValue;
            string textVal;
            bool? pathValid = null;
            bool? pathExists = null;
            var IsFileSelector = control.IsFileSelector;

            IEnumerable<char> invalid = new List<char>();

            // A null or empty path leaves PathValid and PathExists null (unknown), and the display
            // falls back to the registered default of DisplayPath.
            if (string.IsNullOrEmpty(newPath))
            {
                textVal = DisplayPathProperty.DefaultMetadata.DefaultValue?.ToString();
            }
            else
            {
                textVal = newPath;
                invalid = FileSystemHelper.GetInvalidCharsInPath(newPath, IsFileSelector);
                pathValid = invalid.Count() == 0;

                // Existence is only checked for a path with no invalid characters, so the file
                // system is never queried with a malformed path.
                pathExists = pathValid.Value &&
                            FileSystemHelper.PathExists(newPath);
            }

            // Stored before the read-only properties are set, so the event raised below carries
            // the invalid characters of this same path.
            control.InvalidCharsInPath = invalid;

            // Read-only dependency properties can only be written through their keys, which is why
            // the private keys are used here.
            d.SetValue(PathExistsKey, pathExists);
            d.SetValue(PathValidKey, pathValid);
            d.SetValue(DisplayPathKey, textVal);

            // Compares by reference on boxed objects, not by string content.
            if (e.OldValue != e.NewValue)
            {
                control.RaisePathChangedEvent();
            }
        }

        #endregion

        #endregion

        protected virtual void RaisePathChangedEvent()
        {
            // A null PathExists (no path) is reported as false, so handlers always receive a plain
            // bool.
            var newEventArgs = new
                PathChangedEventArgs(Path, InvalidCharsInPath, PathExists.HasValue && PathExists.Value);
            newEventArgs.RoutedEvent = PathChangedEvent;
            RaiseEvent(newEventArgs);
        }

        #region Constructor

        /// <summary>
        /// Points the default style key at this type so the theme style with its template is used.
        /// </summary>
        static FileSystemSelectorButton()
        {
            //This OverrideMetadata call tells the system that this element wants to provide
            //a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FileSystemSelectorButton),
                new FrameworkPropertyMetadata(typeof(FileSystemSelectorButton)));
        }

        public FileSystemSelectorButton()
        {
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part is optional; without PART_OpenDialog the control shows but never
            // opens a dialog.
            _opendialogbtn = (ButtonBase)Template.FindName("PART_OpenDialog", this);
            if (_opendialogbtn != null)
            {
                // Each template application subscribes the handler again on the part found.
                _opendialogbtn.Click += OpenDialog_Click;
            }
        }

        private void OpenDialog_Click(object sender, RoutedEventArgs e)
        {
            this.OpenDialog();
        }

        /// <summary>
        /// The path argument is not used; the start folder comes from Path and PathExists.
        /// </summary>
        private void OpenDialog(string path = null)
        {
            using (var dialog = new CommonOpenFileDialog())
            {
                // Falls back to the root of drive C whenever existence is unknown or false, so the
                // dialog never starts in a missing folder. A file selector starts in the file's folder.
                var initDir = !this.PathExists.HasValue || !this.PathExists.Value ? "C:\\" : this.IsFileSelector ? System.IO.Path.GetDirectoryName(Path) : Path;

                dialog.Title = DialogTitle;
                dialog.IsFolderPicker = !this.IsFileSelector;
                dialog.InitialDirectory = initDir;
                dialog.DefaultDirectory = initDir;
                // Filters only apply to file selection; in folder mode they are left out of the
                // dialog entirely.
                if (this.IsFileSelector && mFilters != null)
                {
                    // Cleared first so the dialog shows exactly the configured filters.
                    dialog.Filters.Clear();
                    this.mFilters.ForEach(filter => dialog.Filters.Add(filter));
                }
                dialog.EnsurePathExists = true;
                dialog.EnsureReadOnly = true;
                dialog.EnsureValidNames = true;
                dialog.Multiselect = false;
                dialog.ShowPlacesList = true;

                // Only a confirmed choice changes Path; a cancelled dialog leaves the current path
                // and its state as they are.
                if (dialog.ShowDialog() == DIALOGS.CommonFileDialogResult.Ok)
                {
                    // Setting Path runs OnPathChanged, which revalidates the path and raises
                    // PathChanged.
                    this.Path = dialog.FileName;
                }
            }
        }

        #endregion
        #endregion

        private System.Windows.Controls.Primitives.ButtonBase _opendialogbtn;
    }
}
