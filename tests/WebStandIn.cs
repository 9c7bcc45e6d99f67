using System;
using System.Diagnostics;
using System.IO;

namespace MyUnits.Tests
{
    // Starts stubs/WebServices once per test run on a free port and points this process's proxy (read by .NET once,
    // at the first request) and the app's Places base URL at it. The server ends with the test process (its stdin closes).
    static class WebStandIn
    {
        static string url;

        public static string Start()
        {
            lock (typeof(WebStandIn))
            {
                if (url != null) return url;
                var p = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "WebServices.dll") + "\"")
                { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                url = p.StandardOutput.ReadLine();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { p.Kill(); } catch (Exception) { } };
                Environment.SetEnvironmentVariable("http_proxy", url);
                LocationManager.Utils.RestHelper.PLACES_URL = url;
                return url;
            }
        }
    }
}
