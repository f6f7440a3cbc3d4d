using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using commerce.Controls;
using commerce.DB;
using commerce.Util;
using Nextdata.Extensions;
using Xamarin.Forms;
using Xunit;

namespace commerce.Tests
{
    public class LowerLayersTests : IClassFixture<DatabaseFixture>
    {
        class Item
        {
            public string NOME { get; set; }
        }

        [Fact]
        public void XScrollView_shows_each_item_and_runs_the_selected_command_with_the_tapped_one()
        {
            Forms.Init();
            var itens = new ObservableCollection<Item> { new Item { NOME = "A" }, new Item { NOME = "B" } };
            object tocado = null;
            var faixa = new XScrollView
            {
                ListOrientation = StackOrientation.Horizontal,
                ItemTemplate = new DataTemplate(() => { var l = new Label(); l.SetBinding(Label.TextProperty, "NOME"); return l; }),
                ItemsSource = itens,
                SelectedCommand = new Command(o => tocado = o),
            };
            var stack = (StackLayout)faixa.Content;
            Assert.Equal(ScrollOrientation.Horizontal, faixa.Orientation);
            Assert.Equal(new[] { "A", "B" }, stack.Children.Select(v => ((Label)v).Text));

            itens.Add(new Item { NOME = "C" });
            var c = stack.Children[2];
            ((TapGestureRecognizer)c.GestureRecognizers[0]).SendTapped(c);
            Assert.Same(itens[2], tocado);
        }

        [Fact]
        public void MultiView_layouts_resolve_by_name_and_show_the_product_fields()
        {
            Forms.Init();
            Func<string, object> cria = n => Activator.CreateInstance(typeof(Database).Assembly.GetType(commerce.Resources.Layout.ListaProduto.Type_Base + n));
            Assert.IsAssignableFrom<Controls.ListView>(cria("Lista"));
            Assert.IsAssignableFrom<Controls.ListView>(cria("Cartao"));
            var grade = Assert.IsAssignableFrom<GridView>(cria("Grade"));
            grade.ItemsSource = new[] { new Item { NOME = "Parafuso" } };
            var tile = (StackLayout)((Grid)grade.Content).Children.Single();
            Assert.Contains(tile.Children.OfType<Label>(), l => l.Text == "Parafuso");
        }

        [Fact]
        public void An_operation_key_is_refused_and_a_used_one_is_reported_as_used()
        {
            Assert.Equal(1, commerce.Util.Util.validaChaveDeOperacao(4711, 2).Result);
            commerce.Util.Util.utilizaChaveDeOperacao(4711);
            Assert.Equal(4, commerce.Util.Util.validaChaveDeOperacao(4711, 2).Result);
            Assert.Equal(4711.ToGuid(), Database.GetConnection().Query<CHAVELIB>("SELECT * FROM CHAVELIB WHERE DATA >= ?", DateTime.Today).Single().CHAVE);
        }

        [Fact]
        public void Order_mail_envelopes_tell_the_seller_copy_and_an_unreachable_service_gives_no_reply()
        {
            var corpo = XElement.Parse(commerce.Util.Util.envelope2("t<1>", "u", 5.ToGuid(), "a@b.c")).Descendants("EnviarEmailPedido").Single();
            Assert.Equal("t<1>", (string)corpo.Element("tenant"));
            Assert.True((bool)corpo.Element("copiaVendedor"));
            Assert.False((bool)XElement.Parse(commerce.Util.Util.envelope1("t", "u", Guid.Empty, "a@b.c")).Descendants("copiaVendedor").Single());
            Assert.Null(commerce.Util.Util.chamaWebService("http://127.0.0.1:1/ws", "<x/>").Result);
        }
    }
}
