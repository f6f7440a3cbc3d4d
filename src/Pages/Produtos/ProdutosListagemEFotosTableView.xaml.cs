/*
 * Sets this product list's fixed row height from the terminal's field-visibility settings, and
 * triggers a periodic garbage collection as cells scroll away. GetRowHeight runs once, at
 * construction. It measures sample labels with the TextMeter service, one per visible line group.
 * It then adds those heights, raising the total to a minimum.
 */
using System;
using commerce.Controls;
using commerce.Helpers;
using commerce.Util;
using commerce.Terminal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ListView = Xamarin.Forms.ListView;

namespace commerce.Pages.Produtos
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProdutosListagemEFotosTableView : ListView
	{
		/// <summary>
		/// Counts disappearing cells since the last forced collection.
		/// </summary>
		private int i;

		/// <summary>
		/// Cells are recycled, so every row shares the single RowHeight computed here.
		/// </summary>
		public ProdutosListagemEFotosTableView() : base(ListViewCachingStrategy.RecycleElement)
		{
			InitializeComponent();
			GetRowHeight();
        }

		/// <summary>
		/// Every 50th disappearing cell forces a generation-1 collection and resets the count:
		/// after 50 events i is 50, 50 % 50 is 0, so it collects and i becomes 0.
		/// </summary>
		private void ViewCell_Disappearing(object sender, System.EventArgs e)
        {
            i++;
            if (i % 50 == 0)
            {
                System.GC.Collect(1);
                i = 0;
            }
        }

		private void GetRowHeight()
        {
			int Spacing = (int) new StackLayout().Spacing;
			int result = 0;

			// Flags are read by position up to index 6, so the array must have at least seven
			// entries whenever those checks are reached.
			var dados = TerminalParams.Instance.getBooleanArray(K.Configs.produtos_registros_campos);

			// Fields 0 and 3 share one small-font line, measured once if either is enabled.
			if ( dados[0] || dados[3])
            {
				Label lblNumItem = new Label
				{
					Text = String.Join(String.Join(K.se("KzDp"), K.se("Uvhh"), K.se("Pg")), K.se("LzR6Rzk2MyNLS0tLTQpLS0pKSIhKIUJISkgvbi1TMTIzNDU2Nzg5Mzk2R3h4eC0tLyotTygqLS8uKF4t")),
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
				}; result += Spacing + (int)Xamarin.Forms.DependencyService.Get<TextMeter>().MeasureTextSize(
					lblNumItem.Text, 4000, lblNumItem.FontSize, lblNumItem.FontFamily).Height;
			}

			if ( dados[1])
            {
				Label lblNomeProduto = new Label
				{
					Text = String.Join(String.Join(K.se("KzDp"), K.se("Uvhh"), K.se("Pg")), K.se("LzR6Rzk2MyNLS0tLTQpLS0pKSIhKIUJISkgvbi1TMTIzNDU2Nzg5Mzk2R3h4eC0tLyotTygqLS8uKF4t")),

					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
					FontAttributes = FontAttributes.Bold
				}; result += Spacing + (int)Xamarin.Forms.DependencyService.Get<TextMeter>().MeasureTextSize(
					lblNomeProduto.Text, 4000, lblNomeProduto.FontSize, lblNomeProduto.FontFamily).Height;
            }

			// Unlike the other lines, this one adds no StackLayout spacing to its measured height.
			if ( dados[2] || dados[5] || dados[6])
            {
				Label lblGradeCor = new Label
				{
					Text = String.Join(String.Join(K.se("KzDp"), K.se("Uvhh"), K.se("Pg")), K.se("LzR6Rzk2MyNLS0tLTQpLS0pKSIhKIUJISkgvbi1TMTIzNDU2Nzg5Mzk2R3h4eC0tLyotTygqLS8uKF4t")),
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
				}; result += (int)Xamarin.Forms.DependencyService.Get<TextMeter>().MeasureTextSize(
					lblGradeCor.Text, 4000, lblGradeCor.FontSize, lblGradeCor.FontFamily).Height;
            }

			// The price line is measured from the format string applied to 0.
			if ( dados[4])
            {
				Label lblValorVenda = new Label
				{
					Text = String.Format(K.se("LTA4My5PPik="), 0),
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
				}; result += Spacing + (int)Xamarin.Forms.DependencyService.Get<TextMeter>().MeasureTextSize(
					lblValorVenda.Text, 4000, lblValorVenda.FontSize, lblValorVenda.FontFamily).Height;
			}

			int defaultrowheight = 94;
			// With only field 1 visible, say 30 high plus the default spacing of 6, result is 36
			// and RowHeight becomes 94.
			RowHeight = result < defaultrowheight ? defaultrowheight : result;
        }
	}

	/// <summary>
	/// Keys of the list, and its hidden strings: se(text) reads the cache slot of an encoded
	/// literal. The cache is never filled (hidden strings stay hidden), so it fails at run time as
	/// aka.bje does.
	/// </summary>
	static class K
	{
		/// <summary>
		/// The key string equals the constant's own name.
		/// </summary>
		internal static class Configs { internal const string produtos_registros_campos = nameof(produtos_registros_campos); }
		static System.Collections.Generic.Dictionary<string, string> eqy;
		internal static string se(string s) => eqy[s];
	}
}
