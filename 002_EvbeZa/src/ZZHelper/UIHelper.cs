using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;
using System.IO;
using Application = System.Windows.Application;

namespace ZZHelper
{
    /// <summary>
    /// Static helpers for walking WPF logical and visual trees, cloning elements and reading layout
    /// positions and scales. Tree and layout calls must run on the UI thread that owns the
    /// elements.
    /// </summary>
    public static class UIHelper { 

        /// <summary>
        /// Clones by writing the object out as XAML and parsing it back, so only state that XAML
        /// serialization writes survives; event handlers are not carried over. Returns null for
        /// null input or when the parsed result is not a T.
        /// </summary>
        public static T XamlClone<T>(this T original) where T : class
        {
            if (original == null)
            {
                return null;
            }

            object clone;

            using (MemoryStream stream = new MemoryStream())
            {
                System.Xaml.XamlServices.Save(stream, original);
                // Rewind so the reader parses from the start of what was just written; without
                // this it would read at end of stream.
                stream.Seek(0, SeekOrigin.Begin);

                clone = XamlReader.Load(stream);
            }

            if (clone is T)
            {
                return (T)clone;
            }

            return null;
        }

        //---------------------------------------------------------------
        // Purpose: Change the ToolTip Delay and Duration for all tooltips within the app.
        // Note:    Overrides metadata.  
        //          Must call before any GUI@s are inflated loaded.

        public static void SetToolTipDelayAndDuration(int showDelay_ms = 1000, int betweenShowDelay_ms = 500, int showDuration_ms = Int32.MaxValue)
        {
            // OverrideMetadata on UIElement changes the default for every element, but the runtime
            // allows one override per type, so a second call throws. Call it once, before any
            // element has read these properties.
            ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(UIElement), new FrameworkPropertyMetadata(showDelay_ms));
            ToolTipService.BetweenShowDelayProperty.OverrideMetadata(typeof(UIElement), new FrameworkPropertyMetadata(betweenShowDelay_ms));
            // Int32.MaxValue milliseconds, about 24.8 days, keeps a tooltip open for as long as
            // the pointer stays on it.
            ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(UIElement), new FrameworkPropertyMetadata(showDuration_ms));
        }

        /// <summary>
        /// Finds a Parent of a given item on the logical tree.
        /// </summary>
        /// <typeparam name="T">The Type of the Parent (to be found).</typeparam>
        /// <param name="child">A direct or indirect child of the Parent.</param>
        /// <returns>The first parent item that matches the type (T)
        ///     or null if no parent item is found to match the type.</returns>
        public static T FindLogicalParent<T>(DependencyObject child) where T : DependencyObject
        {
            if (child == null)
                return null;

            // LogicalTreeHelper.GetParent returns null at the root, which ends the recursion.
            DependencyObject parentObject = LogicalTreeHelper.GetParent(child);

            if (parentObject == null)
                return null;

            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return FindLogicalParent<T>(parentObject);
        }

        /// <summary>
        /// Finds a Parent of a given item on the visual tree.
        /// </summary>
        /// <typeparam name="T">The Type of the Parent (to be found).</typeparam>
        /// <param name="child">A direct or indirect child of the Parent.</param>
        /// <returns>The first parent item that matches the type (T)
        ///     or null if no parent item is found to match the type.</returns>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            if (child == null)
                return null;

            DependencyObject parentObject = null;
            // VisualTreeHelper.GetParent throws for objects that are neither Visual nor Visual3D,
            // such as content elements in a document. Any exception is read as having no parent,
            // so the search returns null.
            try {
                parentObject = VisualTreeHelper.GetParent(child);
            }
            catch {
                //ignore
            }

            if (parentObject == null)
                return null;

            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return FindVisualParent<T>(parentObject);
        }

        //---------------------------------------------------------------
        // Purpose: Find the relative location of a UI element in reference to its parent.
        // Output:  Vector the relative offset of the UI element within its parent container.
        // -
        public static Vector FindLocationInParent(UIElement ctrl)
        {
            // The offset is relative to the visual parent only. Render transforms are not applied,
            // so a scaled or rotated element still reports its layout offset.
            Vector v = VisualTreeHelper.GetOffset(ctrl);
            double controlX = v.X;
            double controlY = v.Y;

            return v;
        }

        /// <summary>
        /// Find the point (X,Y) of the UI Element relative to a particular parent object.
        /// </summary>
        public static bool FindLocationInParent(UIElement ctrl, UIElement parent, out Point P)
        {
            return FindLocationInParent(ctrl, parent, new Point(0, 0), out P);
        }

        /// <summary>
        /// toPoint is given in ctrl's coordinates. The result is in parent's coordinates. On a null
        /// argument P is (0,0) and the result is false.
        /// </summary>
        public static bool FindLocationInParent(UIElement ctrl, UIElement parent, Point toPoint, out Point P)
        {
            P = new Point();

            if (ctrl == null || parent == null)
            {
                return false;
            }

            // TranslatePoint throws if the two elements share no visual ancestor.
            P = ctrl.TranslatePoint(toPoint, parent);

            return true;
        }

        /// <summary>
        /// Gets the child of type T of the specified parent.
        /// </summary>
        /// <typeparam name="T">Type of the Child to Find</typeparam>
        /// <param name="parent">The parent.</param>
        /// <returns>The Child of type T if found. Otherwise NULL.</returns>
        public static T GetChildOfType<T>(DependencyObject parent) where T : DependencyObject
        {
            // Validate
            if (parent == null)
                return null;

            // Ensure Derivative
            if ((!(parent is Visual)) && (!(parent is System.Windows.Media.Media3D.Visual3D)))
                return null;

            // Loop Through Visual Tree
            int kidCount = VisualTreeHelper.GetChildrenCount(parent);
            // Depth-first in child order: the first child's whole subtree is searched before the
            // second child. The parent itself is never tested, only its descendants.
            for (int i = 0; i < kidCount; i++)
            {
                // Get Next Child
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                //
                // If Right Type Return; Otherwise Look Deeper.
                //
                T kid = child as T ?? GetChildOfType<T>(child);
                if (kid != null)
                    return kid;
            }
            return null;
        }

        /// <summary>
        /// Gets an IList of type T of the specified parent's logical children.
        /// </summary>
        /// <typeparam name="T">Type of the Children to Find</typeparam>
        /// <param name="parent">The parent object.</param>
        /// <returns>An IList containing the Children of type T if found, otherwise an empty list.</returns>
        public static List<T> GetLogicalChildrenOfType<T>(this object parent)
        {
            // The result includes parent itself when it is a T, because GetLogicalChildren adds it
            // first.
            return GetLogicalChildren(parent).Where(v => v is T).Cast<T>().ToList();
        }

        /// <summary>
        /// Gets the logical children.
        /// </summary>
        /// <param name="parent">The parent object.</param>
        /// <returns>An IList containing the Children if found, otherwise an empty list.</returns>
        public static List<object> GetLogicalChildren(object parent)
        {
            // The list holds parent first and then its descendants, depth-first. Logical children
            // that are not FrameworkElements, such as strings or content elements, are dropped
            // together with any subtrees below them.
            List<Object> list = new List<object>();

            if (parent is FrameworkElement)
            {
                FrameworkElement item = parent as FrameworkElement;
                list.Add(parent);

                foreach (object child in LogicalTreeHelper.GetChildren(item))
                { list.AddRange(GetLogicalChildren(child)); }             
                return list;
            }
            else
                return new List<object>();
        }

        /// <summary>
        /// Gets the Visual Children of the specified object of type T. The extension method can be used on controls that inherit from DependencyObject
        /// </summary>
        /// <typeparam name="T">Type of children to find</typeparam>
        /// <param name="parent">The parent object.</param>
        /// <returns>An IList containing the Children if found, otherwise an empty list.</returns>
        public static IEnumerable<T> FindVisualChildrenOfType<T>(this DependencyObject parent) where T : DependencyObject
        {
            // Lazy iterator: nothing is walked until enumeration, and a tree changed during
            // enumeration can give mixed results. parent itself is yielded first when it is a T.
            if (parent == null) yield break;

            if (parent is T)
                yield return (T)parent;

            // The count is read again on every pass, so a child added or removed during
            // enumeration changes how far the loop runs.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                foreach (T item in FindVisualChildrenOfType<T>(child))
                    yield return item;
            }
        }

        public static double GetViewBoxScaleX(Viewbox viewbox)
        {
            if (viewbox == null)
                throw new InvalidOperationException("Viewbox is null.");
            if (viewbox.Child == null)
                throw new InvalidOperationException("Can't tell effective scale of a Viewbox child for a Viewbox with no child.");
            FrameworkElement child = viewbox.Child as FrameworkElement;
            if (child == null)
                throw new InvalidOperationException("Can't tell effective scale of a Viewbox child for a Viewbox with a child that is not a FrameworkElement.");
            // ActualWidth is 0 before the first layout pass, and dividing by it would give
            // infinity or NaN. Example: Viewbox 300 wide, child 150 wide, scale 2.0.
            if (child.ActualWidth == 0.0)
                throw new InvalidOperationException("Can't tell effective scale of a Viewbox child for a Viewbox with a child that is not laid out.");
            else
                return viewbox.ActualWidth / child.ActualWidth;
        }

        public static double GetViewBoxScaleY(Viewbox viewbox)
        {
            // Unlike the X version, there is no null check here, so a null viewbox gives a
            // NullReferenceException.
            if (viewbox.Child == null)
                throw new InvalidOperationException("Can't tell effective scale of a Viewbox child for a Viewbox with no child.");
            FrameworkElement child = viewbox.Child as FrameworkElement;
            if (child == null)
                throw new InvalidOperationException("Can't tell effective scale of a Viewbox child for a Viewbox with a child that is not a FrameworkElement.");
            if (child.ActualHeight == 0.0)
                throw new InvalidOperationException("Can't tell effective scale of a Viewbox child for a Viewbox with a child that is not laid out.");
            else
                return viewbox.ActualHeight / child.ActualHeight;
        }

        ///<summary>Recursively search through the Logical Tree of every application window, and return all child object references that match the indicated type.</summary>
        static public IList<T> GetAllLogicalInstancesOfControl<T>()
        {
            List<T> instances = new List<T>();

            // Application.Current.Windows lists only windows created on the application's UI
            // thread. Application.Current is null when no WPF Application exists.
            foreach (System.Windows.Window win in Application.Current.Windows)
            {
                instances.AddRange(GetLogicalChildrenOfType<T>(win));
            }

            return instances;
        }

        ///<summary>Recursively search through the Visual Tree of every application window, and return all child object references that match the indicated type.</summary>
        static public IList<T> GetAllVisualInstancesOfControl<T>() where T : DependencyObject
        {
            List<T> instances = new List<T>();

            foreach (System.Windows.Window win in Application.Current.Windows)
            {
                instances.AddRange(FindVisualChildrenOfType<T>(win));
            }

            return instances;
        }
    }
}
