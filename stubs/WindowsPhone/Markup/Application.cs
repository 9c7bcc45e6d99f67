// Stand-in for Silverlight's System.Windows.Application (current application, resources, embedded components) and StreamResourceInfo.
using System;
using System.IO;
using System.Windows.Markup;
using System.Windows.Resources;

namespace System.Windows
{
    public partial class Application
    {
        ResourceDictionary resources;

        public Application() { Current = this; OnCreated(); }
        partial void OnCreated();

        public static Application Current { get; private set; }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public static void LoadComponent(object component, Uri resourceLocator) { XamlLoader.LoadComponent(component, resourceLocator); }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Stream s = XamlLoader.Open(uriResource);
            return s == null ? null : new StreamResourceInfo(s, null);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}
