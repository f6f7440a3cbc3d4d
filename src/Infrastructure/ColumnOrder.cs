/*
 * Holds one sort key, a property name and whether it sorts ascending, which DbReadOnlyList stores
 * in a list and applies in the order they were added.
 */
namespace commerce.Infrastructure
{
    internal class ColumnOrder
    {
        private string _columnName;
        private bool _ascending;

        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        public bool Ascending
        {
            get { return _ascending; }
            set { _ascending = value; }
        }
    }
}
