/*
 * Tests the weather pivot and RestHelper against the WebServices process that WebStandIn starts,
 * plus a local one-answer Service reached through the default web proxy for error, retry and
 * cancel cases. Device tests open pivot 6 and poll with Until, since answers arrive on other
 * threads, and Temps reads the four temperatures of each forecast row from the screen text.
 * RestHelper tests pass callbacks to its static look-ups and spin until they run, relying on its
 * queue answering commands one after another in the order sent. Tests run one at a time, so proxy
 * swaps and the shared queue never overlap.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Emulator;
using LocationManager.Utils;
using Xunit;
using CMD = LocationManager.Utils.RestHelper.CMD_TYPE;

namespace MyUnits.Tests
{
    // The weather forecast in the device, and RestHelper's look-ups through the web stand-in.
    public class WeatherTests
    {
        /// <summary>
        /// The web process must be up before the app starts, so the proxy and Places URL it sets
        /// are in place.
        /// </summary>
        static Phone Start(bool reset)
        {
            WebStandIn.Start();
            return TestPhone.Start(6, reset);
        }

        // Web answers come on other threads: run the phone a second at a time until the screen shows what is awaited.
        static string Until(Phone p, Func<string, bool> ok)
        {
            // At most 30 one-second waits; the final assert prints the last screen when the
            // awaited text never came.
            string s = p.Do("show");
            for (int i = 0; i < 30 && !ok(s); i++)
                s = p.Do("wait 1");
            Assert.True(ok(s), s);
            return s;
        }

        static double[] Temps(string screen)
        {
            // Matches rows such as [0] followed by four quoted numbers and flattens the groups of
            // every row into one array, so seven rows give 28 values; invariant culture keeps "."
            // as the decimal point.
            return Regex.Matches(screen, @"\[\d\] ""(-?[\d.]+)"" ""(-?[\d.]+)"" ""(-?[\d.]+)"" ""(-?[\d.]+)""")
                .SelectMany(m => m.Groups.Cast<Group>().Skip(1)).Select(g => double.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();
        }

        static void Near(double[] expected, double[] actual)
        {
            // A tolerance of 0.02 absorbs rounding in the shown values.
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.InRange(actual[i], expected[i] - 0.02, expected[i] + 0.02);
        }

        [Fact]
        public void TownHintsForecastAndUnits()
        {
            Phone p = Start(true);
            p.Do("type searchText Lon");
            // One second after typing, the hint list is not yet filled.
            Assert.DoesNotContain("London (GB)", p.Do("wait 1"));
            Assert.Contains("[1] \"London (CA)\"", Until(p, s => s.Contains("[0] \"London (GB)\"")));
            Assert.Contains("searchText TextBox \"London (GB)\"", p.Do("select hintList 0"));
            // The forecast first shows Fahrenheit with a celsius button; after switching, each
            // first value must be 32 + 1.8 times its Celsius value, so 20 shown as Celsius pairs
            // with 68.
            string screen = Until(p, s => Temps(s).Length == 28);
            double[] f = Temps(screen);
            Assert.Contains("appbar: [celsius]", screen);
            screen = p.Do("appbar celsius");
            Assert.Contains("appbar: [fahrenheit]", screen);
            double[] c = Temps(screen);
            Near(f, c.Select(x => 32 + 1.8 * x).ToArray());
            Near(f, Temps(p.Do("appbar fahrenheit")));
            // Celsius is left chosen before the restart, so the kept store must bring back Celsius
            // and the fahrenheit button.
            p.Do("appbar celsius");
            p = Start(false);
            Assert.Contains("appbar: [fahrenheit]", p.Do("type searchText London,GB"));
            // Tapping ">" fetches the forecast for the typed town.
            p.Do("tap \">\"");
            Near(c, Temps(Until(p, s => Temps(s).Length == 28)));
            Until(p, s => s.Contains("[0] \"London (GB)\""));
            p.Do("type searchText Nowhere");
            Until(p, s => !s.Contains("hintList")); // no town found: the old hints go
        }

        [Fact]
        public void LookUpsAnswerOneAfterAnotherInOrder()
        {
            WebStandIn.Start();
            // The lock guards got because callbacks run on other threads; each entry keeps the
            // command code and the first result.
            var got = new List<(CMD code, object result)>();
            RestHelper.CommandResultCallback cb = (c, r) => { lock (got) got.Add((c, r[0])); };
            var london = new GeoCoordinate(51.51, -0.13);
            RestHelper.getLocation(london, cb);
            RestHelper.searchLocation(london, 1000, cb);
            RestHelper.searchLocationByTerm(london, 5000, "museum London", cb);
            RestHelper.getSearchHint(london, 5000, "Har", cb);
            Assert.True(SpinWait.SpinUntil(() => got.Count == 4, 20000));
            // Callbacks come in call order; getLocation and searchLocation both report
            // CMD_GET_LOCATIONS.
            Assert.Equal(new[] { CMD.CMD_GET_LOCATIONS, CMD.CMD_GET_LOCATIONS, CMD.CMD_SEARCH, CMD.CMD_GET_HINT }, got.Select(g => g.code));
            Assert.Equal("London, United Kingdom", ((BingMapData.Response)got[0].result).ResourceSets[0].Resources[0].Name);
            var near = (List<LocationGeneral>)got[1].result;
            Assert.Equal(new[] { "National Gallery", "The Savoy" }, near.Select(l => l.Name));
            Assert.Equal("Strand, London", near[1].Address);
            Assert.Equal(51.5104, near[1].Location.Latitude);
            var found = (List<LocationGeneral>)got[2].result;
            Assert.Equal(new[] { "National Gallery", "British Museum" }, found.Select(l => l.Name));
            Assert.Equal("Great Russell St, London, United Kingdom", found[1].Address);
            Assert.Equal(new[] { "Harrods, 87-135 Brompton Rd, London, United Kingdom" }, (List<string>)got[3].result);
        }

        [Fact]
        public void UnknownTownShowsTheAppsMessage()
        {
            Phone p = Start(true);
            p.Do("type searchText Nowhere");
            p.Answer("ok");
            p.Do("tap \">\"");
            // Polls Printed rather than the screen, where the message box is logged.
            Until(p, s => p.Printed.Contains("[message box] Error\n  Could not get the weather forecast"));
        }

        // A web service of one answer, met through the proxy setting: every request gets the same status and body.
        sealed class Service : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, read back from LocalEndpoint to build the
            /// proxy address.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            readonly IWebProxy old;
            /// <summary>
            /// Hits counts requests received; the accept thread raises it with Interlocked while
            /// the test reads it.
            /// </summary>
            public int Hits;

            public Service(int code, string body)
            {
                WebStandIn.Start();
                // Commands an earlier test left (a town search of its hint timer) answer first: one queued after them waits for them.
                bool drained = false;
                RestHelper.searchTownByName("x", (c, r) => drained = true);
                Assert.True(SpinWait.SpinUntil(() => drained, 20000));
                // The previous proxy is kept so Dispose can put it back.
                old = WebRequest.DefaultWebProxy;
                listener.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                byte[] data = Encoding.UTF8.GetBytes(body);
                // Serves one connection at a time: reads request lines up to the blank one,
                // ignoring any body, counts the hit, writes the status line and body, then closes.
                // Stopping the listener in Dispose makes AcceptTcpClient throw, which the empty
                // catch turns into the end of the thread.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                            using (TcpClient c = listener.AcceptTcpClient())
                            {
                                var r = new StreamReader(c.GetStream());
                                while (r.ReadLine() is string h && h != "") { }
                                Interlocked.Increment(ref Hits);
                                c.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + code + " X\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n"));
                                c.GetStream().Write(data);
                            }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() { WebRequest.DefaultWebProxy = old; listener.Stop(); }
        }

        /// <summary>
        /// Asks for town "1" and waits up to 20 seconds for the callback; the code starts as
        /// CMD_ERROR and is overwritten by the one the callback reports.
        /// </summary>
        static object[] Forecast(out CMD code)
        {
            object[] res = null;
            CMD c = CMD.CMD_ERROR;
            RestHelper.forecastByTownId("1", (k, r) => { c = k; res = r; });
            Assert.True(SpinWait.SpinUntil(() => res != null, 20000));
            code = c;
            return res;
        }

        [Fact]
        public void ForecastDropsEntriesWithoutDateTempOrWeather()
        {
            string temp = "\"temp\":{\"day\":20.5,\"night\":10,\"eve\":15,\"morn\":12,\"min\":9,\"max\":21}", sky = "\"weather\":[{\"description\":\"rain\",\"icon\":\"10d\"}]";
            // Only the first entry has a date, a temp block and a non-empty weather list: the
            // second has no weather, the third no dt, the fourth no temp. Its dt of 86400 seconds
            // is one day past the Unix epoch, matching the expected DateTime.
            using (new Service(200, "{\"list\":[{\"dt\":86400," + temp + "," + sky + "},{\"dt\":1," + temp + ",\"weather\":[]},{" + temp + "," + sky + "},{\"dt\":1," + sky + "}]}"))
            {
                CMD code;
                var list = (List<WeatherGeneral>)Forecast(out code)[0];
                Assert.Equal(CMD.CMD_FORECATS_TOWNID, code);
                WeatherGeneral w = Assert.Single(list);
                Assert.Equal(new DateTime(1970, 1, 2).ToString("f"), w.date);
                // The icon code is turned into a .png path under /Images/Weather.
                Assert.Equal(new[] { "20.5", "10", "15", "12", "rain", "/Images/Weather/10d.png" }, new[] { w.tempDay, w.tempNight, w.tempEvening, w.tempMorning, w.weatherDescr, w.weatherIcon });
            }
        }

        [Theory]
        [InlineData(404, 4)]
        [InlineData(503, 4)]
        [InlineData(500, 1)]
        public void NotFoundOrUnavailableIsTriedFourTimesOthersOnce(int status, int tries)
        {
            // 404 and 503 are each tried four times and 500 once; in every case the callback gets
            // CMD_ERROR with the status as its first result.
            using (var s = new Service(status, "{}"))
            {
                CMD code;
                object[] r = Forecast(out code);
                Assert.Equal(CMD.CMD_ERROR, code);
                Assert.Equal((HttpStatusCode)status, r[0]);
                Assert.Equal(tries, s.Hits);
            }
        }

        [Fact]
        public void AnAnswerWithoutItsKeyReachesTheCallbackAsAnError()
        {
            // A 200 answer of {} lacks the key the hint look-up reads, so the callback gets
            // CMD_ERROR after one request, with no retry.
            using (var s = new Service(200, "{}"))
            {
                object[] res = null;
                CMD code = CMD.CMD_GET_HINT;
                RestHelper.getSearchHint(new GeoCoordinate(51.51, -0.13), 5000, "Har", (c, r) => { code = c; res = r; });
                Assert.True(SpinWait.SpinUntil(() => res != null, 20000));
                Assert.Equal(CMD.CMD_ERROR, code);
                Assert.Equal(1, s.Hits);
            }
        }

        [Fact]
        public void CancelAllDropsQueuedCommands()
        {
            using (var s = new Service(200, "{\"list\":[]}"))
            {
                int answered = 0;
                for (int i = 0; i < 3; i++)
                    RestHelper.searchTownByName("x", (c, r) => Interlocked.Increment(ref answered));
                // cancelAll without a callback drops the queued searches and the answer of the one
                // already sent, so none of the three callbacks runs.
                RestHelper.cancelAll();
                Assert.True(SpinWait.SpinUntil(() => s.Hits == 1, 20000)); // the first was sent at once
                bool next = false;
                RestHelper.searchTownByName("x", (c, r) => next = true);
                Assert.True(SpinWait.SpinUntil(() => next && s.Hits == 2, 20000)); // queued ones would have answered before it
                Assert.Equal(0, answered);
            }
        }

        [Fact]
        public void CancelAllOfOneCallbackDropsItsAnswerInFlightAndKeepsTheOthers()
        {
            using (var s = new Service(200, "{\"list\":[]}"))
            using (var held = new TcpClient())
            {
                // The service answers one connection at a time: while it waits on this one, the first search stays in flight.
                Uri proxy = ((WebProxy)WebRequest.DefaultWebProxy).Address;
                held.Connect(proxy.Host, proxy.Port);
                int a = 0, b = 0, hitsAtB = 0;
                RestHelper.CommandResultCallback ca = (c, r) => Interlocked.Increment(ref a), cb = (c, r) => { hitsAtB = s.Hits; Interlocked.Increment(ref b); };
                RestHelper.searchTownByName("A", ca);
                RestHelper.searchTownByName("B", cb);
                RestHelper.searchTownByName("C", ca);
                // Dropping by callback touches ca's commands alone: A stays in flight with its
                // answer discarded, C leaves the queue, and B keeps its place.
                RestHelper.cancelAll(ca);
                // CR LF ends the held request's headers, so the service answers it and moves on to
                // A.
                held.GetStream().Write(new byte[] { 13, 10 });
                Assert.True(SpinWait.SpinUntil(() => b == 1, 20000));
                Assert.Equal(3, hitsAtB); // the held connection, A, then B: B got its own answer
                RestHelper.searchTownByName("D", cb); // C was removed, so D is sent next
                Assert.True(SpinWait.SpinUntil(() => b == 2, 20000));
                Assert.Equal(0, a);
                // Four requests in all: the held one, A, B and D.
                Assert.Equal(4, s.Hits);
            }
        }
    }
}
