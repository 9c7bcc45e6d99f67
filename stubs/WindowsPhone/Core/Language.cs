// Stand-in for Silverlight's System.Windows.Markup.XmlLanguage: a language tag.
using System;
using System.Collections.Generic;

namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        static readonly Dictionary<string, XmlLanguage> cache = new Dictionary<string, XmlLanguage>(StringComparer.OrdinalIgnoreCase);
        XmlLanguage(string tag) { IetfLanguageTag = tag; }
        public string IetfLanguageTag { get; private set; }
        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            if (ietfLanguageTag == null) throw new ArgumentNullException("ietfLanguageTag");
            lock (cache)
            {
                XmlLanguage l;
                if (!cache.TryGetValue(ietfLanguageTag, out l)) cache[ietfLanguageTag] = l = new XmlLanguage(ietfLanguageTag);
                return l;
            }
        }
        public override string ToString() { return IetfLanguageTag; }
    }
}
