/*
 * Declares an empty NoBorderEffect class with no members and no base type.
 */
using Xamarin.Forms;

namespace commerce.Controls.Effects
{
    public class NoBorderEffect
    {
    }
}
