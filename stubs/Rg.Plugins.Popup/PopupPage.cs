// Stand-in for Rg.Plugins.Popup (not served here): a page shown above the navigation stack,
// with the animation hooks that PopupNavigation runs as it opens and closes.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool IsAnimationEnabled { get; set; } = true;

        public ScaleAnimation Animation { get; set; }

        protected internal virtual void OnAppearingAnimationBegin()
        {
        }

        protected internal virtual Task OnAppearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        protected internal virtual Task OnDisappearingAnimationBeginAsync()
        {
            return Task.CompletedTask;
        }
    }
}
