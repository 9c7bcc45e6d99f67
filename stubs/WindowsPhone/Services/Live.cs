// Stand-in for the Live SDK (Microsoft.Live): sessions, and a client whose drive is a local folder (SKYDRIVE_FOLDER, default TEMP/SkyDrive).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using WindowsPhone.Host;

namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus { Unknown, Connected }

    public partial class LiveConnectSession { }

    public partial class LiveConnectSessionChangedEventArgs : EventArgs
    {
        public LiveConnectSessionChangedEventArgs(LiveConnectSessionStatus status, LiveConnectSession session)
        {
            Status = status;
            Session = session;
        }

        public LiveConnectSessionStatus Status { get; private set; }
        public LiveConnectSession Session { get; private set; }
    }

    public enum OverwriteOption { Overwrite }

    public partial class LiveOperationCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal LiveOperationCompletedEventArgs(IDictionary<string, object> result, string rawResult, Exception error, object userState)
            : base(error, false, userState)
        {
            Result = result;
            RawResult = rawResult;
        }

        public IDictionary<string, object> Result { get; private set; }
        public string RawResult { get; private set; }
    }

    // Ids: "me/skydrive" (also "me/albums") is the drive's root, "folder.PATH" and "file.PATH" its folders and files.
    public partial class LiveConnectClient
    {
        public LiveConnectClient(LiveConnectSession session) { }

        public event EventHandler<LiveOperationCompletedEventArgs> GetCompleted;
        public event EventHandler<LiveOperationCompletedEventArgs> PostCompleted;
        public event EventHandler<LiveOperationCompletedEventArgs> UploadCompleted;

        // "ID/files" lists a folder.
        public void GetAsync(string path)
        {
            Run(() => GetCompleted, null, () =>
            {
                path = path.TrimStart('/');
                if (!path.EndsWith("/files")) throw new NotSupportedException("request_url_invalid: " + path);
                string dir = Folder(path.Substring(0, path.Length - 6));
                var data = Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.Ordinal).Select(d => Item(d, "folder"))
                    .Concat(Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => Item(f, "file")));
                return new Dictionary<string, object> { { "data", data.Cast<object>().ToList() } };
            });
        }

        // Creates the folder body["name"] in the folder ID.
        public void PostAsync(string path, IDictionary<string, object> body)
        {
            Run(() => PostCompleted, null, () =>
            {
                string dir = Path.Combine(Folder(path.TrimStart('/')), (string)body["name"]);
                if (Directory.Exists(dir) || File.Exists(dir)) throw new IOException("resource_already_exists: " + body["name"]);
                Directory.CreateDirectory(dir);
                return Item(dir, "folder");
            });
        }

        public void UploadAsync(string path, string fileName, Stream inputStream, OverwriteOption option, object userState)
        {
            Run(() => UploadCompleted, userState, () =>
            {
                string dir = Folder(path.TrimStart('/')), file = Path.Combine(dir, fileName);
                // This always replaces an existing file, because the option argument is not read.
                using (FileStream s = File.Create(file)) inputStream.CopyTo(s);
                return Item(file, "file");
            });
        }

        void Run(Func<EventHandler<LiveOperationCompletedEventArgs>> handler, object userState, Func<Dictionary<string, object>> operation)
        {
            Dictionary<string, object> result = null;
            Exception error = null;
            // The operation finishes on the calling thread before the method returns, and only the
            // completion event is queued. The Live SDK makes its request in the background
            // instead.
            try { result = operation(); }
            catch (Exception e) { error = e; }
            // A failure reaches Error as an ordinary .NET exception whose message starts with the
            // service's error code. The Live SDK reports a LiveConnectException instead.
            var args = new LiveOperationCompletedEventArgs(result, result == null ? null : JsonSerializer.Serialize(result), error, userState);
            PhoneHost.Post(() => { var h = handler(); if (h != null) h(this, args); });
        }

        static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SKYDRIVE_FOLDER");
                if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "SkyDrive");
                Directory.CreateDirectory(root);
                return Path.GetFullPath(root);
            }
        }

        static string Folder(string id)
        {
            string dir = id == "me/skydrive" || id == "me/albums" ? Root
                : id.StartsWith("folder.") ? Path.Combine(Root, id.Substring(7)) : null;
            if (dir == null || !Directory.Exists(dir)) throw new DirectoryNotFoundException("resource_not_found: " + id);
            return dir;
        }

        static Dictionary<string, object> Item(string path, string type)
        {
            // Items carry only id, name and type, which is far fewer fields than the Live service
            // returns.
            return new Dictionary<string, object> {
                { "id", type + "." + Path.GetRelativePath(Root, path).Replace('\\', '/') },
                { "name", Path.GetFileName(path) }, { "type", type } };
        }
    }
}
