/*
 * An IComparer for ListView rows. It compares the text of one column as strings, numbers or dates,
 * and flips the sign for descending order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Robot.Framework.Utils
{
    public class ListViewSort : IComparer
    {

        private int col;
        private bool descending;
        private SortType sortType;

        /// <summary>
        /// Column 0, ascending order and the default SortType value.
        /// </summary>
        public ListViewSort()
        {
            col = 0;
        }

        public ListViewSort(int column, object Desc, SortType sortType = SortType.String)
        {
            // Desc must be a boxed bool; anything else throws InvalidCastException here.
            descending = (bool)Desc;
            col = column;
            this.sortType = sortType;
        }

        public int Compare(object x, object y)
        {
            int result = 0;
            string a = ((ListViewItem)x).SubItems[col].Text;
            string b = ((ListViewItem)y).SubItems[col].Text;

            switch(sortType)
            {
                case SortType.String:
                    result = String.Compare(a, b);
                    break;
                case SortType.Value:
                    double d1, d2;
                    // TryParse leaves 0 when parsing fails, so non-numeric text sorts as zero:
                    // "abc" against "5" compares 0 with 5.
                    double.TryParse(a, out d1);
                    double.TryParse(b, out d2);
                    result = d1.CompareTo(d2);
                    break;
                case SortType.DateTime:
                    DateTime dt1, dt2;
                    // Cells are compared as dates only when both parse; otherwise the pair falls
                    // back to string comparison.
                    if (DateTime.TryParse(a, out dt1) && DateTime.TryParse(b, out dt2))
                        result = DateTime.Compare(dt1, dt2);
                    else result = String.Compare(a, b);
                    break;
            }           

            // Negating the result reverses the order and keeps the same comparison rules. A
            // SortType that matches no case leaves 0, so all rows compare equal.
            if (descending)
                return (-result);
            else
                return (result);       
        }
    }
}
