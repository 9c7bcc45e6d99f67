// Stand-in for Silverlight's System.Windows.MessageBox: the device answers it at once.
using WindowsPhone.Host;

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    public static partial class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return PhoneHost.Device.ShowMessageBox(caption, messageBoxText, button);
        }
    }
}
