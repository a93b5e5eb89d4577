/*
 * Code-behind for the main user control. It implements the view interface's tray hide and restore
 * by toggling visibility, and its log update by focusing tbLog or scrolling svLog. It also
 * switches one area between the wbrAd browser and the imgAd image, and replaces the data grid's
 * built-in sorting with a MainGridSortLogic comparer.
 */
namespace TFTPServer.UI.View
{
    using System.Windows;
    using System.Windows.Controls;

    using mshtml;

    public partial class MainView : UserControl, ViewInterfaces.IMainView
    {
        /// <summary>
        /// Records whether tbLog was last focused, so it is focused only once each time cbLog
        /// becomes checked. It starts true, so the first checked update takes no focus.
        /// </summary>
        private bool _isTbFocused = true;
        public MainView()
        {
            this.InitializeComponent();
        }

 
        #region IMainView Members

        public void RestoreFromTray()
        {
            Visibility = Visibility.Visible;
        }

        public void HideIntoTray()
        {
            Visibility = Visibility.Collapsed;
        }

        public void UpdateLogView()
        {
            // A null or unchecked cbLog scrolls svLog to the end on every update. It also clears
            // the flag so that the next checked update refocuses tbLog.
            if (cbLog.IsChecked != null && cbLog.IsChecked.Value)
            {
                if (!_isTbFocused)
                {
                    tbLog.Focus();
                    _isTbFocused = true;
                }
            }
            else
            {
                svLog.ScrollToEnd();
                _isTbFocused = false;
            }
        }

        #endregion


        [System.ComponentModel.Localizable(false)]
        public bool CheckContent()
        {
            try
            {
                var check = false;
                // Reads the browser content as an mshtml HTMLDocument COM object; a COMException
                // anywhere here gives false.
                var doc = (HTMLDocument) wbrAd.Document;
                if (doc != null)
                {
                    // A mimeType of "File" counts as no content. Any other page gets its overflow
                    // hidden and returns true.
                    if (doc.mimeType != "File")
                    {
                        doc.documentElement.style.overflow = "hidden";
                        check = true;
                    }
                }
                return check;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
            return false;
        }
        public void ShowBrowser()
        {
            imgAd.Visibility = Visibility.Hidden;
            wbrAd.Visibility = Visibility.Visible;
            // Asks WPF to re-render after the swap.
            this.InvalidateVisual();
        }

        public void ShowImage()
        {
            wbrAd.Visibility = Visibility.Hidden;
            imgAd.Visibility = Visibility.Visible;
        }

        private void DataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            var grid = (DataGrid)sender;
            // Marking the event handled stops the grid's own sorting, so only the custom comparer
            // applies.
            e.Handled = true;

            var currentDirection = e.Column.SortDirection;
            // Any direction other than Ascending, including none, becomes Ascending. The first
            // click sorts ascending, and later clicks alternate.
            var newDirection = currentDirection != System.ComponentModel.ListSortDirection.Ascending
                                   ? System.ComponentModel.ListSortDirection.Ascending
                                   : System.ComponentModel.ListSortDirection.Descending;

            e.Column.SortDirection = newDirection;

            // The cast expects a ListCollectionView, which WPF creates for IList sources. Setting
            // CustomSort replaces any earlier sort on that view.
            var defaultView = (System.Windows.Data.ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(grid.ItemsSource);
            var comparer = new Converters.MainGridSortLogic(newDirection, e.Column);
            defaultView.CustomSort = comparer;
        }

        public string ViewName
        {
            // Uses the runtime type name, so a subclass reports its own name.
            get { return GetType().Name; }
        }
    }
}
