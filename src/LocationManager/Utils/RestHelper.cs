/*
 * Sends requests to map, places and weather web services through one shared queue, so only one
 * request runs at a time. Each public request method builds a RestCommand holding the URL, a
 * parser and the caller's callback, and sendCmd queues it, starting it at once when the helper is
 * idle. Every response comes back through processCmd. It parses the answer to the head command,
 * resends that command on NotFound or ServiceUnavailable, or reports an error, and then starts the
 * next command. Results reach the callback as an object array tagged with a CMD_TYPE.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.IO;
using BingMapData;
using Newtonsoft.Json;
using System.Text;
using System.Globalization;
using System.Net;
using Microsoft.Phone.Net.NetworkInformation;
using Newtonsoft.Json.Linq;

namespace LocationManager.Utils
{
    public class RestHelper
    {
        public static string BingMapsKey = "YOUR_BING_MAPS_KEY";
        public static string GoogleMapsKey = "YOUR_GOOGLE_MAPS_KEY";
        public static string BASE_URL = "";
        public static string MP_URL = "";
        public static string LOCATION_URL = "http://dev.virtualearth.net/REST/v1/Locations/";
        public static string PLACES_URL = "https://maps.googleapis.com/maps/api/place/";
        public static string AudienceUri = "";
        
        public static string ACT_BASE_URL = "";
        public static string ACT_MP_URL = "";
        public static bool error = false;

        /// <summary>
        /// cmdStatus is BUSY from the moment runCmd starts a request until processCmd handles its
        /// response. TRY_COUNTER is the number of resends allowed, so one request can go out four
        /// times in all.
        /// </summary>
        private const int STATUS_IDLE = 0;
        private const int STATUS_BUSY = 1;
        private const int TRY_COUNTER = 3;

        /// <summary>
        /// Tag passed as the callback's first argument, with CMD_ERROR marking a failure.
        /// getLocation and getSearchHint leave cmdType unset, and their parsers pass
        /// CMD_GET_LOCATIONS and CMD_GET_HINT directly.
        /// </summary>
        public enum CMD_TYPE
        {
            CMD_GET_LOCATIONS,
            CMD_SEARCH,
            CMD_SEARCH_TOWN,
            CMD_FORECATS_TOWNID,
            CMD_GET_HINT,
            CMD_ERROR
        };

        /// <summary>
        /// On success results[0] holds the parsed data. On CMD_ERROR, results[0] is the
        /// HttpStatusCode and results[1] the detail message.
        /// </summary>
        public delegate void CommandResultCallback(CMD_TYPE code, object[] results);

        /// <summary>
        /// One queued request: its RESTRequest, the parser processCmd calls on success, the
        /// caller's callback and the number of resends used so far.
        /// </summary>
        private class RestCommand
        {
            public CMD_TYPE cmdType;
            public object[] cmdParams;
            public CommandResultCallback cmdCallBack;
            /// <summary>
            /// Optional hook that runCmd calls with a null argument just before the request starts.
            /// </summary>
            public AsyncCallback cmdPrepareData;
            public delegate void CommandResultParser(StreamReader reader, HttpStatusCode resultCode, string resultDetails, RestCommand cmd);
            public CommandResultParser cmdParcer;
            public RESTRequest request;
            /// <summary>
            /// Counts resends, from 0 up to TRY_COUNTER.
            /// </summary>
            public int tryCounter;

            
            public RestCommand(CommandResultParser _cmdParcer) {
                this.cmdParcer = _cmdParcer;
                this.tryCounter = 0;
            }
        }

        /// <summary>
        /// Single instance whose queue and status all six static request methods share through
        /// sendCmd.
        /// </summary>
        private static RestHelper instance = new RestHelper();

        private static string GOOGLE_TYPES = "airport|bank|bar|cafe|doctor|department_store|embassy|finance|food|restaurant|museum|subway_station|lodging";
        /// <summary>
        /// Fixed culture for floatToStr, so coordinates are written with a decimal point on any
        /// device.
        /// </summary>
        private static CultureInfo cultureForDouble = new CultureInfo("en-US");

        /// <summary>
        /// Both key helpers return a "key=" query pair, which each request URL puts last.
        /// </summary>
        public static string getBingKeyParam()
        {
            return "key=" + RestHelper.BingMapsKey;
        }

        public static string getKeyParam()
        {
            return "key=" + RestHelper.GoogleMapsKey;
        }

        /// <summary>
        /// The coordinates go into the URL path as "lat,lng". For example, (47.6, -122.3) gives
        /// ".../Locations/47.6,-122.3?inclnb=1&amp;maxResult=20&amp;key=…", and getLocationParser
        /// deserializes the answer.
        /// </summary>
        public static void getLocation(GeoCoordinate point, CommandResultCallback callback)
        {
            RestCommand cmd = new RestCommand(new RestCommand.CommandResultParser(getLocationParser));
            string url = LOCATION_URL + floatToStr(point.Latitude) + "," + floatToStr(point.Longitude) + "?inclnb=1&maxResult=20&" + getBingKeyParam();
            cmd.request = new RESTRequest(url, RESTRequest.RestMethod.RestGet, null);
            cmd.cmdCallBack = callback;
            instance.sendCmd(cmd);
        }

        /// <summary>
        /// Results are parsed by searchLocationParser into a List&lt;LocationGeneral&gt; tagged
        /// CMD_GET_LOCATIONS.
        /// </summary>
        public static void searchLocation(GeoCoordinate point, int radius, CommandResultCallback callback)
        {
            RestCommand cmd = new RestCommand(new RestCommand.CommandResultParser(searchLocationParser));
            cmd.cmdType = CMD_TYPE.CMD_GET_LOCATIONS;
            string url = PLACES_URL + "nearbysearch/json?location="
                + floatToStr(point.Latitude) + "," + floatToStr(point.Longitude) + "&radius=" + radius + "&sensor=true&" + getKeyParam();
            cmd.request = new RESTRequest(url, RESTRequest.RestMethod.RestGet, null);
            cmd.cmdCallBack = callback;
            instance.sendCmd(cmd);
        }

        public static void searchTownByName(string term, CommandResultCallback callback)
        {
            RestCommand cmd = new RestCommand(new RestCommand.CommandResultParser(searchTownParser));
            cmd.cmdType = CMD_TYPE.CMD_SEARCH_TOWN;
            // Spaces become '+' so a two-word name stays one query value, and no other character
            // is escaped. A null term throws here, before anything is queued.
            term = term.Replace(" ", "+");
            string url = "http://api.openweathermap.org/data/2.5/find?q=" + term + "&units=metric&mode=json&type=like";
            cmd.request = new RESTRequest(url, RESTRequest.RestMethod.RestGet, null);
            cmd.cmdCallBack = callback;
            instance.sendCmd(cmd);
        }

        /// <summary>
        /// Shares forecastParser and the CMD_FORECATS_TOWNID tag with forecastByTownId and differs
        /// only in the q query key. cnt=7 asks for seven daily entries.
        /// </summary>
        public static void forecastByTownName(string name, CommandResultCallback callback)
        {
            RestCommand cmd = new RestCommand(new RestCommand.CommandResultParser(forecastParser));
            cmd.cmdType = CMD_TYPE.CMD_FORECATS_TOWNID;
            string url = "http://api.openweathermap.org/data/2.5/forecast/daily?q=" + name + "&mode=json&units=metric&cnt=7";
            cmd.request = new RESTRequest(url, RESTRequest.RestMethod.RestGet, null);
            cmd.cmdCallBack = callback;
            instance.sendCmd(cmd);
        }

        public static void forecastByTownId(string id, CommandResultCallback callback)
        {
            RestCommand cmd = new RestCommand(new RestCommand.CommandResultParser(forecastParser));
            cmd.cmdType = CMD_TYPE.CMD_FORECATS_TOWNID;
            string url = "http://api.openweathermap.org/data/2.5/forecast/daily?id=" + id + "&mode=json&units=metric&cnt=7";
            cmd.request = new RESTRequest(url, RESTRequest.RestMethod.RestGet, null);
            cmd.cmdCallBack = callback;
            instance.sendCmd(cmd);
        }

        /// <summary>
        /// Uses the same parser as searchLocation, but the results are tagged CMD_SEARCH.
        /// </summary>
        public static void searchLocationByTerm(GeoCoordinate point, int radius, string term, CommandResultCallback callback)
        {
            RestCommand cmd = new RestCommand(new RestCommand.CommandResultParser(searchLocationParser));
            cmd.cmdType = CMD_TYPE.CMD_SEARCH;
            term = term.Replace(" ", "+");
            string url = PLACES_URL + "textsearch/json?query= " + term + "&location="
                + floatToStr(point.Latitude) + "," + floatToStr(point.Longitude) + "&radius=" + radius + "&sensor=true&" + getKeyParam();
            cmd.request = new RESTRequest(url, RESTRequest.RestMethod.RestGet, null);
            cmd.cmdCallBack = callback;
            instance.sendCmd(cmd);
        }

        /// <summary>
        /// The predictions come back as a List&lt;string&gt; of descriptions tagged CMD_GET_HINT.
        /// </summary>
        public static void getSearchHint(GeoCoordinate point, int radius, string term, CommandResultCallback callback)
        {
            RestCommand cmd = new RestCommand(new RestCommand.CommandResultParser(getSearchHintParser));
            term = term.Replace(" ", "+");
            string url = PLACES_URL + "autocomplete/json?input=" + term + "&location="
                + floatToStr(point.Latitude) + "," + floatToStr(point.Longitude) + "&radius=" + radius + "&sensor=true&" + getKeyParam();
            cmd.request = new RESTRequest(url, RESTRequest.RestMethod.RestGet, null);
            cmd.cmdCallBack = callback;
            instance.sendCmd(cmd);
        }

        /// <summary>
        /// Formats with en-US rules, so 52.5 becomes "52.5" even where the device culture would
        /// write "52,5", which would add a stray comma to the "lat,lng" pair.
        /// </summary>
        public static string floatToStr(double d)
        {
            return d.ToString(cultureForDouble);
        }   

        /// <summary>
        /// The Bing response object becomes results[0]. The status code is not read, since
        /// processCmd calls parsers only for OK or Accepted.
        /// </summary>
        static private void getLocationParser(StreamReader reader, HttpStatusCode resultCode, string resultDetails, RestCommand cmd)
        {

            object[] results = new object[1];
            results[0] = deseriallizeThis<BingMapData.Response>(reader);
            cmd.cmdCallBack(CMD_TYPE.CMD_GET_LOCATIONS, results);
        }

        static private void getSearchHintParser(StreamReader reader, HttpStatusCode resultCode, string resultDetails, RestCommand cmd)
        {
            object[] results = new object[1];
            List<string> list = new List<string>();
            string jsonResult = reader.ReadToEnd();
            // The cast assumes a JSON object. A body without "predictions" throws, and processCmd
            // passes the error to the callback.
            JObject jObject = (JObject)JsonConvert.DeserializeObject(jsonResult);
            foreach (var r in jObject["predictions"].Children())
            {
                try
                {
                    // An entry whose description can't be read as a string is skipped, and the
                    // remaining hints keep their order.
                    list.Add(r.Value<string>("description"));
                }
                catch (Exception e)
                { }
            }
            results[0] = list;
            cmd.cmdCallBack(CMD_TYPE.CMD_GET_HINT, results);
        }

        /// <summary>
        /// Builds one WeatherGeneral per element of "list". A day missing a field such as temp or
        /// weather[0] throws inside the try and is left out, and a body without "list" yields an
        /// empty list rather than an error.
        /// </summary>
        static private void forecastParser(StreamReader reader, HttpStatusCode resultCode, string resultDetails, RestCommand cmd) {
            object[] results = new object[1];
            List<WeatherGeneral> list = new List<WeatherGeneral>();
            string jsonResult = reader.ReadToEnd();
            JObject jObject = (JObject)JsonConvert.DeserializeObject(jsonResult);
            if (jObject["list"] != null) {
                foreach (var r in jObject["list"].Children())
                {
                    try
                    {
                        WeatherGeneral day = new WeatherGeneral();
                        day.date = r.Value<string>("dt");
                        day.tempDay = r.Value<JToken>("temp").Value<string>("day");
                        day.tempNight = r.Value<JToken>("temp").Value<string>("night");
                        day.tempEvening = r.Value<JToken>("temp").Value<string>("eve");
                        day.tempMorning = r.Value<JToken>("temp").Value<string>("morn");
                        day.tempMin = r.Value<JToken>("temp").Value<string>("min");
                        day.tempMax = r.Value<JToken>("temp").Value<string>("max");
                        day.pressure = r.Value<string>("pressure");
                        day.humidity = r.Value<string>("humidity");
                        day.weatherDescr = r.Value<JToken>("weather")[0].Value<string>("description");
                        day.weatherIcon = r.Value<JToken>("weather")[0].Value<string>("icon");
                        day.speed = r.Value<string>("speed");
                        // dt is Unix time in seconds, so dt "86400" gives 2 January 1970 00:00,
                        // which "f" then formats as a long date with a short time in the current
                        // culture.
                        DateTime updated = new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(long.Parse(day.date));
                        day.date = updated.ToString("f") != null ? updated.ToString("f") : "";
                        // The icon code becomes a local image path: "x" gives
                        // "/Images/Weather/x.png".
                        day.weatherIcon = "/Images/Weather/" + day.weatherIcon + ".png";
                        list.Add(day);
                    }
                    catch (Exception e) {
                    }
                }
            }

            results[0] = list;
            cmd.cmdCallBack(cmd.cmdType, results);
        }

        /// <summary>
        /// Builds a TownGeneral per element of "list" from name, id and sys.country. A town without
        /// sys throws and is skipped, and a body without "list" yields an empty list.
        /// </summary>
        static private void searchTownParser(StreamReader reader, HttpStatusCode resultCode, string resultDetails, RestCommand cmd)
        {
            object[] results = new object[1];
            List<TownGeneral> list = new List<TownGeneral>();
            string jsonResult = reader.ReadToEnd();
            JObject jObject = (JObject)JsonConvert.DeserializeObject(jsonResult);
            if (jObject["list"] != null)
            {
                foreach (var r in jObject["list"].Children())
                {
                    try
                    {
                        TownGeneral town = new TownGeneral();
                        town.Name = r.Value<string>("name");
                        town.Id = r.Value<string>("id");
                        town.Country = r.Value<JToken>("sys").Value<string>("country");
                        list.Add(town);
                    }
                    catch (Exception e)
                    { }
                }
            }
          
            results[0] = list;
            cmd.cmdCallBack(cmd.cmdType, results);
        }

        private static void searchLocationParser(StreamReader reader, HttpStatusCode resultCode, string resultDetails, RestCommand cmd)
        {
            object[] results = new object[1];
            List<LocationGeneral> list = new List<LocationGeneral>();
            string jsonResult = reader.ReadToEnd();
            // Unlike the town and forecast parsers, a body without "results" throws here, and the
            // callback gets an error.
            JObject jObject = (JObject)JsonConvert.DeserializeObject(jsonResult);
            foreach (var r in jObject["results"].Children())
            {
                try
                {
                    LocationGeneral place = new LocationGeneral();
                    place.Name = r.Value<string>("name");
                    // vicinity is preferred and formatted_address is the fallback, so Address
                    // stays null only when both keys are missing.
                    string address = r.Value<string>("vicinity");
                    if (address == null)
                        address = r.Value<string>("formatted_address");
                    place.Address = address;
                    place.Icon = r.Value<string>("icon");
                    // Type holds the JSON text of the whole types array, not a single type, or ""
                    // when the key is absent.
                    place.Type = r["types"] != null ? r.Value<JToken>("types").ToString() : "";
                    JToken jsonGeometry = r.Value<JToken>("geometry");
                    JToken loc = jsonGeometry.Value<JToken>("location");
                    // A place without geometry.location throws here and is left out of the list.
                    place.Location = new GeoCoordinate(loc.Value<double>("lat"), loc.Value<double>("lng"));
                    list.Add(place);
                }
                catch (Exception e)
                { 
                }
            }
            results[0] = list;
            cmd.cmdCallBack(cmd.cmdType, results);
        }

        public static string encodeTo64(byte[] buf)
        {
            return System.Convert.ToBase64String(buf);
        }

        /// <summary>
        /// Each sbyte is cast to byte keeping its bit pattern, so -1 becomes 255 before encoding.
        /// </summary>
        public static string encodeTo64(sbyte[] _buf)
        {
            byte[] buf = new byte[_buf.Length];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] = (byte)_buf[i];
            }
            return System.Convert.ToBase64String(buf);
        }

        /// <summary>
        /// Encodes the string's UTF-8 bytes, so a non-ASCII character such as é takes two bytes.
        /// </summary>
        public static string encodeTo64(string toEncode)
        {
            return System.Convert.ToBase64String(new UTF8Encoding().GetBytes(toEncode));
        }

        /// <summary>
        /// Inverse of the sbyte encoder: a decoded byte of 200 becomes -56. Input that is not valid
        /// Base64 throws FormatException.
        /// </summary>
        public static sbyte[] decodeFrom64SBytes(string encodedData)
        {
            byte[] buf = System.Convert.FromBase64String(encodedData);
            sbyte[] buf2 = new sbyte[buf.Length];
            for (int i = 0; i < buf2.Length; i++)
            {
                buf2[i] = (sbyte)buf[i];
            }
            return buf2;
        }

        public static byte[] decodeFrom64Bytes(string encodedData)
        {
            return System.Convert.FromBase64String(encodedData);
        }

        
    /// <summary>
    /// Reads straight from reader.BaseStream, skipping anything the reader has buffered, so the
    /// reader must be unread. processCmd hands parsers a fresh one over the whole body.
    /// </summary>
    public static T deseriallizeThis<T>(StreamReader reader)  
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            return (T)serializer.ReadObject(reader.BaseStream);
        }

        /// <summary>
        /// Empties the queue and marks the helper idle, so the next sendCmd starts at once. A
        /// request already started is not stopped.
        /// </summary>
        public static void cancelAll()
        {
            lock (instance.cmdQueue)
            {
                instance.cmdQueue.Clear();
                instance.cmdStatus = STATUS_IDLE;
            }
        }

        private CommandResultCallback toCancelResult;

        /// <summary>
        /// Removes only the requests using this callback and keeps the rest in order. The request
        /// in flight stays at the head until its response comes, and the callback is remembered so
        /// processCmd can drop that response if it is meant for it.
        /// </summary>
        public static void cancelAll(CommandResultCallback callback)
        {
            lock (instance.cmdQueue)
            {
                Queue<RestCommand> newCmdQueue = new Queue<RestCommand>();
                // Only the head can be in flight, so inFlight is true for the first command
                // dequeued and false afterwards.
                bool inFlight = instance.cmdStatus == STATUS_BUSY;

                while (instance.cmdQueue.Count > 0)
                {
                    RestCommand cmd = instance.cmdQueue.Dequeue();
                    // Example, busy with the queue [A(cb), B(cb), C(other)]: A is kept because it
                    // is in flight, B is dropped and C is kept. When idle, both A and B are
                    // dropped.
                    if (cmd.cmdCallBack != callback || inFlight)
                        newCmdQueue.Enqueue(cmd);
                    inFlight = false;
                }

                instance.cmdQueue = newCmdQueue;
                instance.toCancelResult = instance.cmdStatus == STATUS_BUSY ? callback : null;
            }
        }

        /// <summary>
        /// The head is the command running or about to run, and it leaves the queue only when
        /// processCmd handles its final response.
        /// </summary>
        Queue<RestCommand> cmdQueue = new Queue<RestCommand>();
        int cmdStatus = STATUS_IDLE;
        public static AsyncCallback cmdErrorParser = null;

        /// <summary>
        /// When busy, the command just waits, and processCmd starts it once the ones ahead of it
        /// finish.
        /// </summary>
        void sendCmd(RestCommand cmd)
        {
            lock (cmdQueue)
            {
                cmdQueue.Enqueue(cmd);
                if (cmdStatus == STATUS_IDLE)
                {
                    runCmd();
                }
            }
        }

        void runCmd()
        {
            lock (cmdQueue)
            {
                try
                {
                    // some command is running --> just return
                    if (cmdStatus == STATUS_BUSY)
                        return;

                    // if no command left, just return
                    if (cmdQueue.Count == 0)
                        return;

                   
                    // otherwise, run the first command
                    RestCommand cmd = cmdQueue.Peek();

                    // first, call presending hook, if one is installed
                    // (e.g., to encrypt the request)
                    if (cmd.cmdPrepareData != null)
                        cmd.cmdPrepareData(null);


                    // Marked busy before start, so sendCmd calls made during the request only
                    // enqueue.
                    cmdStatus = STATUS_BUSY;

                    // Every request reports back through processCmd, which keeps the queue and the
                    // status in step with responses.
                    cmd.request.setParser(new RESTRequest.RestResultParser(processCmd));
                    cmd.request.start(true);
                }
                catch (Exception e)
                {
                    // A request that cannot start is answered as unavailable: it is tried again,
                    // then its error goes to the callback, and the queue moves on.
                    processCmd(null, HttpStatusCode.ServiceUnavailable, e.Message, null);
                }
            }
        }

        void processCmd(StreamReader reader, HttpStatusCode resultCode, string resultDetails, HttpWebResponse response)
        {
            lock (cmdQueue)
            {
                try
                {
                    // A response that arrives after cancelAll() emptied the queue is ignored.
                    if (instance.cmdQueue.Count == 0)
                        return;

                    // Only one request runs at a time, so the head is the command this response
                    // answers.
                    RestCommand cmd = cmdQueue.Peek();
                    // The head was in flight when cancelAll(callback) was called with its callback,
                    // so it is dequeued and its response discarded. toCancelResult is cleared by
                    // any one response, before a callback could set it again.
                    bool cancelled = toCancelResult != null && cmd.cmdCallBack == toCancelResult;
                    toCancelResult = null;
                    if (cancelled)
                    {
                        cmdQueue.Dequeue();
                    }
                    else
                    {
                        try
                        {
                            if (reader != null)
                            {
                                string result = reader.ReadToEnd();
                                // The body is read fully once and wrapped in a new reader over its
                                // UTF-8 bytes, so parsers and deseriallizeThis read it from the
                                // start.
                                reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(result)));
                            }
                            if (resultCode == HttpStatusCode.OK || resultCode == HttpStatusCode.Accepted)
                            {
                                // Dequeued before parsing, so when a parser throws, the queue
                                // still moves on and the error goes to the callback.
                                cmdQueue.Dequeue();
                                cmd.cmdParcer(reader, resultCode, resultDetails, cmd);
                            }
                            else if ((resultCode == HttpStatusCode.NotFound || resultCode == HttpStatusCode.ServiceUnavailable)
                                && cmd.tryCounter < RestHelper.TRY_COUNTER)
                            {
                                // The command stays at the head, and runCmd below sends it again.
                                // Trace: three failures raise the counter to 1, 2 and 3, and a
                                // fourth failure finds 3, which is not below TRY_COUNTER, so it
                                // goes to the error branch.
                                cmd.tryCounter++;
                            }
                            else
                            {
                                // Any other status, or NotFound and ServiceUnavailable once the
                                // resends are used up, ends the command with CMD_ERROR.
                                cmdQueue.Dequeue();
                                processCmdError(reader, resultCode, resultDetails, cmd);
                            }
                        }
                        catch (Exception e)
                        {
                            // An answer its parser cannot read, such as a body without the
                            // expected key, reaches the callback as an error.
                            try
                            {
                                processCmdError(null, resultCode, e.Message, cmd);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    // Reached after every outcome (cancelled, parsed, resent or failed), so the
                    // next command, or the same one when resent, starts here.
                    cmdStatus = STATUS_IDLE;
                    runCmd();
                }
                catch (Exception e)
                {
                   
                }
            }
        }

        /// <summary>
        /// Error results are packed as [status code, details] and go straight to the command's own
        /// callback when it has one.
        /// </summary>
        void processCmdError(StreamReader reader, HttpStatusCode resultCode, string resultDetails, RestCommand cmd)
        {
            object[] results = new object[2];
            results[0] = resultCode;
            results[1] = resultDetails;

            if (cmd.cmdCallBack != null)
            {
                cmd.cmdCallBack(CMD_TYPE.CMD_ERROR, results);
                return;
            }

            // A command without a callback passes the error on. Commands are dequeued until one
            // with a callback is found, and that one gets the error. An empty queue makes Dequeue
            // throw, which processCmd catches.
            while (cmd != null && cmd.cmdCallBack == null)
            {
                cmd = cmdQueue.Dequeue();
            }
            if (cmd != null && cmd.cmdCallBack != null)
                cmd.cmdCallBack(CMD_TYPE.CMD_ERROR, results);
        }
    }
}
