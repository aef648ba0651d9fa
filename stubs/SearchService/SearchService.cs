// Stand-in for the photo search web service, which cannot be reached from here. It listens on
// 127.0.0.1 (port from the first argument, 5080 by default), answers
// GET /search/photos?page=&query=&per_page= from the photos of catalog.txt whose tags hold the
// query, a page at a time, and serves the images its URLs name as blank PNGs of each size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SearchService
{
    public static class Service
    {
        private record Photo(string Id, int Width, int Height, string Color, int Likes, string[] Tags, string Description);

        /// <summary>
        /// Image sizes, largest first: raw is a fiftieth of the photo's size, each next one half the last.
        /// </summary>
        private static readonly string[] Sizes = { "raw", "full", "regular", "small", "thumb" };

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            Start(port);
            Console.WriteLine($"search service on http://127.0.0.1:{port}");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
        {
            var catalogFile = Path.Combine(AppContext.BaseDirectory, "catalog.txt");
            var catalog = File.ReadLines(catalogFile).Where(line => line.Trim() != "" && !line.StartsWith("#")).Select(line =>
            {
                var f = line.Split(' ', 7);
                return new Photo(f[0], int.Parse(f[1]), int.Parse(f[2]), f[3], int.Parse(f[4]), f[5].Split(','), f[6]);
            }).ToList();
            var created = File.GetLastWriteTimeUtc(catalogFile);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => Answer(context, catalog, created));
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context, List<Photo> catalog, DateTime created)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            byte[] body = null;
            if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/search/photos")
            {
                var query = request.QueryString["query"];
                var page = int.TryParse(request.QueryString["page"], out var p) && p > 0 ? p : 1;
                var perPage = int.TryParse(request.QueryString["per_page"], out var n) && n > 0 ? n : 10;
                var host = request.Url.GetLeftPart(UriPartial.Authority);
                var matches = catalog.Where(photo => photo.Tags.Contains(query)).ToList();
                var results = matches.Skip((page - 1) * perPage).Take(perPage).Select(photo => new
                {
                    id = photo.Id,
                    width = photo.Width,
                    height = photo.Height,
                    color = photo.Color,
                    description = photo.Description,
                    alt_description = photo.Description.ToLowerInvariant(),
                    urls = Sizes.ToDictionary(size => size, size => $"{host}/photos/{photo.Id}/{size}.png"),
                    likes = photo.Likes,
                    created_at = created,
                    updated_at = created
                });
                body = JsonSerializer.SerializeToUtf8Bytes(new { total = matches.Count, total_pages = (matches.Count + perPage - 1) / perPage, results });
                response.ContentType = "application/json";
            }
            else if (path.Length == 3 && path[0] == "photos" && catalog.FirstOrDefault(photo => photo.Id == path[1]) is Photo photo
                && Array.IndexOf(Sizes, Path.GetFileNameWithoutExtension(path[2])) is int size && size >= 0 && path[2].EndsWith(".png"))
            {
                var scale = 50 << size;
                body = BlankPng(Math.Max(photo.Width / scale, 1), Math.Max(photo.Height / scale, 1));
                response.ContentType = "image/png";
            }
            if (body == null)
            {
                response.StatusCode = 404;
            }
            else
            {
                response.OutputStream.Write(body);
            }
            response.Close();
        }

        /// <summary>
        /// A white greyscale PNG of the given size.
        /// </summary>
        private static byte[] BlankPng(int width, int height)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = Enumerable.Repeat((byte)255, width + 1).ToArray();
                row[0] = 0;
                for (var y = 0; y < height; y++)
                {
                    zlib.Write(row);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = type.Select(c => (byte)c).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in typed)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
                }
            }
            var number = new byte[4];
            BigEndian(number, 0, (uint)data.Length);
            png.Write(number);
            png.Write(typed);
            BigEndian(number, 0, ~crc);
            png.Write(number);
        }

        private static void BigEndian(byte[] buffer, int offset, uint value)
        {
            for (var i = 0; i < 4; i++)
            {
                buffer[offset + i] = (byte)(value >> (24 - 8 * i));
            }
        }
    }
}
