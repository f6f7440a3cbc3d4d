/*
 * A table view that prunes hidden cells each time its binding context changes, removing each cell
 * whose IsVisible is false and then each section left empty.
 */
using System.Collections.Generic;

using Xamarin.Forms;


namespace commerce.Controls
{
    public class TableView : Xamarin.Forms.TableView
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Cells and sections are collected first and removed after each loop, because removing
            // from a collection while enumerating it throws.
            var sectionsToRemove = new List<TableSection>();
            foreach (var section in Root)
            {
                var cellsToRemove = new List<Cell>();
                foreach (var cell in section)
                {
                    // ViewCell and any subclass match through IsAssignableFrom, TextDetailViewCell
                    // matches through is, and the other kinds match only by exact type.
                    if (cell is TextDetailViewCell && !((TextDetailViewCell)cell).IsVisible ||
                       (cell.GetType() == typeof(PickerCell) && !((PickerCell)cell).IsVisible) ||
                       (cell.GetType() == typeof(EntryCell) && !((EntryCell)cell).IsVisible) ||
                       (cell.GetType() == typeof(ViewCell) && !((ViewCell)cell).IsVisible) ||
                       (typeof(ViewCell).IsAssignableFrom(cell.GetType()) && !((ViewCell)cell).IsVisible) ||
                       (cell.GetType() == typeof(SwitCellND) && !((SwitCellND)cell).IsVisible))
                    {
                        cellsToRemove.Add(cell);
                    }
                }

                foreach (var cell in cellsToRemove)
                {
                    section.Remove(cell);
                }

                // This method does not put back a removed cell if it later becomes visible.
                if (section.Count == 0)
                {
                    sectionsToRemove.Add(section);
                }
            }

            foreach (var section in sectionsToRemove)
            {
                Root.Remove(section);
            }
        }
    }
}
