// Stand-in for Microsoft.Phone.Tasks: launchers tell the device what they would open; the photo chooser asks it for a file.
using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using WindowsPhone.Host;

namespace Microsoft.Phone.Tasks
{
    public partial class PhotoResult : EventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    public partial class PhotoChooserTask
    {
        /// <summary>
        /// ShowCamera is never read here, although on the phone it adds a camera button to the
        /// chooser.
        /// </summary>
        public bool ShowCamera { get; set; }
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            string path = PhoneHost.Device.ChoosePhoto();
            // A cancel shows only as a null ChosenPhoto. The phone's PhotoResult also carries
            // TaskResult and OriginalFileName.
            PhotoResult result = new PhotoResult();
            if (path != null && File.Exists(path))
                result.ChosenPhoto = new MemoryStream(File.ReadAllBytes(path));
            PhoneHost.Post(() => { if (Completed != null) Completed(this, result); });
        }
    }

    public partial class MarketplaceDetailTask
    {
        public void Show() { PhoneHost.Device.Launch("Marketplace: this app's details page"); }
    }

    public partial class MarketplaceReviewTask
    {
        public void Show() { PhoneHost.Device.Launch("Marketplace: review this app"); }
    }

    public partial class EmailComposeTask
    {
        public string To { get; set; }
        public void Show() { PhoneHost.Device.Launch("Email to " + To); }
    }

    public partial class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() { PhoneHost.Device.Launch("Browser: " + Uri); }
    }

    public partial class BingMapsTask
    {
        public GeoCoordinate Center { get; set; }
        public double ZoomLevel { get; set; }

        public void Show()
        {
            PhoneHost.Device.Launch(string.Format(CultureInfo.InvariantCulture, "Maps: {0},{1} zoom {2}",
                Center == null ? double.NaN : Center.Latitude, Center == null ? double.NaN : Center.Longitude, ZoomLevel));
        }
    }
}
