/*
 * Extension that collects the row objects of a DevExpress GridView in their current visible order,
 * cast to T, skipping rows whose GetRow result is null.
 */
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;

namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    public static class GridControlExtensions
    {
        public static IEnumerable<T> GetVisibleRows<T>(this GridView gridView)
        {
            List<T> rows = new List<T>(gridView.DataRowCount);
            // Visible indices go through GetVisibleRowHandle, so the result follows the current
            // sort and filter; the list is built at once and doesn't change if the grid does
            // later.
            for (int i = 0; i < gridView.RowCount; ++i)
            {
                T row = (T)gridView.GetRow(gridView.GetVisibleRowHandle(i));
                if (!ReferenceEquals(row, null))
                    rows.Add(row);
            }

            return rows;
        }
    }
}
