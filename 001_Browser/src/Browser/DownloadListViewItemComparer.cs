/*
 * Orders ListView items by the text of one subitem column, so a ListView can sort on any column.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Browser
{
    internal class DownloadListViewItemComparer : IComparer
    {
        public DownloadListViewItemComparer()
        {
            col = 0;
        }
        public DownloadListViewItemComparer(int column)
        {
            col = column;
        }
        public int Compare(Object x, Object y)
        {
            // Compares culture-sensitively; a non-ListViewItem argument or a column index past
            // either item's subitems throws.
            return String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
        }
        private int col;
    }
}
