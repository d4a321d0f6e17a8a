using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// Sorts a list view by one of its columns, reversing the order when the same column is sorted again.
    /// </summary>
    public static class ListViewSorter
    {
        public static void SortListView(ListView listView, string propertyName)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(listView.ItemsSource);
            ListSortDirection direction = ListSortDirection.Ascending;
            if (view.SortDescriptions.Count > 0 && view.SortDescriptions[0].PropertyName == propertyName
                && view.SortDescriptions[0].Direction == ListSortDirection.Ascending)
            {
                direction = ListSortDirection.Descending;
            }
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }
    }
}
