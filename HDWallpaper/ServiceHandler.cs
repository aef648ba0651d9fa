/*
 * Static HTTP helpers. Get sends a GET through one shared HttpClient and deserializes the JSON
 * body into T. GetStreamFromUrl downloads a URL's bytes into a memory stream.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace HDWallpaper
{
    public class ServiceHandler
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        public static async Task<T> Get<T>(string queryString)
        {
            T result = default(T);
            using (HttpResponseMessage response = await _httpClient.GetAsync(queryString))
            {
                // A non-success status does not throw; the caller receives default(T), which is
                // null for reference types.
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
            return result;
        }
        public static Stream GetStreamFromUrl(string url)
        {
            byte[] imageData = null;

            using (var wc = new System.Net.WebClient())
                imageData = wc.DownloadData(url);

            // The whole download is held in memory, and the returned stream starts at position
            // zero.
            return new MemoryStream(imageData);
        }
    }
}
