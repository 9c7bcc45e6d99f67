using System;
using System.Diagnostics;
using System.IO;

// Starts the web services stand-in once per test process on a free port (it stops when this process ends) and points http_proxy at it.
static class WebServer
{
    static Process server;
    public static readonly string Url = Start();

    static string Start()
    {
        var p = server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "WebServices.dll") + "\"")
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
        p.BeginErrorReadLine();
        string url = p.StandardOutput.ReadLine();
        Environment.SetEnvironmentVariable("http_proxy", url);
        return url;
    }
}
