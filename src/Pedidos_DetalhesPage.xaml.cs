/*
 * Builds a details page entirely in code as a grouped table of text cells. Each cell's label goes
 * through the translation markup extension, and its detail text is bound to a path on the page's
 * binding context. Most cells show or hide according to one index into a boolean-array setting.
 */
using commerce.Controls;
using commerce.Controls.Xaml;
using System;
using commerce.Services;
using commerce.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
	public partial class Pedidos_DetalhesPage : BasePage
    {
		/// <summary>
		/// The page has no XAML; InitializeComponent below builds the layout in code.
		/// </summary>
		public Pedidos_DetalhesPage ()
		{
			InitializeComponent ();
		}

        private void InitializeComponent()
        {
            Title = Translate(aka.bje.t());
            Icon = aka.bje.au();

            var notesLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
            notesLabel.SetBinding(Label.TextProperty, new Binding(aka.bje.be()));

            var notesLayout = new StackLayout { Padding = new Thickness(10d) };
            notesLayout.Children.Add(notesLabel);

            var notesCell = new Controls.ViewCell
            {
                IsVisible = IsFieldVisible(12),
                View = notesLayout
            };

            var deliveryCell = new TextDetailViewCell { Text = Translate(aka.bje.PG()) };
            deliveryCell.SetBinding(TextCell.DetailProperty, new Binding(aka.bje.Pg()));
            deliveryCell.SetBinding(TextDetailViewCell.IsVisibleProperty, new Binding(aka.bje.PH()));

            var paymentCell = new TextDetailViewCell { Text = Translate(aka.bje.BB()) };
            paymentCell.SetBinding(TextCell.DetailProperty, new Binding(aka.bje.Pc()));
            paymentCell.IsVisible = (bool)((IMarkupExtension)new Config
            {
                Parametro = aka.bje.jN(),
                Tipo = Config.ConfigReturnType.Boolean
            }).ProvideValue(null);

            var tableView = new Controls.TableView
            {
                HasUnevenRows = true,
                Root = new TableRoot
                {
                    new TableSection(Translate(aka.bje.oV()))
                    {
                        DetailCell(aka.bje.av(), aka.bje.aW(), 0),
                        DetailCell(aka.bje.df(), aka.bje.hv(), 2, aka.bje.nS()),
                        DetailCell(aka.bje.oW(), aka.bje.ow(), 32)
                    },
                    new TableSection(Translate(aka.bje.aq()))
                    {
                        DetailCell(aka.bje.av(), aka.bje.oX(), 25),
                        DetailCell(aka.bje.aY(), aka.bje.ox(), 1),
                        DetailCell(aka.bje.oY(), aka.bje.oy(), 26),
                        DetailCell(aka.bje.oZ(), aka.bje.oz(), 36),
                        DetailCell(aka.bje.PA(), aka.bje.Pa(), 30),
                        DetailCell(aka.bje.PB(), aka.bje.Pb(), 33),
                        DetailCell(aka.bje.BC(), aka.bje.PC(), 31)
                    },
                    new TableSection(Translate(aka.bje.BB()))
                    {
                        paymentCell
                    },
                    new TableSection(Translate(aka.bje.PD()))
                    {
                        DetailCell(aka.bje.Pd(), aka.bje.PE(), 3, aka.bje.nS()),
                        DetailCell(aka.bje.az(), aka.bje.Pe(), 4),
                        DetailCell(aka.bje.PF(), aka.bje.Pf(), 5),
                        deliveryCell,
                        DetailCell(aka.bje.Ph(), aka.bje.PI(), 7),
                        DetailCell(aka.bje.Pi(), aka.bje.PJ(), 28),
                        DetailCell(aka.bje.Pj(), aka.bje.HL(), 8, aka.bje.aK()),
                        DetailCell(aka.bje.BP(), aka.bje.Bp(), 9, aka.bje.aK()),
                        DetailCell(aka.bje.gE(), aka.bje.PK(), 10, aka.bje.aK()),
                        DetailCell(aka.bje.Pk(), aka.bje.PL(), 34, aka.bje.aK()),
                        DetailCell(aka.bje.Pl(), aka.bje.PM(), 35, aka.bje.aK()),
                        DetailCell(aka.bje.Pm(), aka.bje.PN(), 11, aka.bje.aK()),
                        DetailCell(aka.bje.Pn(), aka.bje.Ht(), 27, aka.bje.aK())
                    },
                    new TableSection(Translate(aka.bje.PO()))
                    {
                        DetailCell(aka.bje.ac(), aka.bje.Po(), 13),
                        DetailCell(aka.bje.ah(), aka.bje.PP(), 14)
                    },
                    new TableSection(Translate(aka.bje.Pp()))
                    {
                        DetailCell(aka.bje.df(), aka.bje.PQ(), 15, aka.bje.nS()),
                        DetailCell(aka.bje.Pq(), aka.bje.PQ(), 16, aka.bje.PR()),
                        DetailCell(aka.bje.Pr(), aka.bje.PS(), 17),
                        DetailCell(aka.bje.Ps(), aka.bje.PT(), 18),
                        DetailCell(aka.bje.PA(), aka.bje.Pt(), 19),
                        DetailCell(aka.bje.PB(), aka.bje.PU(), 20),
                        DetailCell(aka.bje.io(), aka.bje.Pu(), 21),
                        DetailCell(aka.bje.aH(), aka.bje.PV(), 22),
                        DetailCell(aka.bje.ef(), aka.bje.Pv(), 23),
                        DetailCell(aka.bje.PW(), aka.bje.Pw(), 24)
                    },
                    new TableSection(Translate(aka.bje.bE()))
                    {
                        notesCell
                    }
                }
            };

            Content = tableView;
        }

        private static TextDetailViewCell DetailCell(string textKey, string path, int configIndex, string format = null)
        {
            var cell = new TextDetailViewCell { Text = Translate(textKey) };
            // Most cells pass no format, so the bound value is shown as is.
            cell.SetBinding(TextCell.DetailProperty, new Binding(path, stringFormat: format));
            cell.IsVisible = IsFieldVisible(configIndex);
            return cell;
        }

        private static string Translate(string key)
        {
            // The null service provider is passed because the extension is called directly from
            // code, not from XAML.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Reads the entry at the given index from a boolean-array setting through the Config
        /// markup extension.
        /// </summary>
        private static bool IsFieldVisible(int index)
        {
            return (bool)((IMarkupExtension)new Config
            {
                Parametro = aka.bje.ov(),
                Tipo = Config.ConfigReturnType.BooleanArray,
                Indice = index
            }).ProvideValue(null);
        }
    }
}
