// Stand-in for UnityEngine.WWW (no Unity on .NET): a real HTTP GET (or a file:// read) on a background
// task; a coroutine that yields it waits until it is done. A failure sets error; bytes that are not
// an image give the 8x8 texture Unity gives.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] data = new byte[0];
        Texture2D image;

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        public string error { get; private set; }

        public string text { get { return Encoding.UTF8.GetString(data); } }

        public Texture2D texture
        {
            get
            {
                if (image == null)
                {
                    image = new Texture2D(8, 8);
                    image.LoadImage(data);
                }
                return image;
            }
        }

        public override bool keepWaiting { get { return !done; } }

        async Task Fetch(string address)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = address.Substring(7);
                    while (path.StartsWith("//")) path = path.Substring(1);
                    data = File.ReadAllBytes(path);
                }
                else
                {
                    using (HttpResponseMessage response = await client.GetAsync(address))
                    {
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }
    }
}

namespace UnityEngine.Networking
{
    // The scripts import this namespace but call none of its members.
    public class UnityWebRequest { }
}
