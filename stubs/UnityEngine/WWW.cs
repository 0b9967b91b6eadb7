// Stand-in for UnityEngine.WWW: file:// and http(s) URLs are read for real, in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        volatile bool _done;
        byte[] _bytes = new byte[0];
        Texture2D _texture;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                        _bytes = File.ReadAllBytes(Path.DirectorySeparatorChar + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/'));
                    else
                        _bytes = await s_http.GetByteArrayAsync(url);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                _done = true;
            });
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _done; }
        }

        public string error { get; private set; }

        public byte[] bytes
        {
            get { return _done ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>
        /// A texture of the downloaded image's size; data that is no image gives null.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (_texture == null && _done)
                {
                    var t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    if (t.LoadImage(_bytes))
                        _texture = t;
                }
                return _texture;
            }
        }

        public override bool keepWaiting
        {
            get { return !_done; }
        }

        /// <summary>
        /// Lets go of the downloaded data; a texture already taken stays.
        /// </summary>
        public void Dispose()
        {
            // The background read is not stopped here, unlike Unity's Dispose, which aborts the
            // download.
            _bytes = new byte[0];
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
