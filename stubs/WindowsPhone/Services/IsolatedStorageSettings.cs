// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: a dictionary kept in the app's isolated store on Save().
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Polenter.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed partial class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings application;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return;
                using (Stream s = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                {
                    var graph = new SharpSerializer.Graph();
                    foreach (XElement e in XDocument.Load(s).Root.Elements())
                        values[(string)e.Attribute("k")] = graph.Read(e);
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return application ?? (application = new IsolatedStorageSettings()); }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key) { return values.ContainsKey(key); }

        public void Add(string key, object value) { values.Add(key, value); }

        public void Save()
        {
            var graph = new SharpSerializer.Graph();
            XElement root = new XElement("Settings");
            foreach (KeyValuePair<string, object> kv in values)
            {
                // Values are written with this graph writer, not the phone's data contract
                // serializer. Only public read/write properties are kept, and shared references
                // survive.
                XElement e = graph.Write(kv.Value);
                e.Add(new XAttribute("k", kv.Key));
                root.Add(e);
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream s = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                new XDocument(root).Save(s);
        }

        // After the store is emptied: holders of the instance see no values.
        internal static void Forget()
        {
            if (application != null) application.values.Clear();
        }
    }
}
