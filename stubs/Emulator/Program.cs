// Stand-in for the phone itself: the console program that starts an app on the text-mode device and feeds it stdin.
using System;
using System.IO;
using System.Reflection;

namespace Emulator
{
    static class Program
    {
        static int Main(string[] args)
        {
            string path = null, culture = "en-US";
            bool reset = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--culture" && i + 1 < args.Length) culture = args[++i];
                else if (args[i] == "--reset") reset = true;
                else path = args[i];
            }
            if (path == null || !File.Exists(path))
            {
                Console.Error.WriteLine("usage: Emulator APP.dll [--culture xx-XX] [--reset]");
                return 2;
            }
            var phone = new Phone(Console.In);
            phone.Start(Assembly.LoadFrom(Path.GetFullPath(path)), culture, reset);
            while (!phone.Exited)
            {
                string line = phone.Ask("");
                if (line == "quit") break;
                if (line != "" && !line.StartsWith("#")) phone.Do(line);
            }
            return 0;
        }
    }
}
