/*
 * Builds the page in code: a bound list whose rows pair a label with a switch whose visibility
 * binds to the page.
 */
using Xamarin.Forms;

using commerce.Controls;
using ListView = Xamarin.Forms.ListView;
using ViewCell = Xamarin.Forms.ViewCell;

namespace commerce.Pages.Clientes.Pendentes
{
	public class ClienteEdit_MarcasPage : BasePage
	{
		public ClienteEdit_MarcasPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Title = aka.bje.za();
			SetValue(Page.IconProperty, new FileImageSourceConverter().ConvertFromInvariantString(aka.bje.aAm()));
			this.SetBinding(VisualElement.IsVisibleProperty, aka.bje.dr());

			var listView = new ListView();
			listView.SetBinding(ListView.ItemsSourceProperty, aka.bje.aAN());
			listView.ItemTemplate = new DataTemplate(() =>
			{
				var label = new Label();
				label.SetBinding(Label.TextProperty, aka.bje.dj());
				label.SetValue(Label.XAlignProperty, new TextAlignmentConverter().ConvertFromInvariantString(aka.bje.bm()));
				label.HorizontalOptions = LayoutOptions.FillAndExpand;

				var toggle = new Switch();
				toggle.SetBinding(Switch.IsToggledProperty, aka.bje.Hd());
				toggle.SetBinding(VisualElement.IsVisibleProperty, new Binding(aka.bje.acZ(), source: this));

				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(10)
				};
				layout.Children.Add(label);
				layout.Children.Add(toggle);

				return new ViewCell { View = layout };
			});

			Content = listView;
		}
	}
}
