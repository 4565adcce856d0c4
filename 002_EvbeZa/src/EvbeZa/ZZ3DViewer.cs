using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvbeZa
{
    /// <summary>
    /// Het venster dat de 'ALNOVIK 3D viewer' implementeert. De 3D viewer is een control die een instantie van eender welke gewenste component toont buiten de scrollviewer of enige andere container waarin die component geladen zou worden.
    /// </summary>
    public class ZZ3DViewer : Window
    {
        #region Properties

        /// <summary>
        /// True zetten om het vermogen tot het sluiten van dit venster uit te schakelen.
        /// </summary>
        public bool DisableCloseButton { get; set; }

        #endregion Properties

        #region Contructors

        /// <summary>
        /// Initialiseert de ALNOVIK 3dViewer
        /// </summary>
        /// <param name="content">, De content die over de originele, van de scrollviewer losgekoppelde content moet worden uitgestuurd.</param>
        /// <param name="hostedBy">Het control waar de eigenlijke content is onderdak aan heeft gevonden.</param>
        public ZZ3DViewer(FrameworkElement content, FrameworkElement hostedBy)
        {
            //Ontkoppel het content van de container waarin hij zit.
            if (content != null)
            {
                // A WPF element can have only one logical parent, so the content is detached from
                // a Panel, Decorator or ContentControl before it becomes this window's Content.
                // Any other kind of parent is left as it is.
                if (content.Parent is Panel)
                    (content.Parent as Panel)?.Children.Remove(content);
                else if (content.Parent is Decorator)
                    (content.Parent as Decorator).Child = null;
                else if (content.Parent is ContentControl)
                    (content.Parent as ContentControl).Content = null;
            }
            //Neem het content over
            Content = content;
            //De wrapper kent het orginele control
            Host = hostedBy;
            //Set de eigenaar van deze wrapper zijn venster
            Owner = GetWindow(Host);
            //Bepaal de autodestructiemogelijkheid
            ZZ3DViewerWindow = this;
            //Configureer het venster
            ConfigureWindow();
            //Laat het 3D viewer venster opduiken
            CreateViewer();
            //Om gedrag rond grootte / verschuiving van het tonende venster nederig te ondersteunen moeten we wat eventhandlers aanmaken:
            CreateEventHandlers();
        }

        #endregion Constructors

        #region Private helpers

        /// <summary>
        /// Creeert de eventhandlers nodig voor de emulatie
        /// </summary>
        private void CreateEventHandlers()
        {
            //Zoek lokaal gesitueerde scrollviewers om te monitoren voor wijzigingen
            _hostsScrollviewer = Host;
            // Walks up the logical parents until a ScrollViewer is found. Reaching a Window or a
            // null parent ends the search with no scrollviewer.
            do
            {
                try
                {
                    // Parent is the logical parent, so this walk does not find a ScrollViewer that
                    // exists only inside a template.
                    _hostsScrollviewer = (_hostsScrollviewer as FrameworkElement)?.Parent;
                    // This is an exact type comparison, so it does not stop at a class derived
                    // from Window. In the loop condition, a class derived from ScrollViewer is
                    // passed over as well.
                    if (_hostsScrollviewer?.GetType() == typeof(Window))
                        _hostsScrollviewer = null;
                }
                catch (Exception)
                {
                    // Any exception ends the search, and no scrollviewer is monitored.
                    _hostsScrollviewer = null;
                    break;
                }
            } while ((_hostsScrollviewer != null) && _hostsScrollviewer.GetType() != typeof(ScrollViewer));
            if (_hostsScrollviewer is ScrollViewer)
                ((ScrollViewer) (_hostsScrollviewer)).ScrollChanged += Scrollviewer_ScrollChanged;

            //Grootteverandering van de host
            Host.SizeChanged += new SizeChangedEventHandler(Host_SizeChanged);
            //Zichtbaarheidswijziging van de host
            Host.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Host_IsVisibleChanged);
            //Locatieverandering van enclosing venster
            GetWindow(Host).LocationChanged += new EventHandler(HostWindow_LocationChanged);
            //Groteverandering van enclosing venster
            GetWindow(Host).SizeChanged += new SizeChangedEventHandler(HostWindow_SizeChanged);
            //Sluiten van enclosing venster
            GetWindow(Host).Closing += new System.ComponentModel.CancelEventHandler(HostWindow_Closing);
            //Zichtbaarheidswijziging van deze viewer
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(ZZ3DViewer_IsVisibleChanged);
            // Sluiten van deze ZZ3DViewer
            Closed += new EventHandler(ZZ3DViewer_Closed);
            // Eén of ander proces is geïnitieerd om de viewer te sluiten. Dit wordt geannuleerd zolang de sluitknop uitgeschakeld is.
            Closing += ZZ3DViewer_Closing;
        }

        /// <summary>
        /// De scrollviewer waarvan dit control deel uitmaakt is een scrollgebuerte tegemoet getreden. Reageer daarop.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // After a scroll the window follows the host's new screen position and keeps the
            // host's current size.
            RepositionWindow(Host.ActualWidth, Host.ActualHeight);
        }

        /// <summary>
        /// Ontkoppelt de eventhandlers.
        /// </summary>
        private void DisposeEventHandlers()
        {
            // The ScrollChanged handler is detached before the checks below, so it is removed even
            // when the host or its window is gone.
            if (_hostsScrollviewer is ScrollViewer)
                ((ScrollViewer)(_hostsScrollviewer)).ScrollChanged -= Scrollviewer_ScrollChanged; 
            // Host is tested first because GetWindow does not accept null. A new delegate with the
            // same target and method removes the one added in CreateEventHandlers.
            if ((Host == null) || (ZZ3DViewerWindow == null) || (GetWindow(Host) == null))
                return;
            //Grootteverandering van de host
            Host.SizeChanged -= new SizeChangedEventHandler(Host_SizeChanged);
            //Zichtbaarheidswijziging van de host
            Host.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(Host_IsVisibleChanged);
            //Locatieverandering van enclosing venster
            GetWindow(Host).LocationChanged -= new EventHandler(HostWindow_LocationChanged);
            //Groteverandering van enclosing venster
            GetWindow(Host).SizeChanged -= new SizeChangedEventHandler(HostWindow_SizeChanged);
            //Sluiten van enclosing venster
            GetWindow(Host).Closing -= new System.ComponentModel.CancelEventHandler(HostWindow_Closing);
            //Zichtbaarheidswijziging van deze viewer
            IsVisibleChanged -= new DependencyPropertyChangedEventHandler(ZZ3DViewer_IsVisibleChanged);
            // Sluiten van deze ZZ3DViewer
            Closed -= new EventHandler(ZZ3DViewer_Closed);
            // Eén of ander proces is geïnitieerd om de viewer te sluiten
            Closing -= ZZ3DViewer_Closing;
        }

        /// <summary>
        /// Eén of ander proces is geïnitieerd om de viewer te sluiten. Zolang de sluitknop uitgeschakeld is, wordt het sluiten geannuleerd.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZZ3DViewer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // ConfigureWindow sets this to true, so by default every attempt to close the viewer
            // is cancelled.
            if (DisableCloseButton)
                e.Cancel = true;
        }

        /// <summary>
        /// Sluiten van het enclosing venster brengt deze viewer ook neer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HostWindow_Closing(object sender, EventArgs e)
        {
            // This is null once the viewer has closed, so a later close of the host window does
            // nothing here.
            if (ZZ3DViewerWindow == null)
                return;
            // This must be cleared before Close, otherwise ZZ3DViewer_Closing would cancel the
            // close and the viewer would outlive its host window.
            DisableCloseButton = false;
            if (IsVisible)
                Close();
        }

        /// <summary>
        /// Bij zichtbaar schakelen moeten we repositioneren
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZZ3DViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Passing null for both values takes the host's current ActualWidth and ActualHeight.
            RepositionWindow(null, null);
        }

        /// <summary>
        /// Het enclosing venster werd groter gemaakt...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HostWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RepositionWindow(null, null);
        }

        /// <summary>
        /// Het enclosing venster werd verplaatst...
        /// </summary>
        private void HostWindow_LocationChanged(object sender, EventArgs e)
        {
            RepositionWindow(null, null);
        }

        /// <summary>
        /// Host schakelt zichtbaarheidsmodi. Als deze toegankelijk wordt, wordt deze viewer ook actief. Als de host zich verstopt, gaat deze eviewer ook mee.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Host_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //Beantwoord meteen
            if ((bool)e.NewValue)
            {
                // The viewer is repositioned before Activate, so it comes to the front at the
                // host's current place.
                Visibility = Visibility.Visible;
                RepositionWindow(null, null);
                Activate();
            }
            else
            {
                // The viewer is hidden, not closed, so the window and its handlers remain and it
                // reappears when the host becomes visible again.
                Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Als de host wordt aangepast qua grootte, past deze viewer mee
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Host_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The event's NewSize is passed on directly.
            RepositionWindow(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>
        /// Als deze viewer wordt geclosed, pruimen we ook zelf maar op.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZZ3DViewer_Closed(object sender, EventArgs e)
        {
            // This guard keeps the cleanup from running twice.
            if (ZZ3DViewerWindow == null)
                return;
            DisposeEventHandlers();
            // This is cleared only after DisposeEventHandlers. If it were null earlier, that
            // method would return after removing only the scroll handler.
            ZZ3DViewerWindow = null;
        }

        /// <summary>
        /// Laat ontsprinten mits het child control.
        /// </summary>
        private void CreateViewer()
        {
            // The event handlers are attached only after this call, so the first placement over
            // the host must be done explicitly here.
            Show();
            RepositionWindow(null, null);
        }

        #endregion Private helpers

        #region Public helpers

        /// <summary>
        /// Zet het 3D viewer venster op de huidige host.
        /// </summary>
        /// <param name="x">Indien gebruikt, stuurt deze waarde de breedte van het viewer-venster aan.</param>
        /// <param name="y">Indien gebruikt, stuurt deze waarde de hoogte van het viewer-venster aan.</param>
        public void RepositionWindow(double? x, double? y)
        {
            if (Host == null)
                return;
            try
            {
                // PointToScreen throws when the host is not connected to a presentation source.
                // The empty catch then leaves the window where it was.
                Point p = Host.PointToScreen(new System.Windows.Point(0, 0));
                // PointToScreen gives device pixels, while Left and Top take device-independent
                // units, so the point is converted for display scaling.
                p = PresentationSource.FromVisual(Host).CompositionTarget.TransformFromDevice.Transform(p);
                Left = p.X;
                Top = p.Y;
                var width = x ?? Host.ActualWidth;
                var height = y ?? Host.ActualHeight;
                // Setting Min, Max and the actual value to the same number pins the size. For
                // example, a host of 300 x 200 gives a window of exactly 300 x 200 at the host's
                // top-left corner.
                MaxHeight = height;
                MinHeight = height;
                Height = height;
                MaxWidth = width;
                MinWidth = width;
                Width = width;
                // Every reposition also brings the viewer to the front.
                Activate();
            }
            catch
            {
            }
        }

        #endregion Public helpers

        #region private data members

        /// <summary>
        /// Initialiseert het venster.
        /// </summary>
        private void ConfigureWindow()
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            Margin = new Thickness(0);
            Padding = new Thickness(0);
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            // Manual placement makes the window use the Left and Top set in RepositionWindow.
            WindowStartupLocation = WindowStartupLocation.Manual;
            // With no window chrome, the client area lines up exactly with the host.
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            // Closing is refused until HostWindow_Closing clears this flag.
            DisableCloseButton = true;
        }

        private FrameworkElement Host; //Het control waar de eigenlijke content is onderdak aan heeft gevonden.
        /// <summary>
        /// This field is null after Closed and serves as the "still open" test in the handlers.
        /// </summary>
        private Window ZZ3DViewerWindow; //Het venster op zich
        /// <summary>
        /// This holds the last parent reached by the search and is only used when it is a
        /// ScrollViewer.
        /// </summary>
        private object _hostsScrollviewer;

        #endregion private data members
    }
}
