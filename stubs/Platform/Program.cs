// The phone platform stand-in's start: launches the app, prints the screen, and reads commands
// from standard input until `quit` or the end of the input.
using System;

namespace HDWallpaper.Platform
{
    public static class Program
    {
        public static void Main()
        {
            Phone.Launch();
            Console.WriteLine("device storage: " + DeviceStorage.Folder);
            Console.WriteLine("commands: tap N, scroll, back, show, quit");
            Console.Write(Phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                switch (words[0])
                {
                    case "tap" when words.Length == 2 && int.TryParse(words[1], out var n):
                        Phone.Tap(n);
                        break;
                    case "scroll":
                        Phone.Scroll();
                        break;
                    case "back":
                        // The returned bool is dropped, so an unhandled Back leaves the app
                        // running, unlike Android, where it leaves the app.
                        Phone.Back();
                        break;
                    case "show":
                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine("commands: tap N, scroll, back, show, quit");
                        continue;
                }
                Console.Write(Phone.Screen());
            }
        }
    }
}
