/*
 * Arranges the grid's children two per row, filling row by row and skipping children that are not
 * visible. Adding or removing a child recomputes the placement, and so does any child property
 * change named IsVisible. The recompute first grows the row definitions, then places each visible
 * child in order, then trims surplus rows.
 */
using commerce.Resources;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace commerce.Controls
{
    public class GridPrincipal : Grid
    {
        /// <summary>
        /// Every row and column index below is derived from this count.
        /// </summary>
        private int colunasPorLinha = 2;
        public GridPrincipal()
        {

        }
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            // The subscription lets a later visibility change on this child trigger a new layout.
            child.PropertyChanged += Child_PropertyChanged;
            UpdateChildrenLayout();
        }

        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);
            // Unsubscribing stops a removed child from still triggering layouts of this grid.
            child.PropertyChanged -= Child_PropertyChanged;
            UpdateChildrenLayout();
        }

        void UpdateChildrenLayout()
        {
            int i = 0;
            // Grows rows to Children.Count / 2 + 1 before placing, counting hidden children too,
            // so 5 children give at least 3 rows.
            while (RowDefinitions.Count < this.Children.Count / colunasPorLinha + 1)
                RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });

            foreach (View v in Children)
            {

                // Hidden children get no new row or column and take no slot. Only visible ones
                // advance i.
                if ((bool)v.GetValue(VisualElement.IsVisibleProperty))
                {
                    // With 2 columns, the fourth visible child (i = 3) lands in row 1, column 1.
                    Grid.SetRow(v, i / colunasPorLinha);
                    Grid.SetColumn(v, i % colunasPorLinha);
                    i++;
                }
            }

            // Trims trailing rows to i / 2 + i % 2, the rows the visible children occupy. For
            // example, 3 visible children keep 2 rows, and so do 4.
            while (RowDefinitions.Count > i / colunasPorLinha + i % colunasPorLinha)
                RowDefinitions.RemoveAt(RowDefinitions.Count - 1);
        }

        void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches on the property name "IsVisible", so a change to any property of that name
            // on any child starts a relayout.
            if (e.PropertyName == nameof(TextDetailViewCell.IsVisible))
            {
                UpdateChildrenLayout();
            }
        }
    }
}
