// Stand-in for the phone itself: what asks or tells the user goes to the device (the text-mode phone or a test).
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;

namespace WindowsPhone.Host
{
    public interface IPhoneDevice
    {
        MessageBoxResult ShowMessageBox(string caption, string text, MessageBoxButton button);
        // The typed text, or null when the user cancels.
        string ShowInputPrompt(string title, string message);
        // The path of the chosen picture file, or null when the user cancels.
        string ChoosePhoto();
        // What a launcher would open (browser, mail, maps, store), as text.
        void Launch(string target);
        void Vibrate(TimeSpan duration);
    }

    public static class PhoneHost
    {
        static IPhoneDevice device = new SilentDevice();

        public static IPhoneDevice Device
        {
            get { return device; }
            set { device = value ?? new SilentDevice(); }
        }

        // Empties the app's isolated store and its settings, as a fresh install.
        public static void ResetStore()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                Clear(store, "");
            IsolatedStorageSettings.Forget();
        }

        static void Clear(IsolatedStorageFile store, string dir)
        {
            foreach (string f in store.GetFileNames(dir + "*")) store.DeleteFile(dir + f);
            foreach (string d in store.GetDirectoryNames(dir + "*"))
            {
                Clear(store, dir + d + "/");
                store.DeleteDirectory(dir + d);
            }
        }

        // Runs a completion on the UI thread's queue when there is one, else at once.
        internal static void Post(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null) context.Post(s => action(), null);
            else action();
        }
    }

    // Answers OK to message boxes, cancels prompts and choosers, and shows nothing.
    class SilentDevice : IPhoneDevice
    {
        public MessageBoxResult ShowMessageBox(string caption, string text, MessageBoxButton button) { return MessageBoxResult.OK; }
        public string ShowInputPrompt(string title, string message) { return null; }
        public string ChoosePhoto() { return null; }
        public void Launch(string target) { }
        public void Vibrate(TimeSpan duration) { }
    }
}
