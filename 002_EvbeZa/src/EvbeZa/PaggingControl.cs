using System.Collections;

namespace EvbeZa
{
    /// <summary>
    /// Directions in which a pager turns its page.
    /// </summary>
    public enum PageChanges
    {
        Previous,
        Next,
        First,
        Last
    }

    /// <summary>
    /// What a SortingListView hands paging and sorting to: the paging panel that shows its items
    /// (Paging.VirtualizingPagePanelBase and its grids implement it).
    /// </summary>
    public interface PaggingControl
    {
        /// <summary>
        /// Turns the page in the given direction; nothing happens past the first or last page.
        /// </summary>
        void Navigate(PageChanges change);

        /// <summary>
        /// Sorts the whole item collection, so the order covers all pages.
        /// </summary>
        IComparer SortComparer { get; set; }
    }
}
