/*
 * Navigation by Common.PageName: set the main page, push normally or modally with an optional
 * param and showTitle defaulting to true, or pop a page, a modal or to root.
 */
using System.Threading.Tasks;

namespace commerce.ViewModels.Services
{
    internal interface INavigationService
    {
        Task SetMainPageAsync(Common.PageName pageName, object param = null, bool showTitle = true);
        Task PushAsync       (Common.PageName pageName, object param = null, bool showTitle = true);
        Task PushModalAsync  (Common.PageName pageName, object param = null, bool showTitle = true);

        Task PopAsync();
        Task PopModalAsync();

        Task PopToRootAsync();
    }
}
