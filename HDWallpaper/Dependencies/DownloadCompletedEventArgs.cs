/*
 * Event data holding two flags: whether a download has completed and whether one is in progress.
 */
using System;

namespace HDWallpaper.Dependencies
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        public Boolean IsDownloadCompletedArg;
        public Boolean IsDownloadingArg;
    }
}
