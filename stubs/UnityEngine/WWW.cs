// Stand-in for UnityEngine.WWW: real HTTP through HttpClient, run in the background.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient();

        private volatile bool done;
        private byte[] body = new byte[0];
        private string failure;

        // GET.
        public WWW(string url)
        {
            Task.Run(() => Fetch(() => Client.GetAsync(url)));
        }

        // POST of the form's fields, application/x-www-form-urlencoded.
        public WWW(string url, WWWForm form)
        {
            FormUrlEncodedContent content = new FormUrlEncodedContent(form.Fields);
            Task.Run(() => Fetch(() => Client.PostAsync(url, content)));
        }

        public bool isDone
        {
            get { return done; }
        }

        // Null while running and after a 2xx reply; else "404 Not Found" or the failure's message.
        public string error
        {
            get { return done ? failure : null; }
        }

        // The body, also after an error status; empty while running or after a failure.
        public byte[] bytes
        {
            get { return done ? body : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        // A new Texture2D at each call, as in Unity.
        public Texture2D texture
        {
            get { return Texture2D.FromImage(bytes); }
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private async Task Fetch(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using (HttpResponseMessage response = await send())
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = ((int)response.StatusCode + " " + response.ReasonPhrase).Trim();
                    }
                }
            }
            catch (Exception e)
            {
                body = new byte[0];
                failure = e.Message;
            }
            done = true;
        }
    }
}
