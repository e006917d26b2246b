// Part of the Unity engine stand-in: WWW, answered from local files only; no network request is ever made.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // Folder that answers http(s) URLs: https://host/a/b.json is read from RemoteRoot/host/a/b.json.
        // Null, or no folder for the host: the host is unreachable.
        public static string RemoteRoot;

        readonly byte[] data;
        readonly string err;
        readonly int startFrame;

        public WWW(string url)
        {
            if (url == null) throw new ArgumentNullException(nameof(url));
            this.url = url;
            startFrame = Time.frameCount;
            string path = Resolve(url, out err);
            if (err != null) return;
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { err = "Couldn't open file " + path; }
        }

        public string url { get; }
        // The answer arrives on a later frame, as a download does.
        public bool isDone => Time.frameCount > startFrame;
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? err : null;
        public byte[] bytes => isDone && err == null ? data : new byte[0];
        public string text => isDone && err == null ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";

        // A new texture each call, as in Unity; null when the answer is not an image.
        public Texture2D texture
        {
            get
            {
                if (!isDone || err != null) return null;
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(data)) return null;
                tex.name = System.IO.Path.GetFileNameWithoutExtension(url.Split('?')[0]);
                return tex;
            }
        }

        public void Dispose() { }

        static string Resolve(string url, out string error)
        {
            error = null;
            string lower = url.ToLowerInvariant();
            if (lower.StartsWith("file:"))
            {
                // "file:///" + an absolute path gives four slashes; any count of them means the same root.
                string path = url.Substring(5).TrimStart('/', '\\');
                if (path.Contains('%')) path = Uri.UnescapeDataString(path);
                if (!(path.Length > 1 && path[1] == ':')) path = "/" + path;
                if (!File.Exists(path)) error = "Couldn't open file " + path;
                return path;
            }
            int scheme = lower.StartsWith("http://") ? 7 : lower.StartsWith("https://") ? 8 : 0;
            if (scheme == 0)
            {
                error = "Unsupported protocol: " + url;
                return null;
            }
            string rest = url.Substring(scheme).Split('?', '#')[0];
            int slash = rest.IndexOf('/');
            string host = (slash < 0 ? rest : rest.Substring(0, slash)).Split(':')[0].ToLowerInvariant();
            string rel = slash < 0 ? "" : Uri.UnescapeDataString(rest.Substring(slash + 1)).TrimStart('/'); // "host//a" (assetsPath ends in "/") is "host/a", as servers take it
            string hostDir = RemoteRoot == null || host.Length == 0 ? null : System.IO.Path.Combine(RemoteRoot, host);
            if (hostDir == null || !Directory.Exists(hostDir))
            {
                error = "Cannot resolve destination host";
                return null;
            }
            string file = System.IO.Path.Combine(hostDir, rel);
            if (!File.Exists(file)) error = "404 Not Found";
            return file;
        }
    }
}
