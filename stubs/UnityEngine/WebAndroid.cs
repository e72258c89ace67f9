// Stand-in for the Unity engine (UnityEngine): WWW/WWWForm (real HTTP GET/POST and local files on a background task; GAME_WEB_SERVICES redirects every http(s) request) and AndroidJavaClass (calls the C# stand-in of the Java class).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                    sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        /// <summary>
        /// Requests give up after 30 seconds here, and error then holds the exception's message;
        /// Unity's WWW sets no such timeout.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] result;
        string failure;

        public string url { get; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done && result != null ? result : new byte[0]; } }
        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (Uri.TryCreate(address, UriKind.Absolute, out Uri uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
                {
                    string redirect = Environment.GetEnvironmentVariable("GAME_WEB_SERVICES");
                    if (!string.IsNullOrEmpty(redirect)) uri = new Uri(redirect.TrimEnd('/') + uri.PathAndQuery);
                    HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        foreach (KeyValuePair<string, string> h in headers)
                            if (!request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (HttpResponseMessage response = await http.SendAsync(request))
                    {
                        result = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                {
                    string path = Uri.TryCreate(address, UriKind.Absolute, out Uri file) && file.IsFile ? file.LocalPath : address;
                    if (File.Exists(path)) result = File.ReadAllBytes(path);
                    else failure = "Couldn't open file " + path;
                }
            }
            catch (Exception e) { failure = e.Message; }
            done = true;
        }

        // Sets the texture's size from the PNG or JPEG header; anything else gives the engine's 8x8 stand-in.
        public void LoadImageIntoTexture(Texture2D tex)
        {
            byte[] b = bytes;
            int w = 8, h = 8;
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
            {
                w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
            }
            else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                for (int i = 2; i + 9 < b.Length;)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    int marker = b[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = b[i + 5] << 8 | b[i + 6];
                        w = b[i + 7] << 8 | b[i + 8];
                        break;
                    }
                    i += 2 + (b[i + 2] << 8 | b[i + 3]);
                }
            }
            // Only the size changes: no pixels are decoded into the texture, unlike Unity, which
            // loads the image's pixels into it.
            tex.width = w;
            tex.height = h;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, where Dispose aborts a download that is still running;
        /// here the background fetch goes on and may still set the result.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    // The Java class is the C# type with that full name in a loaded assembly (or in ThirdParty).
    public class AndroidJavaClass : IDisposable
    {
        readonly Type type;

        public AndroidJavaClass(string className)
        {
            try { Assembly.Load("ThirdParty"); } catch { }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                if (!asm.IsDynamic && (type = asm.GetType(className)) != null) break;
            if (type == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object r = Invoke(methodName, args);
            return r == null ? default(ReturnType) : (ReturnType)System.Convert.ChangeType(r, typeof(ReturnType));
        }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != methodName || ps.Length != args.Length) continue;
                object[] converted = new object[args.Length];
                bool fits = true;
                for (int i = 0; i < args.Length && fits; i++)
                {
                    Type p = ps[i].ParameterType;
                    if (args[i] == null || p.IsInstanceOfType(args[i])) converted[i] = args[i];
                    else try { converted[i] = System.Convert.ChangeType(args[i], p); } catch { fits = false; }
                }
                if (fits) return m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, converted, null);
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + methodName + " with " + args.Length + " arguments in " + type.FullName);
        }

        /// <summary>
        /// Does nothing here, whereas Unity's AndroidJavaClass releases its reference to the Java
        /// class.
        /// </summary>
        public void Dispose() { }
    }
}
