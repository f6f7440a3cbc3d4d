/*
 * Measures text and entry sizes for a width and font size; fontName defaults to null.
 */
using commerce.Controls;
using Xamarin.Forms;

namespace commerce.Helpers
{
	public interface TextMeter
	{
		Size MeasureTextSize(string text, double width, double fontSize, string fontName = null);
		Size MeasureEntrySize(string text, double width, double fontSize, string fontName = null);
	}
}
