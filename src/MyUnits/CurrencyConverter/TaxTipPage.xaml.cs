/*
 * Page for choosing tax and tip percentages and a currency pair. It starts from the values held in
 * GlobalVars. The user can step the percentages through fixed tables or type them, and can swap
 * the two currencies on local copies. Nothing reaches GlobalVars or settings until the save button
 * in the app bar is pressed; the other app bar button goes back and discards the changes.
 */
using Microsoft.Phone.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Voyager.Utils;

namespace MyUnits.CurrencyConverter
{
    public partial class TaxTipPage : PhoneApplicationPage
    {
        /// <summary>
        /// Step tables, both ascending; the plus and minus handlers rely on that order.
        /// </summary>
        private double[] taxes = new double[]{3,4.5,5.5,6,7.5,9,10,11,13,15,17.5,19,25};
        private double[] tips = new double[] { 5, 10, 15, 17.5, 20, 25 };

        private double curTax = 0;
        private double curTip = 0;

        /// <summary>
        /// Working copies of the currency pair, written to GlobalVars only on save.
        /// </summary>
        private string currentCurrency;
        private string currentToCurrency;

        public TaxTipPage()
        {
            InitializeComponent();

            this.Loaded += TaxTipPage_Loaded;
        }

        private void TaxTipPage_Loaded(object sender, RoutedEventArgs e)
        {
            curTax = GlobalVars.curTax;
            curTip = GlobalVars.curTip;
            taxtText.Text = curTax.ToString();
            tipText.Text = curTip.ToString();
            
            // Uses the application bar defined in the page's resources under AppBar0.
            ApplicationBar = (Microsoft.Phone.Shell.ApplicationBar)Resources["AppBar0"];

            currentCurrency = GlobalVars.currentCurrency;
            currentToCurrency = GlobalVars.currentToCurrency;

            setFlags();
        }

        private void setFlags()
        {
            // First() throws if either code is missing from GlobalVars.currencies, which the
            // converter control fills on load.
            CurrencyConverter c1 = GlobalVars.currencies.Where(c => c.toUnitShort == currentCurrency).First();
            CurrencyConverter c2 = GlobalVars.currencies.Where(c => c.toUnitShort == currentToCurrency).First();
            fromUnitShortText.Text = c1.toUnitShort;
            fromUnitText.Text = c1.toUnit;
            fromCountryFlagImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Flags/" + c1.flagToURL, UriKind.Relative));

            toUnitShortText.Text = c2.toUnitShort;
            toUnitText.Text = c2.toUnit;
            toCountryFlagImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Flags/" + c2.flagToURL, UriKind.Relative));
        }

        private void ButtonPlus_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;

            // Moves to the smallest step above curTax, e.g. 8 becomes 9 and 9 becomes 10. The
            // guard stops at the top step (25) and also keeps the loop from running past the end
            // of the array.
            if (curTax >= taxes[taxes.Length - 1]) return;
            while (taxes[i] <= curTax) { i++; }
            curTax = taxes[i];
            taxtText.Text = curTax.ToString();
        }

        private void ButtonMinus_Click(object sender, RoutedEventArgs e)
        {
            int i = taxes.Length - 1;

            // Mirror of the plus handler: moves to the largest step below curTax, e.g. 8 becomes
            // 7.5. Nothing changes at or below 3.
            if (curTax <= taxes[0]) return;
            while (taxes[i] >= curTax) { i--; }
            curTax = taxes[i];
            taxtText.Text = curTax.ToString();
        }

        private void ButtonPlus2_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;

            // Same stepping as for tax, over the tip table: 12 becomes 15.
            if (curTip >= tips[tips.Length - 1]) return;
            while (tips[i] <= curTip) { i++; }
            curTip = tips[i];
            tipText.Text = curTip.ToString();
        }

        private void ButtonMinus2_Click(object sender, RoutedEventArgs e)
        {
            int i = tips.Length - 1;

            // 12 becomes 10; nothing changes at or below 5.
            if (curTip <= tips[0]) return;
            while (tips[i] >= curTip) { i--; }
            curTip = tips[i];
            tipText.Text = curTip.ToString();
        }



        /// <summary>
        /// Swaps only the local pair; GlobalVars changes on save.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string auxCurr = currentCurrency;
            currentCurrency = currentToCurrency;
            currentToCurrency = auxCurr;
            setFlags();            
        }

        private void taxtText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Typed values are not limited to the tables. Text that does not parse keeps the
                // last valid value.
                curTax = double.Parse((sender as TextBox).Text);
            }catch(Exception){}
        }

        private void tipText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                curTip = double.Parse((sender as TextBox).Text);
            }
            catch (Exception) { }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Commits tax, tip and the currency pair both to GlobalVars and to settings, so the
            // next load of the converter picks them up.
            GlobalVars.curTax = curTax;
            GlobalVars.curTip = curTip;
            AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_TAX, GlobalVars.curTax);
            AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_TIP, GlobalVars.curTip);

            //from
            GlobalVars.currentCurrency = currentCurrency;
            GlobalVars.currentToCurrency = currentToCurrency;

            AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_HOME_CURRENCY, GlobalVars.currentCurrency);
            AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_TO_CURRENCY,GlobalVars.currentToCurrency);
         
            this.NavigationService.GoBack();
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            // Goes back without storing anything.
            this.NavigationService.GoBack();
        }

        private void taxtText_LostFocus(object sender, RoutedEventArgs e)
        {
        }

    }
}
