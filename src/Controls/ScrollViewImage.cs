/*
 * A view that only carries a bindable Image source, one-way with a null default, and declares no
 * drawing or layout of its own.
 */
using Xamarin.Forms;
using commerce.Util;

namespace commerce.Controls
{
	public class ScrollViewImage : View
	{
		public ImageSource _img;

		public static readonly BindableProperty ImageProperty = BindableProperty.Create(Constants.IMAGE, typeof(ImageSource), typeof(ScrollViewImage), null, BindingMode.OneWay, null, null);

		public ScrollViewImage() { }

		public ImageSource Image
		{
			get
			{
				return (ImageSource)this.GetValue(ScrollViewImage.ImageProperty);
			}
			set
			{
				this.SetValue(ScrollViewImage.ImageProperty, value);
			}
		}
	}
}
