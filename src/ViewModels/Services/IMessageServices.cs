/*
 * Dialog calls whose signatures match the Xamarin.Forms Page methods of the same names. On Page,
 * DisplayActionSheet yields the pressed button's text and the two-button DisplayAlert yields true
 * when accept is pressed.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace commerce.ViewModels.Services
{
    internal interface IMessageServices
    {
        /// <summary>
        /// buttons is params, so callers list the options inline or pass an array.
        /// </summary>
        Task<string> DisplayActionSheet(string             title,
                                        string             cancel,
                                        string             destruction,
                                        params string[]    buttons);

        Task DisplayAlert(string title,
                          string message,
                          string cancel);

        Task<bool> DisplayAlert(string title,
                                string message,
                                string accept,
                                string cancel);
    }
}
