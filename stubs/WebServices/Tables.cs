// Data tables of the web services stand-in: EUR rates, towns, countries and places (no outside source is asked).
using System.Collections.Generic;

namespace WebServices
{
    /// <summary>
    /// The rates are fixed values. The real daily feed changes them each working day and no longer
    /// lists LTL, LVL, HRK or RUB.
    /// </summary>
    static class Tables
    {
        // Units per one euro, for every code the app's currency converter lists.
        public static readonly (string Code, double Rate)[] Rates = {
            ("USD", 1.0812), ("JPY", 162.45), ("BGN", 1.9558), ("CZK", 25.312), ("DKK", 7.4606), ("GBP", 0.8497),
            ("HUF", 395.1), ("LTL", 3.4528), ("LVL", 0.7028), ("PLN", 4.3012), ("RON", 4.9741), ("SEK", 11.352),
            ("CHF", 0.9513), ("NOK", 11.605), ("HRK", 7.5345), ("RUB", 98.52), ("TRY", 35.214), ("AUD", 1.6432),
            ("BRL", 5.9547), ("CAD", 1.4821), ("CNY", 7.8236), ("HKD", 8.4417), ("IDR", 17251.3), ("ILS", 3.9807),
            ("INR", 90.412), ("KRW", 1460.27), ("MXN", 21.418), ("MYR", 4.7832), ("NZD", 1.8034), ("PHP", 62.103),
            ("SGD", 1.4527), ("THB", 37.915), ("ZAR", 19.842) };

        /// <summary>
        /// Only these towns exist here. Any other name gives an empty find list and a 404 forecast,
        /// where the real service knows far more places.
        /// </summary>
        public static readonly (int Id, string Name, string Cc, double Lat, double Lon)[] Towns = {
            (2643743, "London", "GB", 51.5085, -0.1257), (6058560, "London", "CA", 42.9834, -81.233),
            (2988507, "Paris", "FR", 48.8534, 2.3488), (4717560, "Paris", "US", 33.6609, -95.5555),
            (2950159, "Berlin", "DE", 52.5244, 13.4105), (524901, "Moscow", "RU", 55.7522, 37.6156),
            (1850147, "Tokyo", "JP", 35.6895, 139.6917), (3117735, "Madrid", "ES", 40.4165, -3.7026),
            (3169070, "Rome", "IT", 41.8947, 12.4839), (2761369, "Vienna", "AT", 48.2085, 16.3721),
            (3067696, "Prague", "CZ", 50.088, 14.4208), (756135, "Warsaw", "PL", 52.2298, 21.0118),
            (2759794, "Amsterdam", "NL", 52.374, 4.8897), (2800866, "Brussels", "BE", 50.8505, 4.3488),
            (727011, "Sofia", "BG", 42.6975, 23.3242), (3054643, "Budapest", "HU", 47.498, 19.0399),
            (683506, "Bucharest", "RO", 44.4323, 26.1063), (2673730, "Stockholm", "SE", 59.3326, 18.0649),
            (3143244, "Oslo", "NO", 59.9127, 10.7461), (2618425, "Copenhagen", "DK", 55.6759, 12.5655),
            (658225, "Helsinki", "FI", 60.1695, 24.9354), (2657896, "Zurich", "CH", 47.3667, 8.55),
            (745044, "Istanbul", "TR", 41.0138, 28.9497), (2964574, "Dublin", "IE", 53.3331, -6.2489),
            (2267057, "Lisbon", "PT", 38.7167, -9.1333), (264371, "Athens", "GR", 37.9838, 23.7278),
            (456172, "Riga", "LV", 56.946, 24.1059), (593116, "Vilnius", "LT", 54.6892, 25.2798),
            (3186886, "Zagreb", "HR", 45.8144, 15.978), (703448, "Kyiv", "UA", 50.4547, 30.5238),
            (5128581, "New York", "US", 40.7143, -74.006), (5368361, "Los Angeles", "US", 34.0522, -118.2437),
            (4887398, "Chicago", "US", 41.85, -87.65), (5391959, "San Francisco", "US", 37.7749, -122.4194),
            (6167865, "Toronto", "CA", 43.7001, -79.4163), (6173331, "Vancouver", "CA", 49.2497, -123.1193),
            (2147714, "Sydney", "AU", -33.8679, 151.2073), (2158177, "Melbourne", "AU", -37.814, 144.9633),
            (1816670, "Beijing", "CN", 39.9075, 116.3972), (1819729, "Hong Kong", "HK", 22.2855, 114.1577),
            (1275339, "Mumbai", "IN", 19.0144, 72.8479), (1835848, "Seoul", "KR", 37.5683, 126.9778),
            (1880252, "Singapore", "SG", 1.2897, 103.8501), (1609350, "Bangkok", "TH", 13.754, 100.5014),
            (3369157, "Cape Town", "ZA", -33.9258, 18.4232), (3530597, "Mexico City", "MX", 19.4285, -99.1277),
            (3451190, "Rio de Janeiro", "BR", -22.9028, -43.2075), (3448439, "Sao Paulo", "BR", -23.5475, -46.6361),
            (3435910, "Buenos Aires", "AR", -34.6132, -58.3772), (293397, "Tel Aviv", "IL", 32.0809, 34.7806),
            (1642911, "Jakarta", "ID", -6.2146, 106.8451), (1701668, "Manila", "PH", 14.6042, 120.9822),
            (1735161, "Kuala Lumpur", "MY", 3.1412, 101.6865), (2193733, "Auckland", "NZ", -36.8485, 174.7635),
            (360630, "Cairo", "EG", 30.0626, 31.2497) };

        public static readonly Dictionary<string, string> Countries = new Dictionary<string, string> {
            ["GB"] = "United Kingdom", ["CA"] = "Canada", ["FR"] = "France", ["US"] = "United States", ["DE"] = "Germany",
            ["RU"] = "Russia", ["JP"] = "Japan", ["ES"] = "Spain", ["IT"] = "Italy", ["AT"] = "Austria",
            ["CZ"] = "Czech Republic", ["PL"] = "Poland", ["NL"] = "Netherlands", ["BE"] = "Belgium", ["BG"] = "Bulgaria",
            ["HU"] = "Hungary", ["RO"] = "Romania", ["SE"] = "Sweden", ["NO"] = "Norway", ["DK"] = "Denmark",
            ["FI"] = "Finland", ["CH"] = "Switzerland", ["TR"] = "Turkey", ["IE"] = "Ireland", ["PT"] = "Portugal",
            ["GR"] = "Greece", ["LV"] = "Latvia", ["LT"] = "Lithuania", ["HR"] = "Croatia", ["UA"] = "Ukraine",
            ["AU"] = "Australia", ["CN"] = "China", ["HK"] = "Hong Kong", ["IN"] = "India", ["KR"] = "South Korea",
            ["SG"] = "Singapore", ["TH"] = "Thailand", ["ZA"] = "South Africa", ["MX"] = "Mexico", ["BR"] = "Brazil",
            ["AR"] = "Argentina", ["IL"] = "Israel", ["ID"] = "Indonesia", ["PH"] = "Philippines", ["MY"] = "Malaysia",
            ["NZ"] = "New Zealand", ["EG"] = "Egypt" };

        /// <summary>
        /// Nearby, text and autocomplete searches only ever find these places, which all lie around
        /// four cities. A search anywhere else gives ZERO_RESULTS, apart from the towns that
        /// autocomplete also lists.
        /// </summary>
        public static readonly (string Name, string Type, double Lat, double Lon, string Vicinity)[] Places = {
            ("British Museum", "museum", 51.5194, -0.127, "Great Russell St, London"),
            ("National Gallery", "museum", 51.5089, -0.1283, "Trafalgar Square, London"),
            ("Heathrow Airport", "airport", 51.47, -0.4543, "Hounslow, London"),
            ("The Savoy", "lodging", 51.5104, -0.1204, "Strand, London"),
            ("Harrods", "department_store", 51.4994, -0.1633, "87-135 Brompton Rd, London"),
            ("Bank of England", "bank", 51.5142, -0.0885, "Threadneedle St, London"),
            ("King's Cross St. Pancras", "subway_station", 51.5308, -0.1238, "Euston Rd, London"),
            ("Louvre Museum", "museum", 48.8606, 2.3376, "Rue de Rivoli, Paris"),
            ("Musee d'Orsay", "museum", 48.86, 2.3266, "1 Rue de la Legion d'Honneur, Paris"),
            ("Charles de Gaulle Airport", "airport", 49.0097, 2.5479, "Roissy-en-France"),
            ("Cafe de Flore", "cafe", 48.854, 2.3325, "172 Boulevard Saint-Germain, Paris"),
            ("Galeries Lafayette", "department_store", 48.8738, 2.332, "40 Boulevard Haussmann, Paris"),
            ("Hotel Ritz Paris", "lodging", 48.8681, 2.329, "15 Place Vendome, Paris"),
            ("Pergamon Museum", "museum", 52.5212, 13.3969, "Bodestrasse 1-3, Berlin"),
            ("Hotel Adlon Kempinski", "lodging", 52.5162, 13.3804, "Unter den Linden 77, Berlin"),
            ("Berlin Brandenburg Airport", "airport", 52.3667, 13.5033, "Schoenefeld"),
            ("Metropolitan Museum of Art", "museum", 40.7794, -73.9632, "1000 5th Ave, New York"),
            ("John F. Kennedy International Airport", "airport", 40.6413, -73.7781, "Queens, New York"),
            ("Grand Central Terminal", "subway_station", 40.7527, -73.9772, "89 E 42nd St, New York"),
            ("Katz's Delicatessen", "restaurant", 40.7223, -73.9874, "205 E Houston St, New York") };
    }
}
