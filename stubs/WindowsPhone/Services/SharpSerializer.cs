// Stand-in for Polenter.Serialization.SharpSerializer: XML of an object graph, with type names and shared references kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Polenter.Serialization
{
    public partial class SharpSerializer
    {
        public void Serialize(object data, Stream stream)
        {
            new XDocument(new Graph().Write(data)).Save(stream);
        }

        public object Deserialize(Stream stream)
        {
            return new Graph().Read(XDocument.Load(stream).Root);
        }

        // Elements: N null, V simple value, R reference to an earlier object, L list, O object (its public read/write properties).
        internal class Graph
        {
            readonly Dictionary<object, int> written = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            readonly Dictionary<string, object> read = new Dictionary<string, object>();

            static bool IsSimple(Type t)
            {
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                    || t == typeof(TimeSpan) || t == typeof(Guid);
            }

            static IEnumerable<PropertyInfo> Properties(Type t)
            {
                // No attribute is checked here, so a property that SharpSerializer skips because
                // of its ExcludeFromSerialization attribute is still written.
                return t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
            }

            public XElement Write(object value)
            {
                if (value == null) return new XElement("N");
                Type t = value.GetType();
                if (IsSimple(t))
                {
                    string text = value is DateTime ? ((DateTime)value).ToString("o") : value is IFormattable
                        ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                    return new XElement("V", new XAttribute("t", Name(t)), text);
                }
                int id;
                if (!t.IsValueType)
                {
                    if (written.TryGetValue(value, out id)) return new XElement("R", new XAttribute("id", id));
                    written[value] = id = written.Count;
                }
                else id = -1;
                XElement e = new XElement(value is IList ? "L" : "O", new XAttribute("t", Name(t)));
                if (id >= 0) e.Add(new XAttribute("id", id));
                // A dictionary does not implement IList, so it is written as an object with its
                // settable properties and its entries are not stored. SharpSerializer writes
                // dictionary items.
                if (value is IList)
                    foreach (object item in (IList)value) e.Add(Write(item));
                else
                    foreach (PropertyInfo p in Properties(t))
                    {
                        XElement child = Write(p.GetValue(value));
                        child.Add(new XAttribute("p", p.Name));
                        e.Add(child);
                    }
                return e;
            }

            public object Read(XElement e)
            {
                switch (e.Name.LocalName)
                {
                    case "N": return null;
                    case "R": return read[(string)e.Attribute("id")];
                    case "V": return Parse(FindType((string)e.Attribute("t")), e.Value);
                }
                Type t = FindType((string)e.Attribute("t"));
                object o = Activator.CreateInstance(t, true);
                if (e.Attribute("id") != null) read[(string)e.Attribute("id")] = o;
                foreach (XElement c in e.Elements())
                {
                    if (o is IList) ((IList)o).Add(Read(c));
                    else
                    {
                        PropertyInfo p = t.GetProperty((string)c.Attribute("p"), BindingFlags.Public | BindingFlags.Instance);
                        object v = Read(c);
                        if (p != null && p.GetSetMethod() != null) p.SetValue(o, v);
                    }
                }
                return o;
            }

            static object Parse(Type t, string s)
            {
                if (t == typeof(string)) return s;
                if (t.IsEnum) return Enum.Parse(t, s);
                if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                if (t == typeof(Guid)) return Guid.Parse(s);
                return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }

            // The full name, with the simple assembly name of each type outside the core library.
            static string Name(Type t)
            {
                string n = !t.IsGenericType ? t.FullName : t.GetGenericTypeDefinition().FullName
                    + "[" + string.Join(",", t.GetGenericArguments().Select(a => "[" + Name(a) + "]")) + "]";
                return t.Assembly == typeof(object).Assembly ? n : n + ", " + t.Assembly.GetName().Name;
            }

            // Finds types by assembly simple name among the loaded assemblies, whatever their version.
            static Type FindType(string name)
            {
                return Type.GetType(name, n => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == n.Name)
                    ?? Assembly.Load(n), null, true);
            }
        }
    }
}
