/*
 * Plays an animated GIF inside a WPF Image by letting System.Drawing's ImageAnimator advance a
 * GDI+ bitmap and copying its current frame into a WPF BitmapSource on each frame change. Setting
 * GifSource reads the file into AnimatedBitmap, whose setter stops any running animation, counts
 * the time frames, redraws and, when AutoStart is set, starts animating. Two bitmaps are held:
 * AnimatedBitmap, decoded from the file's bytes, supplies the frame count, while _bitmap, opened
 * from the GifSource path inside GetSource, is the one animated and rendered. Frame callbacks are
 * marshalled onto the dispatcher before Source is replaced.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;

namespace EvbeZa
{
    public class AnimatedGif : Image
    {
        /// <summary>
        /// Guards StartAnimation so OnFrameChanged is registered with ImageAnimator at most once
        /// until StopAnimation clears it.
        /// </summary>
        private bool _bIsAnimating = false;
        /// <summary>
        /// Time-dimension frame count of AnimatedBitmap; without AutoRepeat it caps how many frame
        /// refreshes FrameUpdatedCallback performs.
        /// </summary>
        private int _nTimeframes = 0;

        public static readonly DependencyProperty GifSourceProperty = DependencyProperty.Register("GifSource", typeof(string), typeof(AnimatedGif)
                                                                       , new UIPropertyMetadata(null, GifSourcePropertyChanged));

        public static readonly RoutedEvent AnimatedBitmapChangedEvent = EventManager.RegisterRoutedEvent("AnimatedBitmapChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<System.Drawing.Bitmap>), typeof(AnimatedGif));

        /// <summary>
        /// Changing it at run time starts or stops the animation at once; when true, each newly
        /// loaded bitmap also starts animating.
        /// </summary>
        public static readonly DependencyProperty AutoStartProperty = DependencyProperty.Register("AutoStart", typeof(bool), typeof(AnimatedGif)
                                                                       , new UIPropertyMetadata(false, AutoStartPropertyChanged));

        /// <summary>
        /// When true, frames keep refreshing for as long as ImageAnimator raises changes; when
        /// false, refreshing ends after the frame count is passed.
        /// </summary>
        public static readonly DependencyProperty AutoRepeatProperty = DependencyProperty.Register("AutoRepeat", typeof(bool), typeof(AnimatedGif)
                                                               , new PropertyMetadata(false));

        /// <summary>
        /// Frees the GDI bitmap handle made by GetHbitmap once its pixels have been copied into a
        /// BitmapSource.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        private bool _isInitialized = false;
        /// <summary>
        /// Disposed and set to null by StopAnimation and Dispose; GetSource reopens it from the
        /// GifSource path when it is null.
        /// </summary>
        private System.Drawing.Bitmap _bitmap; // Local bitmap member to cache image resource
        private System.Windows.Media.Imaging.BitmapSource _source;

        public bool IsAnimating
        {
            get { return _bIsAnimating; }
        }

        /// <summary>
        /// Number of frame refreshes since the last bitmap change; UpdateAnimatedGif resets it to
        /// zero.
        /// </summary>
        int curretFrameIndex;
        static AnimatedGif()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimatedGif), new FrameworkPropertyMetadata(typeof(AnimatedGif)));

        }

        public String GifSource
        {
            get { return (String)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }

        public int nTimeFrames
        {
            get { return _nTimeframes; }
            set { _nTimeframes = value; }
        }

        private System.Drawing.Bitmap _animatedBitmap;
        public System.Drawing.Bitmap AnimatedBitmap
        {
            get { return _animatedBitmap; }
            // Order matters: the animation stops before the field changes, the change handler then
            // works on the new bitmap, and the old one is disposed only after the change event has
            // carried it to handlers.
            set
            {
                System.Drawing.Bitmap oldValue = _animatedBitmap;
                StopAnimation();
                _animatedBitmap = value;
                animatedBitmapChanged(oldValue, value);
                if (oldValue != null)
                {
                    oldValue.Dispose();
                }
            }
        }

        protected virtual void animatedBitmapChanged(System.Drawing.Bitmap oldVal, System.Drawing.Bitmap newVal)
        {
            UpdateAnimatedGif();
            var args = new RoutedPropertyChangedEventArgs<System.Drawing.Bitmap>(oldVal, newVal, AnimatedBitmapChangedEvent);
            this.RaiseEvent(args);
        }

        /// <summary>
        /// The whole file is read into memory and decoded from a MemoryStream, so the decoded image
        /// does not keep the file open. An exception from reading, decoding or the bitmap change is
        /// swallowed, and Initialize runs in every case.
        /// </summary>
        private static void GifSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AnimatedGif gif = (AnimatedGif)sender;
            try
            {
                System.Drawing.Image bmp = null;

                String NewPath = (String)(e.NewValue);

                if(!System.IO.Path.IsPathRooted(NewPath))
                {
                    NewPath = System.IO.Path.GetFullPath(NewPath);
                }


                bmp = System.Drawing.Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(NewPath)));
                gif.AnimatedBitmap = bmp as System.Drawing.Bitmap; 
            }
            catch
            {
            }
            finally
            {
                gif.Initialize();
            }
        }

        /// <summary>
        /// Runs after the setter stores the new bitmap, so the count comes from the new image: a
        /// 12-frame GIF sets nTimeFrames to 12 and the index back to 0.
        /// </summary>
        private void UpdateAnimatedGif()
        {
            curretFrameIndex = 0;
            this.nTimeFrames              = AnimatedBitmap.GetFrameCount(System.Drawing.Imaging.FrameDimension.Time);
            Initialize();

            if (AutoStart)
            {
                StartAnimation();
            }
        }

        public bool AutoStart
        {
            get { return (bool)GetValue(AutoStartProperty); }
            set { SetValue(AutoStartProperty, value); }
        }

        public bool AutoRepeat
        {
            get { return (bool)GetValue(AutoRepeatProperty); }
            set { SetValue(AutoRepeatProperty, value); }
        }

        private static void AutoStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                (sender as AnimatedGif).StartAnimation();
            }
            else
            {
                (sender as AnimatedGif).StopAnimation();
            }
        }

        private IntPtr StartHandle = IntPtr.Zero;
        /// <summary>
        /// GetHbitmap renders the active frame of _bitmap into a new GDI bitmap,
        /// CreateBitmapSourceFromHBitmap copies its pixels into a WPF source, and DeleteObject then
        /// frees the handle; StartHandle keeps only the first handle value seen.
        /// </summary>
        private BitmapSource GetSource()
        {
            if (_bitmap == null)
            {
                _bitmap = new System.Drawing.Bitmap(GifSource);
            }

            IntPtr handle = IntPtr.Zero;

            handle = _bitmap.GetHbitmap();
            bool isStartHandle = StartHandle == handle;
            if (StartHandle == IntPtr.Zero)
            {
                StartHandle = handle;
            }

            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                handle, IntPtr.Zero, Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(handle);
            return bitmapSource;
        }

        /// <summary>
        /// Shows the current frame when a path is set and marks the control ready, so
        /// StartAnimation skips this step.
        /// </summary>
        private void Initialize()
        {
            if (GifSource != null)
            {
                Source = GetSource();
            }
            _isInitialized = true;
        }

        /// <summary>
        /// Without AutoRepeat the guard allows nTimeFrames + 1 refreshes: with 10 frames, indices 0
        /// through 10 pass, and every later call leaves the last shown frame in place.
        /// </summary>
        private void FrameUpdatedCallback()
        {
            if ((AutoRepeat == true || curretFrameIndex <= nTimeFrames))
            {
                System.Drawing.ImageAnimator.UpdateFrames();
                if (_source != null)
                {
                    // The outgoing frame is frozen, making it read-only, before a new one replaces
                    // it.
                    _source.Freeze();
                }

                _source = GetSource();
                Source = _source;
                InvalidateVisual();

                curretFrameIndex++;
            }
        }

        /// <summary>
        /// ImageAnimator raises frame changes from its own worker thread, so the update is queued
        /// on the dispatcher unless this call already runs on the UI thread.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                FrameUpdatedCallback();
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(FrameUpdatedCallback));
            }
        }

        /// <summary>
        /// Loads a bitmap if needed, then registers OnFrameChanged with ImageAnimator; repeated
        /// calls while animating do nothing.
        /// </summary>
        public void StartAnimation()
        {
            if (!_isInitialized)
            {
                Initialize();
            }
            if (!_bIsAnimating)
            {
                if (this.Dispatcher.CheckAccess())
                {
                    System.Drawing.ImageAnimator.Animate(_bitmap, OnFrameChanged);
                }
                else
                {
                    System.Drawing.ImageAnimator.Animate(_bitmap, OnFrameChanged);
                }
                _bIsAnimating = true;
            }
        }
        /// <summary>
        /// Unregisters the frame handler and disposes the bitmap, then Initialize reopens the file
        /// so Source shows the first frame again; the AnimatedBitmap setter also calls this.
        /// </summary>
        public void StopAnimation()
        {
            _isInitialized = false;

            _bIsAnimating = false;
            if (_bitmap != null)
            {
                System.Drawing.ImageAnimator.StopAnimate(_bitmap, OnFrameChanged);

                _bitmap.Dispose();

                _bitmap = null;
            }
            _source = null;

            Initialize();
            GC.Collect();
            GC.WaitForFullGCComplete();

        }
        /// <summary>
        /// Same release steps as StopAnimation but without reloading, so no bitmap stays open while
        /// Source keeps its last frame.
        /// </summary>
        public void Dispose()
        {
            _isInitialized = false;

            if (_bitmap != null)
            {
                System.Drawing.ImageAnimator.StopAnimate(_bitmap, OnFrameChanged);

                _bitmap.Dispose();

                _bitmap = null;
            }
            _source = null;
            GC.Collect();
            GC.WaitForFullGCComplete();

        }
    }
}
