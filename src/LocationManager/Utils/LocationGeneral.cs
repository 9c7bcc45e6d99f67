/*
 * Plain property bags with no behavior: a named place with address, icons, type and geographic
 * coordinate; a town with id and country in place of an address; and a weather record. These types
 * only hold values.
 */
using System.Device.Location;

namespace LocationManager.Utils
{
    public class LocationGeneral
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Icon { get; set; }
        public string IconServ { get; set; }
        public string Type { get; set; }
        public GeoCoordinate Location { get; set; }
    }
    public class TownGeneral
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public string Icon { get; set; }
        public string IconServ { get; set; }
        public string Type { get; set; }
        public GeoCoordinate Location { get; set; }

    }
    /// <summary>
    /// Every weather value, including the date, temperatures, pressure, humidity and speed, is a
    /// string, so any number formatting or parsing is left to the code that fills or reads these
    /// objects.
    /// </summary>
    public class WeatherGeneral
    {
        public string date{get;set;}
        public string tempDay{get;set;}
        public string tempNight{get;set;}
        public string tempEvening{get;set;}
        public string tempMorning{get;set;}
        public string tempMin{get;set;}
        public string tempMax{get;set;}
        public string pressure{get;set;}
        public string humidity{get;set;}
        public string weatherDescr{get;set;}
        public string weatherIcon{get;set;}
        public string speed {get;set;}
    }
}
