/*
 * Shows modal WPF message boxes as a borderless overlay window that covers an owner window or the
 * whole screen. A centered or bottom-aligned banner in that window holds a title, a subtitle or
 * caller content, and a grid of image buttons. The public overloads fill a Settings object and
 * funnel into the two Settings-based Show methods. Those reset the shared static state, build the
 * buttons, build the layout grid, and open the window modally in CreateMessageBoxWindow. A button
 * click stores that button's Tag in Result and closes the window, after which Show returns Result.
 * All state is static, so the fields always describe the most recently built box. A progress
 * variant opens through IsShowProgress and is tracked in progressWindow until
 * IsShowProgress(false) or its own Closed event clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace EvbeZa.MessageBox
{
    public static class ZZMessageBox
    {
        /// <summary>
        /// Always hides the close button and maps the flag to 2 or 1 buttons per row. Because this
        /// value is never 0, determineButtonsPerRow later keeps it rather than measuring the
        /// buttons.
        /// </summary>
        public static ZZMessageBoxResult Show(string mainTitle, string subTitle, ZZMessageBoxOptions messageboxPosition, Boolean twoButtonsInARow, params Object[] buttons)
        {
            Settings settings = new Settings();
            settings.ShowCloseButton = false;
            settings.MessageBoxOptions = messageboxPosition;
            settings.ButtonsPerRow = twoButtonsInARow == true ? 2 : 1;

            return Show(mainTitle, subTitle, settings, buttons);
        }


        public static ZZMessageBoxResult Show(string mainTitle, string subTitle, ZZMessageBoxOptions messageboxPosition)
        {
            // Passes false explicitly instead of calling shouldTwoButtonsBeInOneRow, whose foreach
            // cannot take a null array. The Settings overload then replaces the null array with a
            // single Cancel button.
            return Show(mainTitle, subTitle, messageboxPosition, false, (Object[])null);
        }


        public static ZZMessageBoxResult Show(string mainTitle, string subTitle, ZZMessageBoxOptions messageboxPosition, params Object[] buttons)
        {
            // Two buttons per row only when every entry is a ZZMessageBoxButton. For example, {OK,
            // Cancel} gives two per row, while {OK, someCustomButton} gives one.
            return Show(mainTitle, subTitle, messageboxPosition, shouldTwoButtonsBeInOneRow(buttons), buttons);
        }




        public static ZZMessageBoxResult Show(string mainTitle, string subTitle, Boolean twoButtonsInARow, params Object[] buttons)
        {
            // Same as the positioned overload, with the position fixed to VerticallyCentered.
            return Show(mainTitle, subTitle, ZZMessageBoxOptions.VerticallyCentered, twoButtonsInARow, buttons);
        }

        public static ZZMessageBoxResult Show(string mainTitle, string subTitle, params Object[] buttons)
        {
            return Show(mainTitle, subTitle, ZZMessageBoxOptions.VerticallyCentered, shouldTwoButtonsBeInOneRow(buttons), buttons);
        }

        /// <summary>
        /// The caller's showCloseButton wins over the value that CreateMessageBoxButtons sets,
        /// because the Settings overload reapplies settings.ShowCloseButton after building the
        /// buttons.
        /// </summary>
        public static ZZMessageBoxResult Show(string mainTitle, string subTitle, bool twoButtonsInARow, bool showCloseButton, params object[] buttons)
        {
            Settings settings = new Settings();
            settings.ButtonsPerRow = twoButtonsInARow == true ? 2 : 1;
            settings.ShowCloseButton = showCloseButton;
            settings.MessageBoxOptions = ZZMessageBoxOptions.VerticallyCentered;

            return Show(mainTitle, subTitle, settings, buttons);
        }

        /// <summary>
        /// Both branches run synchronously on the UI thread through Dispatcher.Invoke. Opening is
        /// skipped while a progress window is already tracked, and closing clears the field so the
        /// next call can open a new one.
        /// </summary>
        public static void IsShowProgress(bool isShow, ZZMessageBoxOptions options = ZZMessageBoxOptions.VerticallyCentered, string title = "", string subTitle = "")
        {
            if (isShow)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (progressWindow == null)
                    {
                        ShowProgress(title, subTitle, options);
                    }
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (progressWindow != null)
                    {
                        progressWindow.Close();
                        // The Closed handler also clears this field when the progress window is
                        // closed some other way, so either path leaves it null.
                        progressWindow = null;
                    }
                }));
            }
        }

        /// <summary>
        /// The resource dictionary is loaded on the calling thread. Everything else runs inside
        /// Dispatcher.Invoke, which blocks the caller until the modal window has closed, so the
        /// Result returned at the end is the one a button click stored.
        /// </summary>
        public static ZZMessageBoxResult Show(string mainTitle, string subTitle, Settings settings, params Object[] buttons)
        {
            ResourceDictionary resDic = new ResourceDictionary();
            resDic.Source = new Uri(COMMON_API_RESOURCE_DIC_SRC, UriKind.Absolute);


            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                resourceprovider.Resources = resDic;
                // Reset to NONE so that closing through the close button, which stores nothing,
                // returns NONE instead of the previous box's answer.
                Result = new ZZMessageBoxResult(SimpleResult.NONE, null);

                MainTitle = mainTitle;
                SubTitle = subTitle;
                // Clears values the content overload may have left, so CreateInterface takes the
                // subtitle branch and tryToFindOwner falls back to the main window.
                ExtraContent = null;
                RequestedOwner = null;

                // An empty or null button list becomes a single Cancel button, so the box can
                // always be dismissed.
                if (buttons == null || buttons.Length == 0)
                {
                    buttons = new Object[] { ZZMessageBoxButton.Cancel };
                }

                Buttons = buttons;

                Position = settings.MessageBoxOptions;

                ShowCloseButton = settings.ShowCloseButton;

                //creates messagebox buttons
                CreateMessageBoxButtons();

                // Must run after CreateMessageBoxButtons, because with a value of 0 it measures
                // the buttons in DefinedButtons. It writes back into the caller's Settings object,
                // so a reused Settings keeps the resolved count.
                settings.ButtonsPerRow = determineButtonsPerRow(settings.ButtonsPerRow);

                // CreateMessageBoxButtons sets ShowCloseButton itself (true when no button could
                // be made, false otherwise), so the caller's choice is applied again here before
                // the layout reads it.
                ShowCloseButton = settings.ShowCloseButton;

                //creates MessageBoxGrid and aligns the buttons in it
                CreateInterfaceAndAlignButtons(settings);

                CreateMessageBoxWindow(false);

            }));



            return Result;
        }
        /// <summary>
        /// Called only from inside IsShowProgress's dispatcher call, so it already runs on the UI
        /// thread and the nested Invoke runs inline. No buttons are created, and CreateInterface is
        /// used without AlignButtons. ShowCloseButton is true so the progress window gets a close
        /// button.
        /// </summary>
        static void ShowProgress(string mainTitle, string subTitle, ZZMessageBoxOptions options)
        {
            ResourceDictionary resDic = new ResourceDictionary();
            resDic.Source = new Uri(COMMON_API_RESOURCE_DIC_SRC, UriKind.Absolute);
            resourceprovider.Resources = resDic;
            Settings settings = new Settings();
            settings.ButtonsPerRow = 0;
            settings.ShowCloseButton = true;
            settings.MessageBoxOptions = options;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MainTitle = mainTitle;
                SubTitle = subTitle;
                ExtraContent = null;
                RequestedOwner = null;
                Position = options;
                ShowCloseButton = true;
                //creates MessageBoxGrid and aligns the buttons in it
                CreateInterface(settings);

                CreateMessageBoxWindow(true);
            }));
        }

        /// <summary>
        /// SubTitle is nulled so that CreateInterface shows Content in the subtitle row rather than
        /// text.
        /// </summary>
        public static ZZMessageBoxResult Show(string mainTitle, UIElement Content, Window owner, Settings settings, params Object[] buttons)
        {
            // This overload does not marshal to the dispatcher, so it must be called on the UI
            // thread. The overlay covers the owner, or the main window when owner is null.
            Result = new ZZMessageBoxResult(SimpleResult.NONE, null);
            // Picked up by tryToFindOwner when the window is created. The other overloads reset it
            // to null.
            RequestedOwner = owner;

            MainTitle = mainTitle;
            ExtraContent = Content;
            SubTitle = null;

            if (buttons == null || buttons.Length == 0)
            {
                buttons = new Object[] { ZZMessageBoxButton.Cancel };
            }

            Buttons = buttons;

            Position = settings.MessageBoxOptions;

            ShowCloseButton = false;

            //creates messagebox buttons
            CreateMessageBoxButtons();

            // Forced false again because CreateMessageBoxButtons sets ShowCloseButton true when no
            // valid button was given. This overload ignores settings.ShowCloseButton.
            ShowCloseButton = false;

            //creates MessageBoxGrid and aligns the buttons in it
            CreateInterfaceAndAlignButtons(settings);

            {
                CreateMessageBoxWindow(false);
            }

            return Result;
        }
        public static ZZMessageBoxResult Show(string mainTitle, UIElement Content, Window owner, Boolean twoButtonsInARow, params Object[] buttons)
        {
            // Whatever close-button value this Settings carries has no effect, since the overload
            // it calls forces ShowCloseButton to false.
            Settings settings = new Settings(twoButtonsInARow == true ? 2 : 1, ShowCloseButton, ZZMessageBoxOptions.VerticallyCentered, null);

            Show(mainTitle, Content, owner, settings, buttons);

            return Result;
        }



        /// <summary>
        /// Starts true and ANDs in a type test per entry, so an empty array yields true. A null
        /// array makes the foreach throw NullReferenceException.
        /// </summary>
        private static bool shouldTwoButtonsBeInOneRow(Object[] buttons)
        {
            bool twoButtonsInARow = true;

            foreach (Object b in buttons)
            {
                twoButtonsInARow = twoButtonsInARow && b is ZZMessageBoxButton;
            }

            return twoButtonsInARow;
        }

        /// <summary>
        /// Any nonzero request is used as its absolute value, so -2 becomes 2. Zero means
        /// automatic: each button is laid out at 290 by 64, and one button whose text IsTextTrimmed
        /// reports as trimmed forces one per row; otherwise two per row are used.
        /// </summary>
        private static double determineButtonsPerRow(double buttonsPerRow)
        {
            if (buttonsPerRow != 0)
            {
                return Math.Abs(buttonsPerRow);
            }

            Boolean anyTextTrimmed = false;

            foreach (var ibutton in DefinedButtons)
            {
                ibutton.Measure(new System.Windows.Size(290, 64));
                ibutton.Arrange(new Rect(ibutton.DesiredSize));
                ibutton.UpdateLayout();

                Boolean horizontallyTrimmed, verticallyTrimmed;
                // The non-short-circuit | still calls IsTextTrimmed for this button even when an
                // earlier one was already trimmed, though the break below stops the loop at the
                // first trimmed button anyway.
                anyTextTrimmed = ibutton.IsTextTrimmed(out horizontallyTrimmed, out verticallyTrimmed) | anyTextTrimmed;

                if (anyTextTrimmed == true) { break; }
            }

            return anyTextTrimmed ? 1 : 2;
        }

        /// <summary>
        /// Applied to the title and subtitle only when reading font resources throws.
        /// </summary>
        static SolidColorBrush DefaultForeground = Brushes.White;

        /// <summary>
        /// Non-null while a progress overlay opened by ShowProgress is tracked. Cleared by
        /// IsShowProgress(false) or by the Closed handler.
        /// </summary>
        static ZZWindow progressWindow;
        /// <summary>
        /// Needs MessageBoxRootGrid to have been built by CreateInterface. It wraps that grid in a
        /// full-width banner panel and creates the overlay ZZWindow, sizing it over the owner's
        /// content area or the screen. It then wires the closing and state events and opens the
        /// window modally. For isProgress it adds an indeterminate bar under the grid, keeps the
        /// window closable, and opens it through ShowDialogAsync instead of ShowDialog.
        /// </summary>
        private static void CreateMessageBoxWindow(bool isProgress = false)
        {
            StackPanel MessageBoxWindowRoot = new StackPanel()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = Position == ZZMessageBoxOptions.VerticallyBottomed ? System.Windows.VerticalAlignment.Bottom : System.Windows.VerticalAlignment.Center,
                MaxHeight = 800,
            };


            MessageBoxRootGrid.HorizontalAlignment = HorizontalAlignment.Center;
            // Only VerticallyBottomed aligns the banner and grid to the bottom. Every other option
            // centers them vertically.
            MessageBoxRootGrid.VerticalAlignment = Position == ZZMessageBoxOptions.VerticallyBottomed ? System.Windows.VerticalAlignment.Bottom : System.Windows.VerticalAlignment.Center;
           
            // TryFindResource returns null for a missing key, so a mostly opaque black banner is
            // the fallback.
            Brush bannerBrush = resourceprovider.TryFindResource(BANNER_BACKGROUND_BRUSH) as Brush;
            if (bannerBrush == null)
            {
                bannerBrush = new SolidColorBrush(Color.FromArgb(210, 0, 0, 0));
            }

            MessageBoxWindowRoot.Background = bannerBrush;
            MessageBoxWindowRoot.Children.Add(MessageBoxRootGrid);

            if (isProgress)
            {
                System.Windows.Controls.ProgressBar progressBar = new ProgressBar();
                progressBar.Background = new SolidColorBrush(Colors.DarkOrange);
                progressBar.Background = new SolidColorBrush(Colors.DarkGray);
                progressBar.BorderThickness = new Thickness(0);
                progressBar.IsIndeterminate = true;
                progressBar.SnapsToDevicePixels = true;
                progressBar.Margin = new Thickness(0, 0, 0, 20);
                progressBar.Width = 620;
                progressBar.Height = 2;
                MessageBoxWindowRoot.Children.Add(progressBar);
            }

            Window owner = null;

            // FullScreen never looks for an owner, which leads to a maximized, topmost window
            // below.
            if (Position != ZZMessageBoxOptions.FullScreen)
            {
                owner = tryToFindOwner();
            }

            MessageBoxWindow = new ZZWindow(owner, MessageBoxWindowRoot, "", false, false, true)
            {
                Title = "MessageBox"
            };

            MessageBoxWindow.ShowTitleBar = false;
            MessageBoxWindow.ShowInTaskbar = false;
            MessageBoxWindow.WindowStyle = WindowStyle.None;
            MessageBoxWindow.ResizeMode = ResizeMode.NoResize;
            MessageBoxWindow.Content = MessageBoxWindowRoot;
            MessageBoxWindow.Padding = new Thickness(0, 0, 0, 0);

            // FindResource throws for a missing key, unlike the TryFindResource used for the
            // banner. The overlay brush key must therefore be present in the loaded dictionary,
            // and the fallback only covers a null value.
            if (resourceprovider.FindResource(MESSAGEBOX_OVERLAY_BACKGROUND_BRUSH) != null)
            {
                MessageBoxWindow.Background = (Brush)resourceprovider.FindResource(MESSAGEBOX_OVERLAY_BACKGROUND_BRUSH);
            }
            else
            {
                MessageBoxWindow.Background = new SolidColorBrush(Color.FromArgb(127, 0, 0, 0));
            }

            // The returned dictionary is kept so that the Closed handler can show the same windows
            // again.
            if (Position == ZZMessageBoxOptions.Centered_AllOtherWindowsHidden)
            {
                HiddenWindows = ZZHelper.WindowHelper.HideAllOtherWindows(MessageBoxWindow.Owner, MessageBoxWindow);
            }

            MessageBoxWindow.Closed += MessageBoxWindow_Closed;

            if (MessageBoxWindow.Owner != null && Position != ZZMessageBoxOptions.FullScreen)
            {
                // Keeps the overlay's window state in step with the owner. The Closed handler
                // removes this subscription so the static handler does not outlive the box.
                MessageBoxWindow.Owner.StateChanged += Owner_StateChanged;
            }

            MessageBoxWindow.WindowStartupLocation = WindowStartupLocation.Manual;

            // Without an owner, or in FullScreen mode, the overlay is maximized and kept above all
            // other windows.
            if (MessageBoxWindow.Owner == null || Position == ZZMessageBoxOptions.FullScreen)
            {
                MessageBoxWindow.WindowState = WindowState.Maximized;
                MessageBoxWindow.Topmost = true;
            }

            double left = 0;
            double top = 0;
            double height = 0;
            double width = 0;

            // The screen of the main window gives the default size; this needs the main window
            // to have a handle. With no main window the primary screen is used.
            var screen = System.Windows.Forms.Screen.PrimaryScreen;
            if (Application.Current.MainWindow != null)
            {
                var helper = new WindowInteropHelper(Application.Current.MainWindow);
                screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);
            }
            height = screen.Bounds.Size.Height;
            width = screen.Bounds.Size.Width;

            try
            {
                // Over a visible owner, the overlay takes exactly the owner content's position and
                // size. For example, at 150% scaling, content at device point (300,150) becomes
                // Left 200, Top 100.
                if (MessageBoxWindow.Owner != null && MessageBoxWindow.Owner.IsVisible &&
                    Position != ZZMessageBoxOptions.FullScreen)
                {
                    FrameworkElement ownerFrameWorkElement = MessageBoxWindow.Owner.Content as FrameworkElement;

                    // PointToScreen gives device pixels; Left and Top take device-independent units.
                    System.Windows.Point ownerTopLeft = PresentationSource.FromVisual(ownerFrameWorkElement).CompositionTarget.TransformFromDevice.Transform(ownerFrameWorkElement.PointToScreen(new System.Windows.Point(0, 0)));
                    left = ownerTopLeft.X;
                    top = ownerTopLeft.Y;
                    height = ownerFrameWorkElement.ActualHeight;
                    width = ownerFrameWorkElement.ActualWidth;
                }
                else
                {
                    // With no visible owner, or in FullScreen mode, the overlay covers the screen
                    // from the origin and is maximized.
                    left = top = 0;
                    height = screen.Bounds.Size.Height;
                    width = screen.Bounds.Size.Width;
                    MessageBoxWindow.WindowState = WindowState.Maximized;
                }
            }
            catch (Exception)
            {
                // Any exception while reading the owner's geometry falls back to full-screen
                // coverage. An example is the owner's Content not being a FrameworkElement
                // attached to a presentation source.
                left = top = 0;
                height = screen.Bounds.Size.Height;
                width = screen.Bounds.Size.Width;
                MessageBoxWindow.WindowState = WindowState.Maximized;
            }


            MessageBoxWindow.Height = height;
            MessageBoxWindow.Width = width;
            MessageBoxWindow.Left = left;
            MessageBoxWindow.Top = top;

            // The window may be closed by the user only when a visible close button was built.
            // Otherwise both PreventClosing and the Closing handler below block closing until a
            // button click clears the flag.
            if (CloseButton != null && CloseButton.Visibility == System.Windows.Visibility.Visible)
            {
                DisableCloseButton = false;
            }
            else
            {
                DisableCloseButton = true;
            }
    
            // Progress windows stay closable even though they normally have a close button anyway.
            if (isProgress)
                DisableCloseButton = false;

            MessageBoxWindow.PreventClosing = DisableCloseButton;


            MessageBoxWindow.Closing += MessageBoxWindow_Closing;

        

                // ShowDialog blocks until the window closes. Any exception raised while showing is
                // caught and ignored, so Show then returns whatever Result holds, NONE if no
                // button was clicked.
                try
            {

                if (isProgress)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxWindow.ShowDialogAsync();
                    }));
                    // Assigned only after the ShowDialogAsync call returns, so IsShowProgress sees
                    // the window as open from then on.
                    progressWindow = MessageBoxWindow;
                }
                else
                {
                    MessageBoxWindow.ShowDialog();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// An explicit owner from the content overload comes first, then the application's main
        /// window. Null means the overlay is shown maximized over the screen.
        /// </summary>
        private static Window tryToFindOwner()
        {
            if (RequestedOwner != null)
            {
                return RequestedOwner;
            }

            if (Application.Current == null)
            {
                return null;
            }

            if (Application.Current.MainWindow != null)
            {
                return Application.Current.MainWindow;
            }

            return null;
        }


        /// <summary>
        /// Cancels every close attempt while DisableCloseButton is set. Button clicks and the close
        /// button clear the flag before calling Close so their own close goes through.
        /// </summary>
        private static void MessageBoxWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (DisableCloseButton == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Mirrors the owner's state onto the overlay, with one exception: a maximized owner puts
        /// the overlay in Normal state. For example, a minimized owner minimizes the overlay, and a
        /// maximized owner yields Normal. The overlay's bounds are not recomputed here.
        /// </summary>
        private static void Owner_StateChanged(object sender, EventArgs e)
        {
            WindowState newState = MessageBoxWindow.Owner.WindowState;

            if (MessageBoxWindow.Owner.WindowState == WindowState.Maximized)
            {
                newState = WindowState.Normal;
            }

            MessageBoxWindow.WindowState = newState;
        }

        /// <summary>
        /// Undoes what CreateMessageBoxWindow set up: the owner subscription, and windows hidden
        /// for Centered_AllOtherWindowsHidden. It also closes the two extra windows when set.
        /// progressWindow is cleared only when the closing window is the progress window itself, so
        /// closing an ordinary box leaves an open progress overlay tracked.
        /// </summary>
        private static void MessageBoxWindow_Closed(object sender, EventArgs e)
        {
            if (MessageBoxWindow.Owner != null)
            {
                MessageBoxWindow.Owner.StateChanged -= Owner_StateChanged;
            }

            if(Position == ZZMessageBoxOptions.Centered_AllOtherWindowsHidden)
            {
                ZZHelper.WindowHelper.ShowHiddenWindows(HiddenWindows);
            }

            if (boxWindow != null)
            {
                boxWindow.Close();
            }

            if (hiddenWindow != null)
            {
                hiddenWindow.Close();
            }

            if (sender == progressWindow)
            {
                progressWindow = null;
            }
        }


        /// <summary>
        /// Splits a combined flags value into the single-bit values the enum defines. For example,
        /// a value of 5 yields masks 1 and 4, each kept only if the enum defines it. Bits with no
        /// defined member are dropped.
        /// </summary>
        private static ZZMessageBoxButton[] getFlagsForButtonsCreation(ZZMessageBoxButton combinedButtons)
        {
            List<ZZMessageBoxButton> flags = new List<ZZMessageBoxButton>();

            for (int bit = 0; bit < 32; ++bit)
            {
                int mask = 1 << bit;
                if ((((int)combinedButtons) & mask) != 0 && Enum.IsDefined(typeof(ZZMessageBoxButton), mask))
                {
                    ZZMessageBoxButton flag = (ZZMessageBoxButton)mask;
                    flags.Add(flag);
                }
            }
            return flags.ToArray();
        }

        /// <summary>
        /// Rebuilds DefinedButtons from Buttons. Enum entries become default buttons, one per
        /// defined flag when several are combined. ZZCustomButton instances become custom buttons
        /// numbered by their position among custom buttons only, so {OK, A, B} gives A index 0 and
        /// B index 1. Entries of any other type are ignored.
        /// </summary>
        private static void CreateMessageBoxButtons()
        {
            Int16 buttonIndex = 0;

            Boolean noIconsDefined = false;

            DefinedButtons = null;
            DefinedButtons = new List<ImageButton>();

            if (Buttons != null && Buttons.Length != 0)
            {
                foreach (Object button in Buttons)
                {
                    if (button is ZZMessageBoxButton)
                    {
                        ZZMessageBoxButton realButton = (ZZMessageBoxButton)button;
                        System.Array flags = getFlagsForButtonsCreation(realButton);
                        // A value with one flag or none is passed whole, so an undefined or
                        // unsplittable value reaches the default case of CreateDefaultButtons and
                        // throws NotImplementedException.
                        if (flags != null && flags.Length > 1)
                        {
                            foreach (ZZMessageBoxButton flag in flags)
                            {
                                CreateDefaultButtons(flag);
                            }
                        }
                        else
                        {
                            CreateDefaultButtons((ZZMessageBoxButton)button);
                        }
                    }
                    else if(button.GetType() == typeof(ZZCustomButton))
                    {
                        CreateZZCustomButtons((ZZCustomButton)button, buttonIndex);
                        buttonIndex++;
                    }
                }
            }

            // When nothing usable was given, a Close button is added and the window becomes
            // closable. Under a debugger this then throws, while without one the Close button is
            // shown.
            if (DefinedButtons.Count < 1)
            {
                ShowCloseButton = true;
                CreateDefaultButtons(ZZMessageBoxButton.Close);

                if (System.Diagnostics.Debugger.IsAttached)
                {
                    throw new Exception("Invalid buttons defined for messagebox");
                }
            }
            else
            {
                ShowCloseButton = false;
            }

            // If any single button lacks an icon, the icons of all buttons are cleared below.
            foreach (ImageButton ibutton in DefinedButtons)
            {
                if (ibutton.HasIcon == false)
                {
                    noIconsDefined = true;
                    break;
                }
            }

            if (noIconsDefined == true)
            {
                foreach (ImageButton ibutton in DefinedButtons)
                {
                    ibutton.KeywordIcon = "";
                }
            }
        }

        /// <summary>
        /// The Tag carries a ZZCustomButton result with the caller's index, which is what Show
        /// returns on click. A hidden button is collapsed but still added to DefinedButtons, so it
        /// keeps its place in the index and in AlignButtons' grid positions.
        /// </summary>
        private static void CreateZZCustomButtons(ZZCustomButton customButton, int index)
        {
            ImageButton button = new ImageButton();

            if (!(string.IsNullOrEmpty(customButton.Icon)))
            {
                button.KeywordIcon = customButton.Icon;
            }
            button.KeywordText = customButton.MainText;
            button.KeywordDescription = customButton.SubText;

            if (customButton.HiddenFromUser)
            {
                button.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                button.Visibility = System.Windows.Visibility.Visible;
            }
            button.IsEnabled = customButton.IsEnabled;

            button.Tag = new ZZMessageBoxResult(SimpleResult.ZZCustomButton, index);

            DefinedButtons.Add(button);

            button.Click += GetResultFromClickedButton;
        }

        /// <summary>
        /// Maps one defined flag to an icon, a text passed as KeywordText, and the SimpleResult
        /// stored in the button's Tag. Any other value, including combined flags, throws
        /// NotImplementedException.
        /// </summary>
        private static void CreateDefaultButtons(ZZMessageBoxButton button)
        {
            ImageButton newButton;
            String text;
            FrameworkElement icon;
            SimpleResult result;

            switch (button)
            {
                case ZZMessageBoxButton.OK:
                    icon = getIcon("Accept.Icon");
                    text = "Ok";
                    result = SimpleResult.OK;
                    break;

                case ZZMessageBoxButton.Cancel:
                    icon = getIcon("Cancel.Icon");
                    text = "Cancel";
                    result = SimpleResult.Cancel;
                    break;

                case ZZMessageBoxButton.Close:
                    icon = getIcon("Cancel.Icon");
                    text = "Close";
                    result = SimpleResult.Close;
                    break;

                case ZZMessageBoxButton.Save:
                    icon = getIcon("Save.Icon");
                    text = "SaveButtonIcon";
                    result = SimpleResult.Save;
                    break;

                case ZZMessageBoxButton.DontSave:
                    icon = getIcon("Cancel.Icon");
                    text = "SaveScene_No";
                    result = SimpleResult.DontSave;
                    break;

                case ZZMessageBoxButton.Yes:
                    icon = getIcon("Accept.Icon");
                    text = "Yes";
                    result = SimpleResult.Yes;
                    break;

                case ZZMessageBoxButton.No:
                    icon = getIcon("Cancel.Icon");
                    text = "No";
                    result = SimpleResult.No;
                    break;
                default:
                    throw new NotImplementedException("Button is not implemented: " + button.ToString());
            }

            newButton = new ImageButton
            {
                KeywordText = text,
                Icon = icon,
                Tag = new ZZMessageBoxResult(result, null),
            };

            if (newButton != null)
            {
                DefinedButtons.Add(newButton);
                newButton.Click += GetResultFromClickedButton;
            }

        }

        private static FrameworkElement getIcon(String resourceName)
        {
            return QuariVik.Utils.ResManager.getIconFromStream(QuariVik.Utils.ResManager.getIconStreamFromResources(resourceName));
        }

        /// <summary>
        /// The clicked button's Tag becomes the answer Show returns. Both closing guards are
        /// cleared before Close, because otherwise the Closing handler would cancel the close.
        /// </summary>
        private static void GetResultFromClickedButton(object sender, RoutedEventArgs e)
        {
            Result = (ZZMessageBoxResult)((ImageButton)sender).Tag;

            DisableCloseButton = false;
            MessageBoxWindow.PreventClosing = false;
            MessageBoxWindow.Close();

            try
            {
                WindowInteropHelper interopHelper = new WindowInteropHelper(MessageBoxWindow);
                var windowHandle = interopHelper.EnsureHandle();
                CallNextHookEx(windowHandle, 0x10, IntPtr.Zero, IntPtr.Zero);
            }
            catch
            {

            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hookPtr, int nCode, IntPtr wordParam, IntPtr longParam);

        /// <summary>
        /// Closed by the Closed handler along with the box when set.
        /// </summary>
        static Window hiddenWindow = null;
        static Window boxWindow = null;

        /// <summary>
        /// CreateInterface must come first, since it creates the MessageBoxButtonsGrid that
        /// AlignButtons fills.
        /// </summary>
        private static void CreateInterfaceAndAlignButtons(Settings settings)
        {
            CreateInterface(settings);

            AlignButtons(settings);
        }

        /// <summary>
        /// A count of 0 is treated as 1. One column is added per button in a row, and each button
        /// is placed by its list position.
        /// </summary>
        private static void AlignButtons(Settings settings)
        {

            double buttonsPerRow = settings.ButtonsPerRow;

            if (buttonsPerRow == 0)
            {
                buttonsPerRow = 1;
            }

            if (DefinedButtons != null)
            {
                FontFamily MessageBoxFont = new FontFamily("Segoe UI, Lucida Sans Unicode, Regular");
                double ButtonFontSize = 8;
                double ButtonDescriptionFontSize = 8;

                // Space above each button row.
                double topMargin = 20;

                double marginLeft = 0; double marginRight = 0;

                if (buttonsPerRow != 0)
                {
                    for (int i = 0; i < buttonsPerRow; i++)
                    {
                        MessageBoxButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    }

                    // Whole rows come from Count / buttonsPerRow, so with 3 buttons and 2 per row only
                    // 1.5 rounds up to 2 passes of this loop, creating two rows.
                    for (int c = 0; c < DefinedButtons.Count / buttonsPerRow; c++)
                    {
                        MessageBoxButtonsGrid.RowDefinitions.Add(new RowDefinition());
                    }
                }

                double columnIndex = 0;
                int rowIndex = 0;

                try
                {
                    if (resourceprovider.FindResource(MESSAGEBOXFONTFAMILY) != null)
                    {
                        MessageBoxFont = (FontFamily)resourceprovider.FindResource(MESSAGEBOXFONTFAMILY);
                    }

                    if (resourceprovider.FindResource(BUTTONFONTSIZE) != null)
                    {
                        ButtonFontSize = (double)resourceprovider.FindResource(BUTTONFONTSIZE);
                    }

                    if (resourceprovider.FindResource(BUTTONDESCRIPTIONFONTSIZE) != null)
                    {
                        ButtonDescriptionFontSize = (double)resourceprovider.FindResource(BUTTONDESCRIPTIONFONTSIZE);
                    }
                }
                catch
                {

                }

                foreach (ImageButton button in DefinedButtons)
                {
                    button.ButtonHeight = EvbeZa.ImageButtons.ButtonSize.Large;
                    int pos = DefinedButtons.IndexOf(button) + 1;
                    // The tiny epsilon keeps exact multiples in the row they end. With two per
                    // row: pos 1 gives 0.5 and row 0, pos 2 gives 1 minus epsilon and row 0, pos 3
                    // gives 1.5 and row 1. The column is (pos - 1) modulo the count, so 0, 1, 0.
                    rowIndex = Convert.ToInt32(Math.Truncate((pos / buttonsPerRow) - 1E-10));
                    columnIndex = Convert.ToInt32((pos - 1) % buttonsPerRow);

                    // Inner edges get a 10-unit gap: a left margin on every column but the first,
                    // a right margin on every column but the last, and none when one per row.
                    marginLeft = columnIndex > 0 && buttonsPerRow > 1 ? 10 : 0;

                    marginRight = columnIndex < buttonsPerRow - 1 && buttonsPerRow > 1 ? 10 : 0;

                    button.Margin = new Thickness(marginLeft, topMargin, marginRight, 0);
                    MessageBoxButtonsGrid.Children.Add(button);
                    Grid.SetColumn(button, Convert.ToInt32(columnIndex));
                    Grid.SetRow(button, rowIndex);


                    // A last button that starts a new row alone spans the whole row with no side
                    // margins. For example, the third of three buttons at two per row spans both
                    // columns.
                    if (buttonsPerRow > 1 && columnIndex == 0 && pos == DefinedButtons.Count)
                    {
                        button.Margin = new Thickness(0, topMargin, 0, 0);
                        Grid.SetColumnSpan(button, Convert.ToInt32(buttonsPerRow));
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new MessageBoxRootGrid, fixed at 620 wide, with three rows: title (Auto),
        /// subtitle or content (Auto) and buttons (star). Its two star columns hold the title
        /// across both and the close button in the right one. It reads MainTitle, SubTitle,
        /// ExtraContent, DefinedButtons and ShowCloseButton, and sets MessageBoxButtonsGrid and
        /// CloseButton for later steps.
        /// </summary>
        private static void CreateInterface(Settings settings)
        {
            bool hasFontsAndColors = true;

            FontFamily MessageBoxFont = new FontFamily("Segoe UI, Lucida Sans Unicode, Regular");
            double SubTitleFontSize = 11;
            double TitleFontSize = 21;

            GridLengthConverter gridLengthConverter = new GridLengthConverter();


            ColumnDefinition columnMSGBOXRootGridC1 = new ColumnDefinition { Width = (GridLength)gridLengthConverter.ConvertFromString("*") };
            ColumnDefinition columnMSGBOXRootGridC2 = new ColumnDefinition { Width = (GridLength)gridLengthConverter.ConvertFromString("*") };

            RowDefinition rowMSGBOXRootGridR1 = new RowDefinition { Height = (GridLength)gridLengthConverter.ConvertFromString("Auto") };
            RowDefinition rowMSGBOXRootGridR2 = new RowDefinition { Height = (GridLength)gridLengthConverter.ConvertFromString("Auto") };
            RowDefinition rowMSGBOXRootGridR3 = new RowDefinition { Height = (GridLength)gridLengthConverter.ConvertFromString("*") };



            // The bottom margin shrinks to 20 only when there are neither buttons nor a subtitle.
            int bottomMargin = 45;

            if ((DefinedButtons == null || DefinedButtons.Count < 1) && string.IsNullOrEmpty(SubTitle))
            {
                bottomMargin = 20;
            }

            MessageBoxRootGrid = new Grid
            {
                Margin = new Thickness(0, 37, 0, bottomMargin),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                UseLayoutRounding = true,
                MaxWidth = 620,
                MinWidth = 620
            };

            MessageBoxRootGrid.RowDefinitions.Add(rowMSGBOXRootGridR1);
            MessageBoxRootGrid.RowDefinitions.Add(rowMSGBOXRootGridR2);
            MessageBoxRootGrid.RowDefinitions.Add(rowMSGBOXRootGridR3);

            MessageBoxRootGrid.ColumnDefinitions.Add(columnMSGBOXRootGridC1);
            MessageBoxRootGrid.ColumnDefinitions.Add(columnMSGBOXRootGridC2);

            try
            {
                // TryFindResource yields null for a missing key, which the Lucida Sans fallback
                // below handles. A size resource that is not a double makes the cast throw. That
                // switches to the white default foreground, keeping whatever font was already
                // read.
                MessageBoxFont = resourceprovider.TryFindResource(MESSAGEBOXFONTFAMILY) as FontFamily;

                Object subTitleFontSizeObj = resourceprovider.TryFindResource(SUBTITLEFONTSIZE);

                if(subTitleFontSizeObj != null)
                {
                    SubTitleFontSize = (double)subTitleFontSizeObj;
                }

                Object titleFontSizeObj = resourceprovider.TryFindResource(TITLEFONTSIZE);
                if (titleFontSizeObj != null)
                {
                    TitleFontSize = (double)titleFontSizeObj;
                }

            }
            catch
            {
                hasFontsAndColors = false;
            }


            bool mainTitleOverride = false;

            string mTitle = MainTitle;

            if (MessageBoxFont == null)
            {
                MessageBoxFont = new FontFamily("Lucida Sans");
            }

            // Shows the translated title, while the Tag keeps the untranslated text in a
            // TranslationInfo. The title is added to the grid only when non-empty.
            TextBlock mainTitleTB = new TextBlock
            {
                Tag = new QuariVik.TranslationInfo("MainText",
                    "MainText of the messagebox",
                    mTitle,
                    null),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                FontSize = TitleFontSize,
                FontFamily = MessageBoxFont,
                TextWrapping = TextWrapping.Wrap,
                Text = ZZApplicationSpecific.ApplicationMethods.MethodsProvider.TranslateText(mTitle),
                Margin = new Thickness(0, 0, 0, -5),
            };
     
            if (hasFontsAndColors == false)
            {
                mainTitleTB.Foreground = DefaultForeground;
            }

            if (!(string.IsNullOrEmpty(mTitle)))
            {
                MessageBoxRootGrid.Children.Add(mainTitleTB);
                Grid.SetColumn(mainTitleTB, 0);
                Grid.SetRow(mainTitleTB, 0);
                Grid.SetColumnSpan(mainTitleTB, 2);
            }

            mainTitleTB.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            if ((mainTitleOverride == true && mainTitleTB.DesiredSize.Height > 24) || (mainTitleTB.DesiredSize.Width > MessageBoxRootGrid.MaxWidth - 30 && mainTitleOverride == true))
            {
                MessageBoxRootGrid.Children.Remove(mainTitleTB);
                mainTitleTB = null;
                mTitle = string.Empty;
                mainTitleOverride = false;
            }

            if (mainTitleOverride == true)
            {
                MainTitle = mTitle;
                SubTitle = "";
            }

            // The subtitle goes in a vertically scrolling viewer capped at 300 high. Its top gap
            // is 15 below a title, or 4 when there is no title.
            if (!string.IsNullOrEmpty(SubTitle) && mainTitleOverride == false)
            {
                ScrollViewer subTitleContentPresenter = new ScrollViewer();
                subTitleContentPresenter.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                subTitleContentPresenter.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                subTitleContentPresenter.MaxHeight = 300;
                subTitleContentPresenter.MaxWidth = MessageBoxRootGrid.MaxWidth;
                subTitleContentPresenter.CanContentScroll = true;
                subTitleContentPresenter.IsTabStop = false;

                int marginTitle = 15;

                if (string.IsNullOrEmpty(MainTitle))
                    marginTitle = 4;

                subTitleContentPresenter.Margin = new Thickness(0, marginTitle, 0, -3);

                TextBlock subTitleTB = new TextBlock
                {
                    Tag = new QuariVik.TranslationInfo("SubTitle",
                        "SubTitle of the messagebox",
                        SubTitle,
                        settings.SubtitleArgs),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    FontSize = SubTitleFontSize,
                    FontFamily = MessageBoxFont,
                    LineHeight = 16,
                    TextWrapping = TextWrapping.Wrap,

                    Text = ZZApplicationSpecific.ApplicationMethods.MethodsProvider.
                        TranslateText(SubTitle),
                    MaxHeight = 300,
                };

                // The arguments are formatted into the translated text. For example, "Deleted {0}
                // items" with {3} becomes "Deleted 3 items". A placeholder index beyond the
                // arguments makes string.Format throw FormatException.
                if(settings.SubtitleArgs != null && settings.SubtitleArgs.Length > 0)
                {
                    subTitleTB.Text = string.Format(subTitleTB.Text, settings.SubtitleArgs);
                }

                if (hasFontsAndColors == false)
                {
                    subTitleTB.Foreground = DefaultForeground;
                }

                subTitleContentPresenter.Content = subTitleTB;

                MessageBoxRootGrid.Children.Add(subTitleContentPresenter);
                Grid.SetColumn(subTitleContentPresenter, 0);
                Grid.SetRow(subTitleContentPresenter, 1);
                Grid.SetColumnSpan(subTitleContentPresenter, 2);

            }
            else if (ExtraContent != null)
            {

                ScrollViewer subTitleContentPresenter = new ScrollViewer();
                subTitleContentPresenter.MaxHeight = 300;
                subTitleContentPresenter.MaxWidth = MessageBoxRootGrid.MaxWidth;
                subTitleContentPresenter.CanContentScroll = true;
                subTitleContentPresenter.IsTabStop = false;
                int marginTitle = 40;

                subTitleContentPresenter.Margin = new Thickness(0, marginTitle, 0, -3);

                // Content shown in an earlier box is still held by that box's viewer, which lets
                // it go first.
                if (ExtraContent is FrameworkElement shownContent && shownContent.Parent is ScrollViewer oldViewer)
                {
                    oldViewer.Content = null;
                }

                subTitleContentPresenter.Content = ExtraContent;
                MessageBoxRootGrid.Children.Add(subTitleContentPresenter);
                Grid.SetColumn(subTitleContentPresenter, 0);
                Grid.SetRow(subTitleContentPresenter, 1);
                Grid.SetColumnSpan(subTitleContentPresenter, 2);
            }

            // The buttons grid is created only when there are buttons, so AlignButtons relies on a
            // non-empty DefinedButtons here.
            if (DefinedButtons != null && DefinedButtons.Count > 0)
            {
                MessageBoxButtonsGrid = new Grid
                {
                    Margin = new Thickness(0, 25, 0, 0)
                };

                MessageBoxRootGrid.Children.Add(MessageBoxButtonsGrid);
                Grid.SetColumn(MessageBoxButtonsGrid, 0);
                Grid.SetRow(MessageBoxButtonsGrid, 2);
                Grid.SetColumnSpan(MessageBoxButtonsGrid, 2);
            }

            // Reset on every build. CreateMessageBoxWindow reads it to decide whether the user may
            // close the window.
            CloseButton = null;
            if (ShowCloseButton)
            {
                {
                    CloseButton = new Button
                    {
                        Margin = new Thickness(20, 0, 0, 0),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        Visibility = System.Windows.Visibility.Visible,
                    };
                    CloseButton.Click += CloseButton_Click;
                    // A resource reference, so the style resolves from the resources in effect
                    // when the button is shown.
                    CloseButton.SetResourceReference(Button.StyleProperty, "CloseWindowButtonStyle");
                    MessageBoxRootGrid.Children.Add(CloseButton);
                    Grid.SetColumn(CloseButton, 1);
                    Grid.SetRow(CloseButton, 0);
                }
            }
        }


        /// <summary>
        /// Result is left as Show reset it, normally NONE. Clearing the flag lets the Closing
        /// handler allow this close.
        /// </summary>
        private static void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DisableCloseButton = false;
            MessageBoxWindow.Close();
        }

        #region Fields


        /// <summary>
        /// Set by each Show overload and read by CreateInterface. The title row is skipped when
        /// MainTitle is empty.
        /// </summary>
        private static string MainTitle = null;
        private static string SubTitle = null;


        private static List<string> ValuesSubTitle = null;

        /// <summary>
        /// Non-null only when set by the content overload. The other overloads reset it.
        /// </summary>
        private static UIElement ExtraContent = null;

        /// <summary>
        /// Explicit owner for the content overload. Null makes tryToFindOwner use the main window.
        /// </summary>
        private static Window RequestedOwner = null;

        /// <summary>
        /// Rebuilt by CreateMessageBoxButtons, then read by determineButtonsPerRow, CreateInterface
        /// and AlignButtons in that order. Each button's Tag holds its ZZMessageBoxResult.
        /// </summary>
        private static List<EvbeZa.ImageButton> DefinedButtons = new List<ImageButton>();

        private static Button CloseButton = null;

        private static Grid MessageBoxButtonsGrid = null;
        /// <summary>
        /// Built by CreateInterface and placed into the window's banner by CreateMessageBoxWindow.
        /// </summary>
        private static Grid MessageBoxRootGrid = null;
        // Made on the UI thread whichever thread uses the class first, as every box reads it there.
        private static FrameworkElement resourceprovider = Application.Current.Dispatcher.Invoke(() => new FrameworkElement());

        /// <summary>
        /// Windows hidden for Centered_AllOtherWindowsHidden, passed back to ShowHiddenWindows on
        /// close.
        /// </summary>
        private static Dictionary<Window, bool> HiddenWindows;
        /// <summary>
        /// The most recently created overlay. The click, close and state handlers all act on this
        /// field.
        /// </summary>
        private static ZZWindow MessageBoxWindow;

        /// <summary>
        /// Resource keys looked up through resourceprovider once the dictionary below is loaded.
        /// </summary>
        private const String MESSAGEBOXFONTFAMILY = "ZZMessageBoxFontFamily";
        private const String TITLEFONTSIZE = "ZZMessageBoxTitleFontSize";
        private const String SUBTITLEFONTSIZE = "ZZMessageBoxSubTitleFontSize";

        private const String BUTTONFONTSIZE = "ImageButtonLargeMainTextFontSize";
        private const String BUTTONDESCRIPTIONFONTSIZE = "ImageButtonLargeDescriptionFontSize";

        /// <summary>
        /// Pack URI of the dictionary loaded into resourceprovider before each box or progress
        /// window is built.
        /// </summary>
        private const String COMMON_API_RESOURCE_DIC_SRC = "pack://application:,,,/QuariVik;component/Resources/MainResources.xaml";

        private const String BANNER_BACKGROUND_BRUSH = "ZZMessageBoxCenterBrush";

        private const String MESSAGEBOX_OVERLAY_BACKGROUND_BRUSH = "ZZMessageBoxWindowBackgroundBrush";

        /// <summary>
        /// Chooses vertical alignment, owner use, full-screen mode and window hiding.
        /// </summary>
        private static ZZMessageBoxOptions Position { get; set; }
        /// <summary>
        /// Decides whether CreateInterface adds the close button.
        /// </summary>
        private static Boolean ShowCloseButton { get; set; }
        /// <summary>
        /// The raw mix of ZZMessageBoxButton values and ZZCustomButton objects that
        /// CreateMessageBoxButtons reads.
        /// </summary>
        private static Object[] Buttons { get; set; }
        /// <summary>
        /// Reset to NONE at each Show, then set by a button click and returned after the window
        /// closes.
        /// </summary>
        private static ZZMessageBoxResult Result { get; set; }

        /// <summary>
        /// While true, the Closing handler cancels every close. It is cleared by button clicks, the
        /// close button and progress windows.
        /// </summary>
        private static Boolean DisableCloseButton { get; set; }

        #endregion
    }
}
