// Stand-in for Coding4Fun.Toolkit.Controls.InputPrompt: the device asks for the text; Completed follows on the UI queue.
using System;
using WindowsPhone.Host;

namespace Coding4Fun.Toolkit.Controls
{
    public enum PopUpResult { Cancelled, Ok }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public T Result { get; set; }
        public TPopUpResult PopUpResult { get; set; }
    }

    public partial class InputPrompt
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public event EventHandler<PopUpEventArgs<string, PopUpResult>> Completed;

        public void Show()
        {
            // This blocks until the device answers, whereas the toolkit's Show returns at once
            // with the prompt left open.
            string text = PhoneHost.Device.ShowInputPrompt(Title, Message);
            var args = new PopUpEventArgs<string, PopUpResult> { Result = text, PopUpResult = text == null ? PopUpResult.Cancelled : PopUpResult.Ok };
            PhoneHost.Post(() => { if (Completed != null) Completed(this, args); });
        }
    }
}
