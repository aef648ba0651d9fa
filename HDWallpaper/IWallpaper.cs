/*
 * Contract that takes image data as a stream and applies it as the wallpaper.
 */
using System.IO;

namespace HDWallpaper
{
    public interface IWallpaper
    {
        void SetWallpaper(Stream stream);
    }
}
