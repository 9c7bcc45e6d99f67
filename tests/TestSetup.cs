using Emulator;
using Xunit;

// The phone's screen, dispatcher, application and isolated store are one per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyUnits.Tests
{
    static class TestPhone
    {
        // Starts the app in the device (on a new store unless reset is false), answers the trial prompt and opens a pivot (0: the one the app opens).
        public static Phone Start(int pivot = 0, bool reset = true, string culture = "en-US", string answer = "cancel")
        {
            var phone = new Phone();
            phone.Answer(answer);
            phone.Start(typeof(App).Assembly, culture, reset);
            if (pivot > 0) phone.Do("select mainPivot " + pivot);
            return phone;
        }

        // The text of the TextBox or TextBlock at an address on the page.
        public static string Text(this Phone phone, string address) { return ((dynamic)phone.Find(address)).Text; }
    }
}
