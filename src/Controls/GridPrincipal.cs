/*
 * Rebuilds a Grid from a bound sequence. Setting the Children property clears the grid's children,
 * rows and columns. It then casts each item to Control, calls ConfigureEssentialSettings on it and
 * places it in a new row of its own at column 0. Each item also adds three columns, so n items
 * give n rows and 3n columns.
 */
using System.Collections.Generic;
using commerce.Extensions;
using Xamarin.Forms;
using System.Collections;

namespace commerce.Controls
{
    public class GridPrincipal : Grid
    {
        /// <summary>
        /// A change to this property runs OnChildrenChanged, which discards the whole previous
        /// layout instead of merging old and new values.
        /// </summary>
        public static readonly BindableProperty ChildrenProperty =
            BindableProperty.Create(
                propertyName: nameof(Children),
                returnType: typeof(IEnumerable),
                declaringType: typeof(StackLayout),
                defaultValue: default(IEnumerable),
                propertyChanged: OnChildrenChanged);


        /// <summary>
        /// Hides Grid.Children, so the handler casts to Grid to reach the real layout children.
        /// </summary>
        public IEnumerable Children
        {
            get => (IEnumerable) GetValue(ChildrenProperty);
            set => SetValue(ChildrenProperty, value);
        }

        static async void OnChildrenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is GridPrincipal && newValue is IEnumerable)
            {
                var source = (IEnumerable) newValue;
                var stackLayout = (GridPrincipal)bindable;

                ((Grid)stackLayout).Children.Clear();
                // Clearing the rows first keeps row indices in step with item order, because
                // SetupGrid puts each control in the last row.
                stackLayout.RowDefinitions.Clear();
                stackLayout.ColumnDefinitions.Clear();

                if (source != null)
                {
                    // Each item is cast to Control, so an item of another type throws
                    // InvalidCastException.
                    foreach (Control t in source)
                    {
                        t.ConfigureEssentialSettings();
                        SetupGrid(stackLayout, t);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one row and three equal columns per control, then places it in column 0 of the row
        /// it added.
        /// </summary>
        private static void SetupGrid(GridPrincipal grid, Control control)
        {
            // Row height and all column widths parse the same AppStrings.GridDefinitionLength()
            // string.
            RowDefinition rowDefinition = new RowDefinition
            {
                Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(AppStrings.GridDefinitionLength())
            };
            grid.RowDefinitions.Add(rowDefinition);

            ColumnDefinition columnDefinition = new ColumnDefinition
            {
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(AppStrings.GridDefinitionLength()),
            };
            grid.ColumnDefinitions.Add(columnDefinition);
            columnDefinition = new ColumnDefinition
            {
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(AppStrings.GridDefinitionLength()),
            };
            grid.ColumnDefinitions.Add(columnDefinition);
            columnDefinition = new ColumnDefinition
            {
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(AppStrings.GridDefinitionLength()),
            };
            // For the third item, the row count reaches 3, the control lands in row 2 and the
            // column count reaches 9.
            grid.ColumnDefinitions.Add(columnDefinition);

            ((Grid)grid).Children.Add(control, 0, grid.RowDefinitions.Count - 1);     
        }
    }
}
