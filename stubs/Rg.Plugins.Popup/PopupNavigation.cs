// Stand-in for Rg.Plugins.Popup (not served here): the stack of open popups. Pushing and popping
// run on the UI thread, place the page under the Application and run its animation hooks.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> stack = new List<PopupPage>();

        /// <summary>
        /// Open popups, the top one last.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                page.Parent = Application.Current;
                stack.Add(page);
                page.SendAppearing();
                if (animate)
                {
                    page.OnAppearingAnimationBegin();
                    await page.OnAppearingAnimationEndAsync();
                }
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                while (stack.Count > 0)
                {
                    var page = stack[stack.Count - 1];
                    if (animate)
                    {
                        await page.OnDisappearingAnimationBeginAsync();
                    }
                    stack.Remove(page);
                    page.SendDisappearing();
                    page.Parent = null;
                }
            });
        }
    }
}
