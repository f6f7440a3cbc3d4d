/*
 * A RoutingEffect whose constructor passes aka.bje.nj() to the base constructor.
 */
using Xamarin.Forms;
using A;
namespace commerce.Controls.Effects
{
    public class NumericKeyboardEffect:RoutingEffect
    {
        public  NumericKeyboardEffect():base(aka.bje.nj())
        {
        }
    }
}
