/*
 * Subclasses SwitchCell without adding members, so it behaves just like one.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class CheckBoxCell : SwitchCell
    {
        public CheckBoxCell()
        {
        }
    }
}
