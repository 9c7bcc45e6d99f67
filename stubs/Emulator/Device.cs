// Stand-in for the phone's screen dialogs and launchers: message boxes, prompts and the photo chooser ask the user.
using System;
using System.IO;
using System.Windows;
using WindowsPhone.Host;

namespace Emulator
{
    class Device : IPhoneDevice
    {
        readonly Phone phone;

        public Device(Phone phone) { this.phone = phone; }

        public MessageBoxResult ShowMessageBox(string caption, string text, MessageBoxButton button)
        {
            Console.WriteLine("[message box] " + caption);
            foreach (string l in (text ?? "").Split('\n')) Console.WriteLine("  " + l.TrimEnd('\r'));
            bool cancel = button == MessageBoxButton.OKCancel;
            Console.WriteLine(cancel ? "  [ok] [cancel]" : "  [ok]");
            while (true)
            {
                string a = phone.Ask("ok/cancel").ToLowerInvariant();
                if (a == "ok") return MessageBoxResult.OK;
                if (a == "cancel" || a == "back") return cancel ? MessageBoxResult.Cancel : MessageBoxResult.None;
            }
        }

        public string ShowInputPrompt(string title, string message)
        {
            Console.WriteLine("[input prompt] " + title + (string.IsNullOrEmpty(message) ? "" : ": " + message));
            string a = phone.Ask("text or cancel");
            return a == "cancel" ? null : a;
        }

        /// <summary>
        /// Takes a typed file path and returns its full path, where the phone's chooser shows
        /// pictures for the user to pick.
        /// </summary>
        public string ChoosePhoto()
        {
            Console.WriteLine("[photo chooser] the path of an image file, or cancel");
            while (true)
            {
                string a = phone.Ask("path or cancel");
                if (a == "cancel") return null;
                if (File.Exists(a)) return Path.GetFullPath(a);
                Console.WriteLine("  no such file: " + a);
            }
        }

        public void Launch(string target) { Console.WriteLine("[launch] " + target); }

        /// <summary>
        /// Only prints the duration in seconds, where a phone would vibrate for that long.
        /// </summary>
        public void Vibrate(TimeSpan duration) { Console.WriteLine("[vibrate] " + duration.TotalSeconds + " s"); }
    }
}
