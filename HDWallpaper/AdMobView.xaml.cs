/*
 * Holds no logic of its own: an empty ContentView subclass with a parameterless constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HDWallpaper
{
    public class AdMobView : ContentView
    {
		public AdMobView()
		{
		}
	}
}
