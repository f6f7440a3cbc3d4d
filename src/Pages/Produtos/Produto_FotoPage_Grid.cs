/*
 * Renders a list of objects as a table of white labels in a grid. The first row is a header
 * holding the title, followed by one row per item and one column per readable public instance
 * property. The column count comes from the first item's runtime type, filtered by IsColumn. Each
 * assignment to ItemsSource rebuilds the whole layout.
 */
using aka;
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace commerce.Pages.Produtos
{
    public class Produto_FotoPage_Grid : Grid
    {
        public string Titulo { get; set; }

        public Produto_FotoPage_Grid()
        {
            BackgroundColor = Color.Gray;
            RowSpacing = 4;
            ColumnSpacing = 4;
            Opacity = 0.7;
            Padding = new Thickness(5, 5);
        }

        /// <summary>
        /// GetRuntimeProperties also returns non-public, static and indexer properties, so only
        /// public instance getters with no index parameters count as columns.
        /// </summary>
        private static bool IsColumn(PropertyInfo p)
        {
            return p.GetMethod != null && p.GetMethod.IsPublic && !p.GetMethod.IsStatic && p.GetIndexParameters().Length == 0;
        }

        /// <summary>
        /// Write-only: each assignment clears all children and definitions before rebuilding, so
        /// repeated sets never pile up rows. Titulo is read during the set, so it must be assigned
        /// first to show in the header.
        /// </summary>
        public IList ItemsSource
        {
            set
            {
                Children.Clear();
                RowDefinitions.Clear();
                ColumnDefinitions.Clear();

                if (value != null && value.Count > 0)
                {
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    foreach (var glProp in value[0].GetType().GetRuntimeProperties().Where(IsColumn))
                    {
                        ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    }
                    Label lbl = new Label { Text = bje.gz() + Titulo, TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };
                    // The header spans every property column: with 3 qualifying properties it
                    // covers columns 0 to 2 of row 0.
                    Children.Add(lbl, 0, ColumnDefinitions.Count, 0, 1);
                }
                else
                {
                    // A null or empty list still gets the header, alone in a single cell.
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    Label lbl = new Label { Text = bje.gz() + Titulo, TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };
                    Children.Add(lbl, 0, 0);
                }
                if (value != null && value.Count > 0)
                {
                    // Data rows start at 1 because row 0 holds the header, so 5 items fill rows 1
                    // to 5.
                    int RowDefinitions_count = 1;
                    foreach (var iColl in value)
                    {
                        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        int ColumnDefinitions_count = 0;
                        foreach (var glProp in iColl.GetType().GetRuntimeProperties().Where(IsColumn))
                        {
                            var lColValue = glProp.GetValue(iColl);
                            // Convert.ToString turns a null property value into an empty string,
                            // which leaves a blank cell.
                            var lbl = new Label { Text = Convert.ToString(lColValue), TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };
                            // Only boxed double values are right-aligned; other numeric types keep
                            // the default alignment.
                            if (lColValue is double)
                            {
                                lbl.HorizontalTextAlignment = TextAlignment.End;
                            }
                            Children.Add(lbl, ColumnDefinitions_count, RowDefinitions_count);
                            ColumnDefinitions_count++;
                        }
                        RowDefinitions_count++;
                    }
                }
            }
        }
    }
}
