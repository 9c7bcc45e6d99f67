// Stand-in for Silverlight's XAML parser (the loader behind Application.LoadComponent): builds objects from .xaml by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    internal sealed class XamlLoader
    {
        internal const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation", X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] presentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
            "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Shapes", "System.Windows.Data", "System.Windows.Input", "System.Windows.Navigation", "System.Windows.Documents" };
        static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        object eventRoot;
        Dictionary<string, object> names = new Dictionary<string, object>();
        List<object> scopes = new List<object>();
        DependencyObject templatedParent;
        Type styleTarget;
        string source;

        // Loads root into component (or a new object when component is null); names go to the root's NameScope.
        internal static object Load(XElement root, object component, string source)
        {
            var l = new XamlLoader { eventRoot = component, source = source };
            var fe = component as FrameworkElement;
            if (fe != null && fe.NameScope != null) l.names = fe.NameScope;
            object o = l.Build(root, component);
            l.SetScope(o);
            return o;
        }

        void SetScope(object o)
        {
            var fe = o as FrameworkElement;
            if (fe != null) fe.NameScope = names;
        }

        /// <summary>
        /// Any element or attribute in a namespace outside this short list is skipped silently
        /// here, so designer markup never fails. Silverlight's parser instead rejects an unknown
        /// namespace unless mc:Ignorable declares it ignorable.
        /// </summary>
        static bool Ignored(string ns)
        {
            return ns != "" && ns != Presentation && ns != X && !ns.StartsWith("clr-namespace:") && ns != "http://schemas.microsoft.com/client/2007";
        }

        string Where(XElement e)
        {
            var li = (IXmlLineInfo)e;
            return source + (li.HasLineInfo() ? "(" + li.LineNumber + "," + li.LinePosition + ")" : "") + ": ";
        }

        object Build(XElement e, object obj)
        {
            try
            {
                Type t = obj != null ? obj.GetType() : ResolveType(e.Name);
                if (obj == null)
                {
                    if (typeof(FrameworkTemplate).IsAssignableFrom(t)) return Template(e, t);
                    if (!e.HasElements && e.Value.Trim() != "" && !typeof(DependencyObject).IsAssignableFrom(t) && !e.Attributes().Any(a => a.Name.NamespaceName == "" && !a.IsNamespaceDeclaration))
                        return FromString(e.Value.Trim(), t, e);
                    obj = Activator.CreateInstance(t, true);
                }
                if (templatedParent != null && obj is FrameworkElement) ((FrameworkElement)obj).TemplatedParent = templatedParent;
                bool scope = obj is FrameworkElement || obj is Application || obj is ResourceDictionary;
                if (scope) scopes.Add(obj);
                Type oldTarget = styleTarget;
                foreach (var a in e.Attributes()) Attribute(obj, t, a, e);
                if (obj is Style) styleTarget = ((Style)obj).TargetType;
                foreach (var c in e.Elements())
                {
                    if (Ignored(c.Name.NamespaceName)) continue;
                    if (c.Name.LocalName.Contains('.')) PropertyElement(obj, t, c);
                    else Content(obj, t, c, Build(c, null));
                }
                if (!e.HasElements && e.Value.Trim() != "") Content(obj, t, null, e.Value.Trim());
                var setter = obj as Setter;
                if (setter != null && setter.Value is string && setter.Property != null) setter.Value = FromString((string)setter.Value, setter.Property.PropertyType, e);
                styleTarget = oldTarget;
                if (scope) scopes.RemoveAt(scopes.Count - 1);
                return obj;
            }
            catch (XamlParseException) { throw; }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                throw new XamlParseException(Where(e) + ex.Message, ex);
            }
        }

        object Template(XElement e, Type t)
        {
            var tpl = (FrameworkTemplate)Activator.CreateInstance(t);
            foreach (var a in e.Attributes()) Attribute(tpl, t, a, e);
            XElement body = e.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains('.') && !Ignored(c.Name.NamespaceName));
            if (body == null) return tpl;
            var snapshot = scopes.ToList();
            object er = eventRoot;
            string src = source;
            tpl.Factory = tp =>
            {
                var l = new XamlLoader { eventRoot = er, scopes = new List<object>(snapshot), templatedParent = tp, source = src };
                var root = l.Build(body, null);
                l.SetScope(root);
                return (DependencyObject)root;
            };
            return tpl;
        }

        void Attribute(object obj, Type t, XAttribute a, XElement e)
        {
            string ns = a.Name.NamespaceName, n = a.Name.LocalName, v = a.Value;
            if (a.IsNamespaceDeclaration || Ignored(ns)) return;
            if (ns == X)
            {
                // Of the x: attributes, only x:Name takes effect here, and directives such as
                // x:Class and x:Uid are dropped. x:Key is read only later, when Add puts the
                // object into a dictionary.
                if (n != "Name") return;
                names[v] = obj;
                var np = obj.GetType().GetProperty("Name");
                if (np != null && np.CanWrite && np.PropertyType == typeof(string)) np.SetValue(obj, v);
                return;
            }
            if (obj is Setter && n == "Property") { ((Setter)obj).Property = FindProperty(styleTarget, v, e); return; }
            int dot = n.IndexOf('.');
            if (dot > 0) { Attached(obj, ResolveType(XName.Get(n.Substring(0, dot), ns == "" ? e.GetDefaultNamespace().NamespaceName : ns)), n.Substring(dot + 1), v, e); return; }
            if (n == "Name") names[v] = obj;
            EventInfo ev = t.GetEvent(n);
            if (ev != null) Wire(obj, ev, v);
            else SetMember(obj, t, n, Value(v, e), e);
        }

        void Wire(object obj, EventInfo ev, string handler)
        {
            if (eventRoot == null) throw new XamlParseException("event " + ev.Name + " needs a code-behind object");
            for (Type rt = eventRoot.GetType(); rt != null; rt = rt.BaseType)
                foreach (var m in rt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Delegate d = m.Name == handler ? Delegate.CreateDelegate(ev.EventHandlerType, eventRoot, m, false) : null;
                    if (d != null) { ev.AddEventHandler(obj, d); return; }
                }
            throw new XamlParseException("no handler " + handler + " for " + ev.Name + " on " + eventRoot.GetType().Name);
        }

        static PropertyInfo Prop(Type t, string n)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        void SetMember(object obj, Type t, string n, object value, XElement e)
        {
            var b = value as Binding;
            DependencyProperty dp = DependencyProperty.Find(t, n);
            if (b != null && dp != null) { ((FrameworkElement)obj).SetBinding(dp, b); return; }
            PropertyInfo p = Prop(t, n);
            if (p != null && p.CanWrite) p.SetValue(obj, Convert(value, p.PropertyType, e, p));
            else if (dp != null) ((DependencyObject)obj).SetValue(dp, Convert(value, dp.PropertyType, e));
            else throw new XamlParseException(Where(e) + t.Name + " has no settable property " + n);
        }

        void Attached(object obj, Type owner, string n, string v, XElement e)
        {
            object value = Value(v, e);
            DependencyProperty dp = DependencyProperty.Find(owner, n);
            MethodInfo set = owner.GetMethod("Set" + n, BindingFlags.Public | BindingFlags.Static);
            if (value is Binding && dp != null) ((FrameworkElement)obj).SetBinding(dp, (Binding)value);
            else if (set != null) set.Invoke(null, new[] { obj, Convert(value, set.GetParameters()[1].ParameterType, e) });
            else if (dp != null) ((DependencyObject)obj).SetValue(dp, Convert(value, dp.PropertyType, e));
            else SetMember(obj, obj.GetType(), n, value, e);
        }

        void PropertyElement(object obj, Type t, XElement pe)
        {
            string ln = pe.Name.LocalName, n = ln.Substring(ln.IndexOf('.') + 1);
            Type owner = ResolveType(XName.Get(ln.Substring(0, ln.IndexOf('.')), pe.Name.NamespaceName));
            var kids = pe.Elements().Where(k => !Ignored(k.Name.NamespaceName)).ToList();
            PropertyInfo p = owner.IsAssignableFrom(t) ? Prop(t, n) : null;
            if (p == null && !owner.IsAssignableFrom(t))
            {
                if (kids.Count == 0) { Attached(obj, owner, n, pe.Value.Trim(), pe); return; }
                MethodInfo set = owner.GetMethod("Set" + n, BindingFlags.Public | BindingFlags.Static);
                MethodInfo get = owner.GetMethod("Get" + n, BindingFlags.Public | BindingFlags.Static);
                if (set == null && get == null) throw new XamlParseException(Where(pe) + t.Name + " has no property " + ln);
                object coll = get != null ? get.Invoke(null, new[] { obj }) : null;
                foreach (var k in kids)
                {
                    object child = Build(k, null);
                    if (coll == null || !Add(coll, k, child)) set.Invoke(null, new[] { obj, child });
                }
                return;
            }
            if (kids.Count == 0) { SetMember(obj, t, n, Value(pe.Value.Trim(), pe), pe); return; }
            if (p == null) throw new XamlParseException(Where(pe) + t.Name + " has no property " + n);
            foreach (var k in kids) Assign(obj, p, k, Build(k, null));
        }

        void Content(object obj, Type t, XElement k, object child)
        {
            var cp = t.GetCustomAttribute<ContentPropertyAttribute>(true);
            if (cp != null || obj is Style) Assign(obj, Prop(t, cp != null ? cp.Name : "Setters"), k, child);
            else if (!Add(obj, k, child)) throw new XamlParseException(t.Name + " takes no content");
        }

        void Assign(object obj, PropertyInfo p, XElement k, object child)
        {
            if (p.CanWrite && (child == null || p.PropertyType.IsInstanceOfType(child))) { p.SetValue(obj, child); return; }
            object cur = p.GetValue(obj);
            if (cur == null || !Add(cur, k, child)) p.SetValue(obj, Convert(child, p.PropertyType, k));
        }

        static bool Add(object coll, XElement k, object child)
        {
            var rd = coll as IDictionary<object, object>;
            if (rd != null || coll is IDictionary)
            {
                object key = k == null ? null : (string)k.Attribute(XName.Get("Key", X)) ?? (string)k.Attribute(XName.Get("Name", X));
                if (key == null && child is Style) key = ((Style)child).TargetType;
                if (key == null && child is ControlTemplate) key = ((ControlTemplate)child).TargetType;
                if (key == null) throw new XamlParseException("a resource needs x:Key");
                if (rd != null) rd[key] = child; else ((IDictionary)coll)[key] = child;
                return true;
            }
            if (coll is IList) { ((IList)coll).Add(child); return true; }
            MethodInfo add = coll.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1
                && (child == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(child)));
            if (add == null) return false;
            add.Invoke(coll, new[] { child });
            return true;
        }

        DependencyProperty FindProperty(Type target, string v, XElement e)
        {
            int dot = v.IndexOf('.');
            DependencyProperty dp = dot > 0 ? DependencyProperty.Find(ResolveType(Qualified(v.Substring(0, dot), e)), v.Substring(dot + 1))
                : target != null ? DependencyProperty.Find(target, v) : null;
            if (dp == null) throw new XamlParseException(Where(e) + "no dependency property " + v + " on " + (target != null ? target.Name : "a style without TargetType"));
            return dp;
        }

        // Markup extensions: {StaticResource K}, {Binding ...}, {TemplateBinding P}.
        object Value(string v, XElement e)
        {
            if (v.StartsWith("{}")) return v.Substring(2);
            if (!v.StartsWith("{")) return v;
            int i = 1;
            return Extension(v, ref i, e);
        }

        object Extension(string s, ref int i, XElement e)
        {
            int st = i;
            while (s[i] != ' ' && s[i] != '}') i++;
            string name = s.Substring(st, i - st);
            var args = new List<KeyValuePair<string, object>>();
            while (true)
            {
                while (s[i] == ' ' || s[i] == ',') i++;
                if (s[i] == '}') { i++; break; }
                string key = null;
                if (s[i] != '{' && s[i] != '\'')
                {
                    st = i;
                    while (s[i] != ',' && s[i] != '}' && s[i] != '=') i++;
                    key = s.Substring(st, i - st).Trim();
                    if (s[i] != '=') { args.Add(new KeyValuePair<string, object>(null, key)); continue; }
                    i++;
                    while (s[i] == ' ') i++;
                }
                object val;
                if (s[i] == '{' && s[i + 1] != '}') { i++; val = Extension(s, ref i, e); }
                else if (s[i] == '\'') { st = ++i; i = s.IndexOf('\'', i) + 1; val = Value(s.Substring(st, i - st - 1), e); }
                else
                {
                    st = i;
                    for (int depth = 0; depth > 0 || (s[i] != ',' && s[i] != '}'); i++) depth += s[i] == '{' ? 1 : s[i] == '}' ? -1 : 0;
                    val = Value(s.Substring(st, i - st).Trim(), e);
                }
                args.Add(new KeyValuePair<string, object>(key, val));
            }
            object first = args.Count > 0 && args[0].Key == null ? args[0].Value : null;
            // Only StaticResource, Binding and TemplateBinding are understood here. Other
            // extensions that Silverlight accepts, such as x:Null and RelativeSource, reach the
            // unsupported-extension XamlParseException below.
            switch (name.Substring(name.IndexOf(':') + 1))
            {
                case "StaticResource": return Lookup(first ?? args[0].Value, e);
                case "Binding":
                case "TemplateBinding":
                    var b = first != null ? new Binding((string)first) : new Binding();
                    // A TemplateBinding becomes an ordinary Binding whose Source is the templated
                    // parent, rather than the separate template-binding expression Silverlight
                    // creates. For a Binding, Source stays unset.
                    if (name == "TemplateBinding") b.Source = templatedParent;
                    foreach (var a in args.Where(a => a.Key != null))
                    {
                        PropertyInfo p = Prop(typeof(Binding), a.Key);
                        if (p == null) throw new XamlParseException(Where(e) + "Binding has no " + a.Key);
                        p.SetValue(b, Convert(a.Value, p.PropertyType, e));
                    }
                    return b;
            }
            throw new XamlParseException(Where(e) + "unsupported markup extension " + name);
        }

        object Lookup(object key, XElement e)
        {
            object v;
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                var o = scopes[i];
                if (TryGet(o as ResourceDictionary ?? (o is FrameworkElement ? ((FrameworkElement)o).Resources : ((Application)o).Resources), key, out v)) return v;
            }
            if (Application.Current != null && TryGet(Application.Current.Resources, key, out v)) return v;
            if (TryGet(PhoneTheme.Resources, key, out v)) return v;
            throw new XamlParseException(Where(e) + "StaticResource " + key + " not found");
        }

        static bool TryGet(ResourceDictionary rd, object key, out object v)
        {
            v = null;
            return rd != null && ((IDictionary<object, object>)rd).TryGetValue(key, out v);
        }

        internal static XName Qualified(string s, XElement e)
        {
            int c = s.IndexOf(':');
            return c < 0 ? e.GetDefaultNamespace() + s : e.GetNamespaceOfPrefix(s.Substring(0, c)) + s.Substring(c + 1);
        }

        internal static Type ResolveType(XName n)
        {
            Type t;
            lock (types) if (types.TryGetValue(n, out t)) return t;
            string ns = n.NamespaceName;
            IEnumerable<string> names = ns == X ? new[] { "System." + n.LocalName }
                : ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] + "." + n.LocalName }
                : presentationNamespaces.Select(p => p + "." + n.LocalName);
            var asms = new[] { typeof(XamlLoader).Assembly, typeof(object).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies());
            t = names.SelectMany(tn => asms.Select(a => a.GetType(tn))).FirstOrDefault(x => x != null);
            if (t == null) throw new XamlParseException("unknown type " + n.LocalName + " in " + ns);
            lock (types) types[n] = t;
            return t;
        }

        // Text goes through the TypeConverter that the property, else its type, names; else FromString.
        object Convert(object value, Type type, XElement e, PropertyInfo p = null)
        {
            var tc = (p == null ? null : p.GetCustomAttribute<TypeConverterAttribute>()) ?? type.GetCustomAttribute<TypeConverterAttribute>();
            if (value is string && tc != null) return ((TypeConverter)Activator.CreateInstance(Type.GetType(tc.ConverterTypeName, true))).ConvertFromInvariantString((string)value);
            return value is string && type != typeof(object) ? FromString((string)value, type, e) : value;
        }

        internal static object FromString(string s, Type t, XElement e)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (t == typeof(object) || t == typeof(string)) return s;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(double)) return s == "Auto" ? double.NaN : double.Parse(s, inv);
            if (t.IsPrimitive) return System.Convert.ChangeType(s, t, inv);
            if (t == typeof(Type)) return ResolveType(Qualified(s, e));
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            var n = s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x == "Auto" ? double.NaN : double.TryParse(x, System.Globalization.NumberStyles.Float, inv, out double d) ? d : double.NaN).ToArray();
            if (t == typeof(Thickness)) return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            if (t == typeof(Size)) return new Size(n[0], n[1]);
            if (t == typeof(Point)) return new Point(n[0], n[1]);
            if (t == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
            if (t == typeof(GridLength))
                return s == "Auto" ? GridLength.Auto : s.EndsWith("*") ? new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), inv), GridUnitType.Star) : new GridLength(n[0]);
            if (t == typeof(Duration)) return s == "Automatic" ? Duration.Automatic : s == "Forever" ? Duration.Forever : new Duration(TimeSpan.Parse(s, inv));
            if (t == typeof(Media.Color)) return Color(s);
            if (t.IsAssignableFrom(typeof(Media.SolidColorBrush))) return new Media.SolidColorBrush(Color(s));
            // Path markup is handed to Figures as the raw text and is not parsed into figures and
            // segments the way Silverlight parses it.
            if (t.IsAssignableFrom(typeof(Media.PathGeometry))) return new Media.PathGeometry { Figures = s };
            Type image = typeof(XamlLoader).Assembly.GetType("System.Windows.Media.Imaging.BitmapImage");
            if (image != null && t.IsAssignableFrom(image)) return Activator.CreateInstance(image, new Uri(s, UriKind.RelativeOrAbsolute));
            if (t.FullName == "System.Windows.Input.InputScope")
            {
                object scope = Activator.CreateInstance(t), name = Activator.CreateInstance(t.Assembly.GetType(t.Namespace + ".InputScopeName"));
                PropertyInfo nv = name.GetType().GetProperty("NameValue");
                nv.SetValue(name, Enum.Parse(nv.PropertyType, s, true));
                ((IList)t.GetProperty("Names").GetValue(scope)).Add(name);
                return scope;
            }
            PropertyInfo named = t.Assembly.GetType(t.FullName + "s")?.GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named != null) return named.GetValue(null);
            if (t.GetConstructor(new[] { typeof(string) }) != null) return Activator.CreateInstance(t, s);
            throw new XamlParseException("cannot convert '" + s + "' to " + t.Name);
        }

        static Media.Color Color(string s)
        {
            if (!s.StartsWith("#"))
            {
                PropertyInfo p = typeof(Media.Colors).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (p == null) throw new XamlParseException("unknown colour " + s);
                return (Media.Color)p.GetValue(null);
            }
            uint v = uint.Parse(s.Substring(1), System.Globalization.NumberStyles.HexNumber);
            if (s.Length == 7) v |= 0xFF000000;
            return Media.Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }

        // Opens an embedded file: "/Assembly;component/path", or a path in the application's assembly.
        internal static Stream Open(Uri uri)
        {
            string s = Uri.UnescapeDataString(uri.OriginalString);
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            IEnumerable<Assembly> asms = AppDomain.CurrentDomain.GetAssemblies();
            if (c >= 0)
            {
                string an = s.Substring(0, c).TrimStart('/');
                asms = asms.Where(a => a.GetName().Name == an);
                s = s.Substring(c + 11);
            }
            else if (Application.Current != null) asms = new[] { Application.Current.GetType().Assembly }.Concat(asms);
            s = s.TrimStart('/');
            foreach (var a in asms)
            {
                if (a.IsDynamic) continue;
                // A resource is matched here by a manifest resource name equal to the path,
                // ignoring case, rather than by an entry in the assembly's compiled .g.resources
                // as in Silverlight. When no assembly has a match, null is returned.
                string n = a.GetManifestResourceNames().FirstOrDefault(r => string.Equals(r, s, StringComparison.OrdinalIgnoreCase));
                if (n != null) return a.GetManifestResourceStream(n);
            }
            return null;
        }

        internal static void LoadComponent(object component, Uri uri)
        {
            using (Stream s = Open(uri))
            {
                if (s == null) throw new XamlParseException("no resource " + uri.OriginalString);
                Load(XDocument.Load(s, LoadOptions.SetLineInfo).Root, component, uri.OriginalString);
            }
        }
    }

    // Default styles: each assembly's Themes/generic.xaml, loaded once.
    internal static class GenericTheme
    {
        static readonly Dictionary<Assembly, ResourceDictionary> themes = new Dictionary<Assembly, ResourceDictionary>();

        internal static Style FindDefaultStyle(Type key)
        {
            ResourceDictionary rd;
            lock (themes)
                if (!themes.TryGetValue(key.Assembly, out rd))
                {
                    themes[key.Assembly] = rd = new ResourceDictionary();
                    var uri = new Uri("/" + key.Assembly.GetName().Name + ";component/Themes/generic.xaml", UriKind.Relative);
                    using (Stream s = XamlLoader.Open(uri))
                        if (s != null) XamlLoader.Load(XDocument.Load(s, LoadOptions.SetLineInfo).Root, rd, uri.OriginalString);
                }
            return ((IDictionary<object, object>)rd).Values.OfType<Style>().FirstOrDefault(st => st.TargetType == key);
        }
    }
}
