// Stand-in for Silverlight's System.Windows.Markup.ContentPropertyAttribute: names the property XAML content goes to.
using System;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}
