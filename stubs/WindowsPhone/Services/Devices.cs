// Stand-in for Microsoft.Devices.VibrateController and System.Device.Location.GeoCoordinate.
using System;
using WindowsPhone.Host;

namespace Microsoft.Devices
{
    public sealed partial class VibrateController
    {
        static readonly VibrateController instance = new VibrateController();

        VibrateController() { }

        public static VibrateController Default { get { return instance; } }

        /// <summary>
        /// Unlike the phone's controller, this does not reject a duration above five seconds or
        /// below zero.
        /// </summary>
        public void Start(TimeSpan duration) { PhoneHost.Device.Vibrate(duration); }
    }
}

namespace System.Device.Location
{
    public partial class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
