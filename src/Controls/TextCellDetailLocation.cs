/*
 * Two placement options; Below is the default value 0.
 */
namespace commerce.Controls
{
	public enum TextCellDetailLocation
	{
		Below,
		Right
	}
}
