/*
 * Holds one sort as a property name and a direction, plus an arrow resource key taken from the
 * direction. The values are fixed at construction, and the parameterless constructor leaves the
 * name and key null.
 */
using System.ComponentModel;
using System.Xml.Serialization; 
namespace EvbeZa
{
    /// <summary>
    /// Describes a sort on a platform-independent way
    /// </summary>
    public class SortInfo
    {
        public SortInfo(string propertyName, ListSortDirection direction)
        {
            mPropertyName = propertyName;
            mSortDir      = direction;
            // Any direction other than Ascending, which here means Descending, gets the down arrow
            // key.
            mIconTemplateKey = (direction == ListSortDirection.Ascending) ? "ArrowUpPathKey" : "ArrowDownPathKey";
        }

        public SortInfo() { }

        private string              mPropertyName;
        private ListSortDirection   mSortDir;
        private string              mIconTemplateKey;

        public string PropertyName { get => mPropertyName; }

        [XmlIgnore]
        public string IconTemplateKey { get => mIconTemplateKey; }
        public ListSortDirection SortDirection { get => mSortDir; }
    }
}
