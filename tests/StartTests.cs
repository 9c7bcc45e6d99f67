using System;
using System.Globalization;
using System.Reflection;
using Emulator;
using Xunit;

namespace MyUnits.Tests
{
    // Job 1 (start: trial prompt, the eight pivots, the last pivot remembered) and job 20 (about links).
    public class StartTests : IDisposable
    {
        // Phone.Start sets the process's default culture to the phone's: later tests get the machine's again.
        public void Dispose() { CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null; }

        static readonly Assembly App = typeof(MyUnits.App).Assembly;

        static Phone Start(string answer, bool reset, out string screen)
        {
            var phone = new Phone();
            phone.Answer(answer);
            screen = phone.Start(App, "en-US", reset);
            return phone;
        }

        [Fact]
        public void TrialCountsDownAndLastPivotIsShownAgain()
        {
            string s;
            Start("cancel", true, out s);
            Assert.Contains("You have 10 trial run left", s);
            Assert.Contains("mainPivot Pivot [countries] | pack | to-do | expenses | units | currency | weather | about", s);
            Assert.Contains("\"Europe\"", s);
            Start("cancel", false, out s).Do("select mainPivot 4");
            Assert.Contains("You have 9 trial run left", s);
            Start("cancel", false, out s);
            Assert.Contains("You have 8 trial run left", s);
            Assert.Contains("| [units] |", s);
        }

        [Fact]
        public void OkOpensTheStoreAndKeepsTheCount()
        {
            string s;
            Start("ok", true, out s);
            Assert.Contains("[launch] Marketplace: this app's details page", s);
            Start("cancel", false, out s);
            Assert.Contains("You have 10 trial run left", s);
        }

        [Fact]
        public void CancelAtZeroQuits()
        {
            string s;
            Assert.False(Start("cancel", true, out s).Exited);
            for (int n = 9; n > 0; n--) Start("cancel", false, out s);
            Phone last = Start("cancel", false, out s);
            Assert.Contains("You have 0 trial run left", s);
            Assert.True(last.Exited);
            Assert.Contains("(app closed)", s);
        }

        [Fact]
        public void AboutLinksOpenTheirLaunchers()
        {
            string s;
            Phone phone = Start("cancel", true, out s);
            phone.Do("select mainPivot 7");
            Assert.Contains("[launch] Marketplace: review this app", phone.Do("tap reviewLink"));
            Assert.Contains("[launch] Email to support@appmaker.example", phone.Do("tap supportLink"));
            Assert.Contains("[launch] Browser: http://www.appmaker.example/", phone.Do("tap moreLink"));
            Assert.Contains("[launch] Browser: http://www.windowsphone.com/s?appid=YOUR_APP_ID", phone.Do("tap appLink"));
        }
    }
}
