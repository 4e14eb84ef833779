// Stand-in for the voting bucket: the remote file store that VotingPanel downloads the vote (VotingConfig.dataFileName)
// and VotingPopup the options' images from, under VotingConfig.bucketUrl. A small HTTP server on this machine
// (127.0.0.1 or localhost only) that serves the files of its folder (bucket/ beside it); an image that has no file
// is a blank placeholder (art is not shipped), anything else missing is 404. It prints each request it answers.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace VotingStandIn
{
    public sealed class VotingBucket
    {
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        VotingBucket(string url, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add(url);
        }

        /// <summary>Serves the folder at the url, where it names this machine; while another start holds the port, it
        /// tries again every 100 ms.</summary>
        public static VotingBucket Start(string url, string folder)
        {
            var uri = new Uri(url);
            if (uri.Host != "127.0.0.1" && uri.Host != "localhost")
                throw new ArgumentException($"The voting bucket stand-in serves this machine only, not {url}.");
            var bucket = new VotingBucket(url, folder);
            Task.Run(bucket.Listen);
            return bucket;
        }

        async Task Listen()
        {
            while (!listener.IsListening)
                try { listener.Start(); }
                catch (HttpListenerException) { await Task.Delay(100); }
            while (true)
                Answer(await listener.GetContextAsync());
        }

        void Answer(HttpListenerContext context)
        {
            var name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
            var path = Path.GetFullPath(Path.Combine(folder, name));
            var response = context.Response;
            byte[] body = null;
            if (context.Request.HttpMethod != "GET")
                response.StatusCode = 405;
            else if (path.StartsWith(Path.GetFullPath(folder) + Path.DirectorySeparatorChar) && File.Exists(path))
                body = File.ReadAllBytes(path);
            else if (Array.IndexOf(ImageExtensions, Path.GetExtension(name).ToLowerInvariant()) >= 0)
                body = Array.Empty<byte>();
            else
                response.StatusCode = 404;
            Console.WriteLine($"[Voting bucket] {context.Request.HttpMethod} /{name} {response.StatusCode}");
            if (body != null) response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
