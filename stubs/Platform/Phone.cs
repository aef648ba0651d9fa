// Stand-in for the phone platform (the Android renderers and the device), which cannot run here:
// it sets Xamarin.Forms' platform services, runs the main-thread loop, creates the real App, lays
// its pages out at a phone's screen size, prints the screen as text and turns commands into taps,
// scrolls and Back. The start command and the tests both run the app through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FFImageLoading.Forms;
using HDWallpaper.Dependencies;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HDWallpaper.Platform
{
    public static class Phone
    {
        public const double ScreenWidth = 360;
        public const double ScreenHeight = 640;

        private static readonly List<View> tappables = new List<View>();

        public static UiThread Ui { get; private set; }

        /// <summary>
        /// The page on top: the last open popup, else the navigation's current page.
        /// </summary>
        public static Page Top => PopupNavigation.Instance.PopupStack.LastOrDefault()
            ?? ((NavigationPage)Application.Current.MainPage).CurrentPage;

        /// <summary>
        /// Sets up the platform and the device services, once for the process.
        /// </summary>
        public static void Start()
        {
            if (Ui != null)
            {
                return;
            }
            Ui = new UiThread { Idle = Refresh };
            Device.PlatformServices = new PlatformServices(Ui);
            Device.Info = new ScreenInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IToast, Toast>();
            DependencyService.Register<IDownloadService, DownloadService>();
            DependencyService.Register<IWallpaper, WallpaperService>();
            App.ScreenWidth = ScreenWidth;
        }

        /// <summary>
        /// Starts the real App on the UI thread, as the platform does when the app is opened.
        /// </summary>
        public static App Launch()
        {
            Start();
            return Ui.Invoke(() =>
            {
                var app = new App();
                Application.Current = app;
                Refresh();
                return app;
            });
        }

        /// <summary>
        /// What a renderer does each frame: every view on screen is live and laid out.
        /// </summary>
        private static void Refresh()
        {
            if (Application.Current?.MainPage == null)
            {
                return;
            }
            var roots = new Page[] { Application.Current.MainPage }.Concat(PopupNavigation.Instance.PopupStack);
            foreach (var page in roots.ToList())
            {
                foreach (var visual in page.Descendants().OfType<VisualElement>())
                {
                    visual.IsPlatformEnabled = true;
                }
                page.IsPlatformEnabled = true;
                page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
            }
        }

        /// <summary>
        /// The top page as text, one line a view; what can be tapped is numbered for Tap.
        /// </summary>
        public static string Screen()
        {
            return Ui.Invoke(() =>
            {
                tappables.Clear();
                var page = Top;
                var screen = new StringBuilder($"== {page.Title ?? page.GetType().Name}\n");
                Print(page, screen);
                return screen.ToString();
            });
        }

        private static void Print(Element element, StringBuilder screen)
        {
            var visual = element as VisualElement;
            if (visual != null && !visual.IsVisible)
            {
                return;
            }
            var line = Describe(element);
            if (element is View view && (view is Button || view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
            {
                tappables.Add(view);
                line = $"[{tappables.Count}] {line ?? "tap area:"}";
            }
            if (line != null)
            {
                screen.AppendLine(visual.Opacity == 0 ? line + " (hidden)" : line);
            }
            foreach (var child in element.LogicalChildren)
            {
                Print(child, screen);
            }
        }

        private static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    return "label: " + label.Text;
                case Button button:
                    return "button: " + button.Text;
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "(loading...)" : null;
                case CachedImage cached:
                    return $"image: {Name(cached.Source)}, showing {Name(cached.Shown)}";
                case Image image:
                    return "image: " + Name(image.Source);
            }
            return null;
        }

        private static string Name(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return File.Exists(Path.Combine(AppContext.BaseDirectory, file.File)) ? file.File : file.File + " (missing)";
                case UriImageSource uri:
                    return uri.Uri.ToString();
            }
            return "nothing";
        }

        /// <summary>
        /// Taps the view numbered n on the last printed screen.
        /// </summary>
        public static void Tap(int n)
        {
            if (n < 1 || n > tappables.Count)
            {
                Console.WriteLine($"nothing numbered {n} on the screen");
                return;
            }
            Tap(tappables[n - 1]);
        }

        public static void Tap(View view)
        {
            Ui.Invoke(() =>
            {
                if (view is Button button)
                {
                    button.SendClicked();
                }
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    tap.SendTapped(view);
                }
            });
        }

        /// <summary>
        /// Scrolls the top page's ScrollView to y, by default to its end.
        /// </summary>
        public static void Scroll(double? y = null)
        {
            Ui.Invoke(() =>
            {
                var scroll = Top.Descendants().OfType<ScrollView>().First();
                ((IScrollViewController)scroll).SetScrolledPosition(0, y ?? scroll.ContentSize.Height - scroll.Height);
            });
        }

        /// <summary>
        /// The device's Back key; returns whether the app handled it.
        /// </summary>
        public static bool Back() => Ui.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());
    }
}
