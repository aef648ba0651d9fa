/*
 * Shows one wallpaper result in a popup and lets the user like or unlike it through
 * DBManager<WallpaperLike>, share its full URL, download the raw image, or set the full image as
 * the device wallpaper. The constructor looks up the stored like to pick the heart icon and loads
 * the regular-size image. The appearing animation hides the action buttons; the set-wallpaper
 * button then grows in at animation end, and the other three grow in after the image loads.
 * Download results arrive through the platform IDownloadService event and are shown as toasts, and
 * closing pops every popup and clears App.IsPopupOpen.
 */
using HDWallpaperDB;
using HDWallpaper.Dependencies;
using Plugin.Share; 
using Plugin.Share.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HDWallpaper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WallpaperPagePopup : PopupPage
    {
        /// <summary>
        /// The result being shown: its urls give the regular image for display, the full image for
        /// setting and sharing, and the raw image for download, and its fields are copied into the
        /// like record.
        /// </summary>
        public Result Wallpaper { get; set; }
        public WallpaperPagePopup(Result wall)
        {
            InitializeComponent();
            this.Wallpaper = wall;
            // A stored row with this id means the wallpaper was liked earlier, and the chosen icon
            // file name is what BtnLikeDisLike_Tapped later reads back as the like state.
            var storedLike = DBManager<WallpaperLike>.Instance.GetById(wall.id);
            btnLikeDisLike.Source = storedLike == null ? "disLike.png" : "like.png"; 

            WallpaperImage.Source = new System.Uri(this.Wallpaper.urls.regular);
            // For example, a ScreenWidth of 400 requests an image width of 358.
            WallpaperImage.WidthRequest = App.ScreenWidth-42; 
        }

        // The handler is attached to the shared download service while the popup shows, and
        // removed when it goes, so closed popups neither toast nor stay alive.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IDownloadService>().DownloadCompleted += WallpaperPagePopup_DownloadCompleted;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IDownloadService>().DownloadCompleted -= WallpaperPagePopup_DownloadCompleted;
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();

            // Setting -1 returns the frame to automatic sizing, undoing any fixed height left by
            // the hide animation, which sets HeightRequest directly.
            FrameContainer.HeightRequest = -1;

            if (!IsAnimationEnabled)
            {
                CloseImage.Rotation = 0;
                CloseImage.Scale = 1;
                CloseImage.Opacity = 1;
                SetWallpaperButton.Scale = 1;
                SetWallpaperButton.Opacity = 1;
            }
            else
            {
                CloseImage.Rotation = 0;
                CloseImage.Scale = 1;
                CloseImage.Opacity = 1;

                // The buttons start at 30% size and fully transparent so they can grow in later:
                // this one in OnAppearingAnimationEndAsync, the other three in
                // WallpaperImage_Success.
                SetWallpaperButton.Scale = 0.3;
                SetWallpaperButton.Opacity = 0;

                btnSharing.Scale = 0.3;
                btnSharing.Opacity = 0;

                btnDownload.Scale = 0.3;
                btnDownload.Opacity = 0;

                btnLikeDisLike.Scale = 0.3;
                btnLikeDisLike.Opacity = 0;
            }
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            if (!IsAnimationEnabled)
                return;

            await Task.WhenAll(
                SetWallpaperButton.ScaleTo(1, 250),
                SetWallpaperButton.FadeTo(1, 250));
        }

        protected override async Task OnDisappearingAnimationBeginAsync()
        {
            if (!IsAnimationEnabled)
                return;

            // Animate reports completion only through a callback, so this source lets the method
            // await it and keep the popup on screen until the shrink ends.
            var taskSource = new TaskCompletionSource<bool>();
            double currentHeight = FrameContainer.Height;

            await Task.WhenAll(
                SetWallpaperButton.FadeTo(0, 250),
                btnSharing.FadeTo(0, 250),
                btnLikeDisLike.FadeTo(0, 250),
                btnDownload.FadeTo(0, 250)
                );  

            // Steps HeightRequest from the current height down to the image height plus 33, at 16
            // ms per frame over 250 ms. The finish callback waits a further 300 ms before
            // completing the task.
            FrameContainer.Animate("HideAnimation", d =>
            {
                FrameContainer.HeightRequest = d;
            }, currentHeight, (WallpaperImage.Height+33), 16, 250, null, async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });

            await taskSource.Task;
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Clears the open flag before popping, so it is already false while the pop is awaited.
        /// </summary>
        private async void CloseAllPopup()
        {
            App.IsPopupOpen = false;
            await PopupNavigation.Instance.PopAllAsync();
        }

        private async void SetWallpaper_Clicked(object sender, EventArgs e)
        {
            Loader.IsRunning = true;
            Loader.IsVisible = true;

            // Fetching the full image and setting the wallpaper run off the UI thread, so the
            // loader stays responsive. On a failure the loader hides and the popup stays open.
            try
            {
                await Task.Run(() =>
                {
                    // The full-size image is fetched as a stream and handed to the platform
                    // IWallpaper service inside the same background task, so a failure in either
                    // step reaches the catch.
                    Stream stream = ServiceHandler.GetStreamFromUrl(Wallpaper.urls.full);
                    DependencyService.Get<IWallpaper>().SetWallpaper(stream);
                });
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex);
                Loader.IsRunning = false;
                Loader.IsVisible = false;
                return;
            }

            // After a success the loader stays visible for 3 more seconds, then the popups close
            // the same way CloseAllPopup closes them.
            await Task.Delay(3000);
            Loader.IsRunning = false;
            Loader.IsVisible = false;
            App.IsPopupOpen = false;
             await PopupNavigation.Instance.PopAllAsync();
        }

        /// <summary>
        /// Runs when the cached image has loaded. After a 2-second pause it scales and fades the
        /// share, like and download buttons from their hidden state up to full size and opacity.
        /// </summary>
        private async void WallpaperImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            await Task.Delay(2000);

            await Task.WhenAll(
                btnSharing.ScaleTo(1, 250),
                btnSharing.FadeTo(1, 250),
                btnLikeDisLike.ScaleTo(1, 250),
                btnLikeDisLike.FadeTo(1, 250),
               btnDownload.ScaleTo(1, 250),
                btnDownload.FadeTo(1, 250));
        }

        private void BtnLikeDisLike_Tapped(object sender, EventArgs e)
        {
            // The like state is read from the icon. A file image source prints as "File:
            // like.png", so a liked wallpaper flips to disLike.png and anything else flips to
            // like.png. The new name then decides between insert and delete.
            var imageName = btnLikeDisLike.Source.ToString() == "File: like.png" ? "disLike.png" : "like.png";
            btnLikeDisLike.Source = imageName;

            try
            {
                if (imageName.Equals("like.png"))
                {
                    // Stores the wallpaper's fields and all five URLs under its id, which is the
                    // key the constructor's GetById looks up.
                    DBManager<WallpaperLike>.Instance.Insert(new WallpaperLike()
                    {
                        id = this.Wallpaper.id,
                        height = this.Wallpaper.height,
                        width = this.Wallpaper.width,
                        color = this.Wallpaper.color,
                        description = this.Wallpaper.description,
                        alt_description = this.Wallpaper.alt_description,
                        full = this.Wallpaper.urls.full,
                        raw = this.Wallpaper.urls.raw,
                        regular = this.Wallpaper.urls.regular,
                        small = this.Wallpaper.urls.small,
                        thumb = this.Wallpaper.urls.thumb
                    });
                }
                else
                {
                    DBManager<WallpaperLike>.Instance.DeleteById(this.Wallpaper.id);
                }
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex.InnerException);
            }
        }

        private void BtnSharing_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The shared text is two lines: the full-size image URL followed by the caption.
                var sb = new StringBuilder();
                sb.Append(Wallpaper.urls.full+System.Environment.NewLine); //Wallpaper Full URL
                sb.Append("HDWallpaper-App"+ System.Environment.NewLine);//Caption Text

                CrossShare.Current.Share(new ShareMessage { Text = sb.ToString() });
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex.InnerException);
            }
        }

        private async void BtnDownload_Tapped(object sender, EventArgs e)
        {
            try
            {
                ShowToastMessage("File downloading...");

                // Yielding lets this handler hand control back before the download task is queued,
                // so the toast request above can be processed first.
                await Task.Yield();
                // A saved download reaches the user through DownloadCompleted; a failed fetch
                // reaches the catch below.
                await Task.Run(() =>
                {
                    using (var webClient = new WebClient())
                    {
                        //calling the downloadservice and saving the image
                        var imageData = webClient.DownloadData(Wallpaper.urls.raw);

                        // Hands the bytes to the platform service under the fixed name "Test"; the
                        // outcome comes back through DownloadCompleted, not from this call.
                        DependencyService.Get<IDownloadService>().DownloadImage("Test", imageData);
                    }
                });
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex.InnerException);
                ShowToastMessage("Downloading Failed.");
            }
        }

        /// <summary>
        /// Only final reports produce a toast. While IsDownloadingArg is true nothing is shown;
        /// otherwise IsDownloadCompletedArg chooses between the success and failure messages.
        /// </summary>
        private void WallpaperPagePopup_DownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            if (!e.IsDownloadingArg)
            {
                if (e.IsDownloadCompletedArg)
                {
                    ShowToastMessage("File Saved Successfully.");
                }
                else
                {
                    ShowToastMessage("Downloading Failed.");
                }
            }
        }

        private void ShowToastMessage(string message)
        {
            // Toasts are posted to the main thread because this method is called both from UI
            // handlers and from the download event. A failing toast service is caught here, so it
            // never reaches the caller.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    DependencyService.Get<IToast>().Show(message);
                }
                catch (System.Exception ex)
                {
                    System.Console.Write(ex.InnerException);
                }
            });
        }
    }
}
