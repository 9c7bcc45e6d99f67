/*
 * Checks start-up through the printed output: the trial prompt counting down once per run on a
 * kept store, the pivot titles, reopening on the last shown pivot, what ok and cancel do at the
 * prompt, and the launchers behind the about page's links. Starting with reset false reuses the
 * previous run's store, so tests chain runs.
 */
using Emulator;
using Xunit;

namespace MyUnits.Tests
{
    // The start (trial prompt, the eight pivots, the last pivot remembered) and the about page's links.
    public class StartTests
    {
        [Fact]
        public void TrialCountsDownAndLastPivotIsShownAgain()
        {
            // A new store shows 10 and opens on countries; a run that selects pivot 4 leaves 9,
            // and the next plain start shows 8 and reopens units.
            string s = TestPhone.Start().Printed;
            Assert.Contains("You have 10 trial run left", s);
            Assert.Contains("mainPivot Pivot [countries] | pack | to-do | expenses | units | currency | weather | about", s);
            Assert.Contains("\"Europe\"", s);
            Assert.Contains("You have 9 trial run left", TestPhone.Start(4, false).Printed);
            s = TestPhone.Start(reset: false).Printed;
            Assert.Contains("You have 8 trial run left", s);
            Assert.Contains("| [units] |", s);
        }

        [Fact]
        public void OkOpensTheStoreAndKeepsTheCount()
        {
            // ok opens the store page without using up a run, so the next start still shows 10.
            Assert.Contains("[launch] Marketplace: this app's details page", TestPhone.Start(answer: "ok").Printed);
            Assert.Contains("You have 10 trial run left", TestPhone.Start(reset: false).Printed);
        }

        [Fact]
        public void CancelAtZeroQuits()
        {
            Assert.False(TestPhone.Start().Exited);
            // With the first start at 10, nine more bring the count to 1, so the last start shows
            // 0 and cancel, the default answer, closes the app.
            for (int n = 9; n > 0; n--) TestPhone.Start(reset: false);
            Phone last = TestPhone.Start(reset: false);
            Assert.Contains("You have 0 trial run left", last.Printed);
            Assert.True(last.Exited);
            Assert.Contains("(app closed)", last.Printed);
        }

        [Fact]
        public void AboutLinksOpenTheirLaunchers()
        {
            // Pivot 7 is the about page.
            Phone phone = TestPhone.Start(7);
            Assert.Contains("[launch] Marketplace: review this app", phone.Do("tap reviewLink"));
            Assert.Contains("[launch] Email to support@appmaker.example", phone.Do("tap supportLink"));
            Assert.Contains("[launch] Browser: http://www.appmaker.example/", phone.Do("tap moreLink"));
            Assert.Contains("[launch] Browser: http://www.windowsphone.com/s?appid=YOUR_APP_ID", phone.Do("tap appLink"));
        }
    }
}
