/*
 * Contract for displaying a text message, with implementations choosing how it appears.
 */
namespace HDWallpaper.Dependencies
{
    public interface IToast
    {
        void Show(string message);
    }
}
