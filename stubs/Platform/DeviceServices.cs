// Part of the phone platform stand-in: the device services the app asks for through
// DependencyService, done plainly: toasts are printed, downloads and the wallpaper are files.
using System;
using System.IO;
using HDWallpaper.Dependencies;

namespace HDWallpaper.Platform
{
    public static class DeviceStorage
    {
        /// <summary>
        /// The folder that stands for the device's pictures and wallpaper.
        /// </summary>
        public static string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "HDWallpaper.Platform", "device");
    }

    public class Toast : IToast
    {
        public void Show(string message) => Console.WriteLine("toast: " + message);
    }

    public class DownloadService : IDownloadService
    {
        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        public void DownloadImage(string fileName, byte[] imageData)
        {
            var saved = true;
            try
            {
                Directory.CreateDirectory(DeviceStorage.Folder);
                File.WriteAllBytes(Path.Combine(DeviceStorage.Folder, fileName), imageData);
            }
            catch (Exception ex)
            {
                Console.WriteLine("download not saved: " + ex.Message);
                saved = false;
            }
            DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs { IsDownloadingArg = false, IsDownloadCompletedArg = saved });
        }
    }

    public class WallpaperService : IWallpaper
    {
        public void SetWallpaper(Stream stream)
        {
            Directory.CreateDirectory(DeviceStorage.Folder);
            var path = Path.Combine(DeviceStorage.Folder, "wallpaper");
            using (var file = File.Create(path))
            {
                stream.CopyTo(file);
            }
            Console.WriteLine($"wallpaper: {path} ({new FileInfo(path).Length} bytes)");
        }
    }
}
