/*
 * Contract that takes image bytes and a file name, and reports status through DownloadCompleted
 * with those flags.
 */
using System;

namespace HDWallpaper.Dependencies
{
    public interface IDownloadService
    {
        void DownloadImage(string fileName, Byte[] imageData);
        event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;
    }

}
