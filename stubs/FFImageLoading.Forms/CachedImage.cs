// Stand-in for Xamarin.FFImageLoading.Forms (not served here): an image that fetches its URI
// source over HTTP, shows LoadingPlaceholder meanwhile and ErrorPlaceholder when it could not,
// and raises Success on the UI thread once the image has loaded.
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        private static readonly HttpClient httpClient = new HttpClient();

        public bool DownsampleToViewSize { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }

        /// <summary>
        /// What the view shows now: a placeholder, or Source once it has loaded.
        /// </summary>
        public ImageSource Shown { get; private set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName && Source is UriImageSource uriSource)
            {
                Load(uriSource);
            }
        }

        private async void Load(UriImageSource source)
        {
            Shown = LoadingPlaceholder;
            try
            {
                await httpClient.GetByteArrayAsync(source.Uri);
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => Shown = ErrorPlaceholder);
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                Shown = source;
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs());
            });
        }
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
        }
    }
}
