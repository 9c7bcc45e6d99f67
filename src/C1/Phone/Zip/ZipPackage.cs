using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace C1.Phone.Zip
{
    /// <summary>
    /// The zip package of an Office file: XML parts read and written by their path.
    /// </summary>
    internal class ZipPackage : IDisposable
    {
        private ZipArchive _zip;

        private ZipPackage(ZipArchive zip)
        {
            _zip = zip;
        }
        // opens a package to read; a stream that cannot seek is copied first
        internal static ZipPackage Open(Stream stream)
        {
            if (!stream.CanSeek)
            {
                MemoryStream ms = new MemoryStream();
                stream.CopyTo(ms);
                ms.Position = 0;
                stream = ms;
            }
            return new ZipPackage(new ZipArchive(stream, ZipArchiveMode.Read, true));
        }
        // creates a package on a stream, which stays open
        internal static ZipPackage Create(Stream stream)
        {
            return new ZipPackage(new ZipArchive(stream, ZipArchiveMode.Create, true));
        }
        // gets a part as XML, or null if the package has no such part
        internal XDocument Read(string path)
        {
            ZipArchiveEntry entry = _zip.GetEntry(path.TrimStart('/'));
            if (entry == null)
            {
                return null;
            }
            using (Stream s = entry.Open())
            {
                return XDocument.Load(s);
            }
        }
        internal void Write(string path, XElement root)
        {
            using (Stream s = _zip.CreateEntry(path, CompressionLevel.Optimal).Open())
            using (XmlWriter w = XmlWriter.Create(s, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(w);
            }
        }
        public void Dispose()
        {
            _zip.Dispose();
        }
    }
}
