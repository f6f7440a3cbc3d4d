/*
 * Subclasses the Xamarin.Forms Button without adding any behavior.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class Button : Xamarin.Forms.Button
    {
        public Button()
        {
        }

    }
}
