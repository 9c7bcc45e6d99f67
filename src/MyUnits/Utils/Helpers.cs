using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MyUnits.Info;

namespace MyUnits.Utils
{
    public class Helpers
    {
        /// <summary>
        /// Locks or unlocks every TextBox under root.
        /// </summary>
        public static void setReadOnly(FrameworkElement root, bool readOnly)
        {
            if (root is TextBox)
                ((TextBox)root).IsReadOnly = readOnly;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(root, i) as FrameworkElement;
                if (child != null)
                    setReadOnly(child, readOnly);
            }
        }

        /// <summary>
        /// Offset of the country's time zone from UTC, read from "UTC+3", "UTC-3:30" and the like.
        /// No country or no readable zone gives zero.
        /// </summary>
        public static TimeSpan getTimeDelta(Country country)
        {
            if (country == null || country.TimeZone == null)
                return TimeSpan.Zero;
            Match m = Regex.Match(country.TimeZone, @"UTC\s*([+\-\u2212])\s*(\d{1,2})(?::(\d{2}))?");
            if (!m.Success)
                return TimeSpan.Zero;
            TimeSpan delta = new TimeSpan(int.Parse(m.Groups[2].Value), m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0, 0);
            return m.Groups[1].Value == "+" ? delta : delta.Negate();
        }

        /// <summary>
        /// Deletes a file from isolated storage; an empty name or a missing file is ignored.
        /// </summary>
        public static void deleteFile(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(name))
                    store.DeleteFile(name);
            }
        }

        /// <summary>
        /// Stores the picture's bytes as they come, so the export uploads the original JPEG.
        /// </summary>
        public static void SaveImage(string name, Stream image)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream file = store.OpenFile(name, FileMode.Create))
            {
                image.CopyTo(file);
            }
        }

        public static ImageSource LoadImage(string name)
        {
            return new BitmapImage(new Uri("isostore:/" + name, UriKind.Absolute));
        }
    }
}
