/*
 * A toolbar item with two one-way bindable flags, IsVisible defaulting to true and IsLeftItem
 * defaulting to false, whose property names come from Constants; the class stores both but acts on
 * neither itself.
 */
using Xamarin.Forms;
using commerce.Util;

namespace commerce.Controls
{
	public class ToolbarItem : Xamarin.Forms.ToolbarItem
	{
		public static BindableProperty IsVisibleProperty = BindableProperty.Create(Constants.ISVISIBLE, typeof(bool), typeof(ToolbarItem), true, BindingMode.OneWay, propertyChanged: null);

		public static BindableProperty IsLeftItemProperty = BindableProperty.Create(Constants.ISLEFT, typeof(bool), typeof(ToolbarItem), false, BindingMode.OneWay, null, null);

		public bool IsVisible
		{
			get { return (bool)GetValue(IsVisibleProperty); }
			set { SetValue(IsVisibleProperty, value); }
		}

		public bool IsLeftItem
		{
			get { return (bool)GetValue(IsLeftItemProperty); }
			set { SetValue(IsLeftItemProperty, value); }
		}
	}
}
