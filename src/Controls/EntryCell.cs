/*
 * Extends the Xamarin.Forms EntryCell with a bindable boolean IsVisible property, default true and
 * two-way, stored through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace commerce.Controls{
	public class EntryCell : Xamarin.Forms.EntryCell {
		public static BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible),typeof(bool),typeof(TextDetailViewCell),true,BindingMode.TwoWay);
		public bool IsVisible{
			get { return (bool)GetValue (IsVisibleProperty); }
			set { SetValue (IsVisibleProperty, value); }
		}
		public EntryCell () {
		}
	}
}
