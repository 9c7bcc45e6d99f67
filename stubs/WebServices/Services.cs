// Stand-in answers of www.ecb.int, api.openweathermap.org, dev.virtualearth.net and maps.googleapis.com,
// computed from the request, today's date and the tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace WebServices
{
    static class Services
    {
        static readonly (int Id, string Main, string Description, string Icon)[] Conditions = {
            (800, "Clear", "sky is clear", "01d"), (801, "Clouds", "few clouds", "02d"),
            (803, "Clouds", "broken clouds", "04d"), (500, "Rain", "light rain", "10d"), (600, "Snow", "light snow", "13d") };

        /// <summary>
        /// No API key or app id in the query is ever checked. The real services refuse requests
        /// that lack a valid one.
        /// </summary>
        public static (int, string, string) Answer(string path, Dictionary<string, string> q)
        {
            if (path.StartsWith("/maps/api/place/"))
                path = path.Substring(15);
            switch (path)
            {
                case "/stats/eurofxref/eurofxref-daily.xml": return (200, "text/xml", Rates());
                case "/data/2.5/find": return Json(Find(Arg(q, "q")));
                case "/data/2.5/forecast/daily": { object f = Forecast(q); return f != null ? Json(f) : (404, "application/json", "{\"cod\":\"404\",\"message\":\"city not found\"}"); }
                case "/nearbysearch/json": return Json(Places(q, false));
                case "/textsearch/json": return Json(Places(q, true));
                case "/autocomplete/json": return Json(Autocomplete(q));
            }
            if (path.StartsWith("/REST/v1/Locations/"))
                return Json(Locations(path.Substring(19)));
            return (404, "text/plain", "Not found: " + path);
        }

        static (int, string, string) Json(object o)
        {
            return (200, "application/json", JsonSerializer.Serialize(o));
        }

        static string Arg(Dictionary<string, string> q, string key)
        {
            string v;
            return q.TryGetValue(key, out v) ? v : "";
        }

        static bool Has(string s, string term)
        {
            return s.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static double R2(double d)
        {
            return Math.Round(d, 2);
        }

        static string Rates()
        {
            XNamespace g = "http://www.gesmes.org/xml/2002-08-01", e = "http://www.ecb.int/vocabulary/2002-08-01/eurofxref";
            // The time attribute is always today, weekends included. The real daily feed carries
            // the date of the last working day it was published for.
            XElement doc = new XElement(g + "Envelope", new XAttribute(XNamespace.Xmlns + "gesmes", g), new XAttribute("xmlns", e),
                new XElement(g + "subject", "Reference rates"),
                new XElement(g + "Sender", new XElement(g + "name", "European Central Bank")),
                new XElement(e + "Cube", new XElement(e + "Cube", new XAttribute("time", DateTime.Today.ToString("yyyy-MM-dd")),
                    Tables.Rates.Select(r => new XElement(e + "Cube", new XAttribute("currency", r.Code), new XAttribute("rate", r.Rate))))));
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + doc;
        }

        static object Town((int Id, string Name, string Cc, double Lat, double Lon) t)
        {
            return new { id = t.Id, name = t.Name, coord = new { lat = t.Lat, lon = t.Lon }, sys = new { country = t.Cc } };
        }

        // "Name" or "Name,CC": towns whose name contains the term (like) or equals it.
        static IEnumerable<(int Id, string Name, string Cc, double Lat, double Lon)> Match(string term, bool like)
        {
            string[] p = term.Split(',');
            string name = p[0].Trim(), cc = p.Length > 1 ? p[1].Trim() : "";
            if (name == "")
                return new (int, string, string, double, double)[0];
            return Tables.Towns.Where(t => (like ? Has(t.Name, name) : t.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                && (cc == "" || t.Cc.Equals(cc, StringComparison.OrdinalIgnoreCase)));
        }

        static object Find(string term)
        {
            // Each town carries only id, name, coordinates and country. The real find answer also
            // gives each town's current weather, temperature and wind.
            object[] list = Match(term, true).Select(Town).ToArray();
            return new { message = "like", cod = "200", count = list.Length, list };
        }

        // Daily values from the town's latitude (yearly mean and season) and the day of the year (day-to-day swing).
        static object Forecast(Dictionary<string, string> q)
        {
            string id = Arg(q, "id"), cnt = Arg(q, "cnt");
            var town = id != "" ? Tables.Towns.Where(t => t.Id.ToString() == id) : Match(Arg(q, "q"), false);
            if (!town.Any())
                return null;
            var c = town.First();
            int n = cnt == "" ? 7 : Math.Clamp(int.Parse(cnt), 1, 16);
            double lat = Math.Abs(c.Lat);
            List<object> list = new List<object>();
            for (int i = 0; i < n; i++)
            {
                DateTime d = DateTime.Today.AddDays(i);
                double season = Math.Cos(2 * Math.PI * (d.DayOfYear - 200) / 365.25) * Math.Sign(c.Lat);
                double mean = 28 - 0.33 * lat + 0.14 * lat * season, w = Math.Sin(d.DayOfYear * 1.7 + c.Id % 13);
                double day = mean + 4 + 2 * w, night = mean - 4 + 2 * w;
                var k = Conditions[w > 0.5 ? 0 : w > 0 ? 1 : w > -0.5 ? 2 : day < 1 ? 4 : 3];
                list.Add(new {
                    dt = new DateTimeOffset(d.Year, d.Month, d.Day, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(),
                    temp = new { day = R2(day), min = R2(night - 1), max = R2(day + 1), night = R2(night), eve = R2(mean + 2 + 2 * w), morn = R2(mean - 2 + 2 * w) },
                    pressure = R2(1013 + 10 * w), humidity = (int)(70 - 20 * w),
                    weather = new[] { new { id = k.Id, main = k.Main, description = k.Description, icon = k.Icon } },
                    speed = R2(3 + 2 * Math.Abs(Math.Cos(d.DayOfYear * 1.3 + c.Id % 7))) });
            }
            return new { cod = "200", message = 0, city = Town(c), cnt = n, list };
        }

        static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2)
                + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 12742000 * Math.Asin(Math.Sqrt(a));
        }

        static (int Id, string Name, string Cc, double Lat, double Lon) Nearest(double lat, double lon)
        {
            return Tables.Towns.OrderBy(t => Distance(lat, lon, t.Lat, t.Lon)).First();
        }

        static double[] Point(string s)
        {
            return s.Split(',').Select(double.Parse).ToArray();
        }

        /// <summary>
        /// The point always resolves to the nearest town in the table, however far away it is. The
        /// name, point and bbox are that town's rather than those of the address at the requested
        /// point.
        /// </summary>
        static object Locations(string point)
        {
            double[] p = Point(point);
            var t = Nearest(p[0], p[1]);
            string country = Tables.Countries[t.Cc], name = t.Name + ", " + country;
            var pt = new { type = "Point", coordinates = new[] { t.Lat, t.Lon } };
            return new {
                authenticationResultCode = "ValidCredentials", statusCode = 200, statusDescription = "OK",
                resourceSets = new[] { new { estimatedTotal = 1, resources = new[] { new {
                    __type = "Location:http://schemas.microsoft.com/search/local/ws/rest/v1",
                    bbox = new[] { R2(t.Lat - 0.1), R2(t.Lon - 0.1), R2(t.Lat + 0.1), R2(t.Lon + 0.1) }, name, point = pt,
                    address = new { countryRegion = country, formattedAddress = name, locality = t.Name },
                    confidence = "High", entityType = "PopulatedPlace",
                    geocodePoints = new[] { new { pt.type, pt.coordinates, calculationMethod = "Rooftop", usageTypes = new[] { "Display" } } },
                    matchCodes = new[] { "Good" } } } } } };
        }

        // Nearby: places within the radius of the point; text: places whose name, address or type holds every word.
        static object Places(Dictionary<string, string> q, bool text)
        {
            // Both searches need a location and a radius here, because an empty one fails parsing
            // and Program answers 400. Google's text search takes them as optional. Every match
            // within the radius is returned at once, with no cap of twenty and no next page token.
            double[] p = Point(Arg(q, "location"));
            double radius = double.Parse(Arg(q, "radius"));
            string[] words = Arg(q, "query").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var found = Tables.Places.Select(x => (x, d: Distance(p[0], p[1], x.Lat, x.Lon)))
                .Where(y => text ? words.Length > 0 && words.All(w => Has(y.x.Name + " " + y.x.Vicinity + " " + y.x.Type, w)) : y.d <= radius)
                .OrderBy(y => y.d).Select(y => y.x);
            object[] results = found.Select(x => text
                ? (object)new { formatted_address = x.Vicinity + ", " + Tables.Countries[Nearest(x.Lat, x.Lon).Cc], geometry = Geometry(x.Lat, x.Lon), icon = Icon(x.Type), name = x.Name, types = Types(x.Type) }
                : new { geometry = Geometry(x.Lat, x.Lon), icon = Icon(x.Type), name = x.Name, types = Types(x.Type), vicinity = x.Vicinity }).ToArray();
            return new { html_attributions = new object[0], results, status = results.Length > 0 ? "OK" : "ZERO_RESULTS" };
        }

        static object Geometry(double lat, double lng)
        {
            return new { location = new { lat, lng } };
        }

        static string Icon(string type)
        {
            return "http://maps.gstatic.com/mapfiles/place_api/icons/" + type + "-71.png";
        }

        static string[] Types(string type)
        {
            return new[] { type, "point_of_interest", "establishment" };
        }

        // Places and towns with a word of the name starting with the input, the nearest to the point first, at most five.
        static object Autocomplete(Dictionary<string, string> q)
        {
            double[] p = Point(Arg(q, "location"));
            string input = Arg(q, "input");
            var places = Tables.Places.Select(x => (d: Distance(p[0], p[1], x.Lat, x.Lon), name: x.Name,
                text: x.Name + ", " + x.Vicinity + ", " + Tables.Countries[Nearest(x.Lat, x.Lon).Cc], types: Types(x.Type)));
            var towns = Tables.Towns.Select(t => (d: Distance(p[0], p[1], t.Lat, t.Lon), name: t.Name,
                text: t.Name + ", " + Tables.Countries[t.Cc], types: new[] { "locality", "political", "geocode" }));
            object[] predictions = places.Concat(towns).Where(y => input != "" && (y.name.StartsWith(input, StringComparison.OrdinalIgnoreCase) || Has(y.name, " " + input))).OrderBy(y => y.d).Take(5)
                .Select(y => new { description = y.text, matched_substrings = new[] { new { length = input.Length, offset = y.text.IndexOf(input, StringComparison.OrdinalIgnoreCase) } }, y.types })
                .ToArray();
            return new { predictions, status = predictions.Length > 0 ? "OK" : "ZERO_RESULTS" };
        }
    }
}
