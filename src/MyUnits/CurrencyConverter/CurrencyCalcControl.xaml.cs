/*
 * Runs a button-driven calculator that keeps the typed expression as one space-separated string in
 * curExpr, with operators padded by spaces so the string can be split into tokens later.
 * Button_Click reads each button's Tag, checks it against the end of curExpr, edits the string and
 * shows it in toText. Pressing "=" or chaining a second operator hands the expression to
 * calculate. calculate evaluates it, appends " =result" and shows that result converted between
 * the two currencies chosen in GlobalVars; setFlags shows the names and flags of those two
 * currencies. Rejected keys trigger a short vibration and leave the expression unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Devices;
using Microsoft.Phone.Controls;

namespace MyUnits.CurrencyConverter
{
    public partial class CurrencyCalcControl : UserControl
    {
        /// <summary>
        /// Set only at the end of a successful calculate, to the result with two decimals; a
        /// rejected calculation leaves the previous value.
        /// </summary>
        public string lastRes;
        
        VibrateController vc;
        /// <summary>
        /// Numbers and operators separated by single spaces, e.g. "2 + 3 * 4"; after evaluation it
        /// ends with " =" and the result, e.g. "2 + 3 * 4 =14.00".
        /// </summary>
        string curExpr = "";
        /// <summary>
        /// The constructor replaces this with the current culture's decimal separator, so the
        /// numbers typed here are in the same format double.Parse reads in calculate.
        /// </summary>
        string dot = ".";
        /// <summary>
        /// "+Tax" and "+Tip" count as operators for the "ends with an operator" checks, but
        /// calculate applies them only in its final step.
        /// </summary>
        string[] operators = { "+","-","*","/","+Tax","+Tip" };
        public CurrencyCalcControl()
        {
            InitializeComponent();
            Loaded += CurrencyCalcControl_Loaded;
            vc = VibrateController.Default;
            dot = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        void CurrencyCalcControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 7.5 and 15.0 are passed as fallbacks; these percentages are what Tax and Tip append
            // to the expression.
            Voyager.Utils.AppSettings.TryGetSetting<double>(GlobalVars.SETTINGS_LAST_TAX, out GlobalVars.curTax, 7.5);
            Voyager.Utils.AppSettings.TryGetSetting<double>(GlobalVars.SETTINGS_LAST_TIP, out GlobalVars.curTip, 15.0);

            setFlags();

        }

        public void setFlags()
        {
            // First throws if no currency has the selected short code. The "from" side comes from
            // currentToCurrency and the "to" side from currentCurrency, the same direction
            // calculate passes to convert.
            var fromCurrency = GlobalVars.currencies.First(c => c.toUnitShort == GlobalVars.currentToCurrency);
            var toCurrency = GlobalVars.currencies.First(c => c.toUnitShort == GlobalVars.currentCurrency);


            fromUnitShortText.Text = fromCurrency.toUnitShort;
            fromUnitText.Text = fromCurrency.toUnit;
            fromCountryFlagImg.Source = new BitmapImage(new Uri("/Images/Flags/" + fromCurrency.flagToURL, UriKind.Relative));

            toUnitShortText.Text = toCurrency.toUnitShort;
            toUnitText.Text = toCurrency.toUnit;
            toCountryFlagImg.Source = new BitmapImage(new Uri("/Images/Flags/" + toCurrency.flagToURL, UriKind.Relative));

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;

            string tag = (string)b.Tag;


            // Tags are compared with the trimmed operators, so the tags "Tax" and "Tip" do not
            // match "+Tax"/"+Tip" and go to the command branch instead.
            var curOpr = operators.FirstOrDefault(o => o.Trim() == tag);
            var isOper = curOpr != null;
            // Holds the numeric pieces of the expression, which the separator check below uses to
            // find the current number.
            var curDigits = splitDigits(curExpr);
            // Only calculate appends "=", so its presence marks a finished expression.
            var isCalculated = curExpr.Contains("=");
            // An operator, Tax or Tip after "=" goes on from the result.
            if (isCalculated && (isOper || tag == "Tax" || tag == "Tip"))
                curExpr = curExpr.Split('=')[1];

            if (tag == "exch")
            {
                ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri(@"/CurrencyConverter/TaxTipPage.xaml", UriKind.Relative));

                return;
            }

            // Multi-character tags (del, reverse, Tax, Tip) and "C" are editing commands; digits,
            // ".", operators and "=" take the else branch.
            if (tag.Length > 1 || tag == "C")
            {
                if (tag == "C")
                    curExpr = "";
                if (tag == "del" && curExpr.Length > 0 && !isCalculated)
                {
                    // Removes a whole token. "12 + " is cut back to the previous space, giving
                    // "12". "100 +Tax 7.5%" is cut at "+T" minus the space before it, giving
                    // "100". Anything else loses one character.
                    if (curExpr[curExpr.Length - 1] == ' ')
                        curExpr = curExpr.Substring(0, curExpr.LastIndexOf(' ', curExpr.Length - 2));
                    else if (curExpr.EndsWith("%"))
                        curExpr = curExpr.Substring(0, curExpr.LastIndexOf("+T", curExpr.Length - 2) - 1);

                    else
                        curExpr = curExpr.Substring(0, curExpr.Length - 1);
                }
                // Toggles the sign of the last word, e.g. "12 + 5" becomes "12 + -5". This does
                // nothing when the expression ends with an operator.
                if (tag == "reverse" && !isCalculated)
                {
                    if (curExpr == "")
                    {
                        error();
                        return;
                    }
                    var words = curExpr.Split(' ');
                    var lastIsOper=operators.FirstOrDefault(o=>curExpr.Trim().EndsWith(o.Trim()))!=null;
                    if (!lastIsOper)
                    {
                        var lastWord = words[words.Length - 1];
                        if (lastWord[0] == '-')
                            lastWord = lastWord.Substring(1);
                        else
                            lastWord = "-" + lastWord;
                        words[words.Length - 1] = lastWord;
                        curExpr = string.Join(" ", words);

                    }



                }
                // A percentage may only follow a number. If an operator is already present, the
                // expression is evaluated first and only its value is kept, so "2 + 3" followed by
                // Tax becomes "5.00 +Tax 7.5%".
                if (tag == "Tax" || tag == "Tip")
                {
                    var lastIsOperator = operators.FirstOrDefault(o => curExpr.Trim().EndsWith(o.Trim())) != null;
                   
                    if (lastIsOperator)
                    {
                        error();
                        return;

                    }
                    if (curExpr.Length == 0)
                    {
                        error();
                        return;
                    }
                    var isOprInside = operators.FirstOrDefault(o => curExpr.Contains(" "+o+" ")) != null;
                    if (isOprInside)
                    {
                        calculate();
                        var calculated = curExpr.Split('=');
                        curExpr = calculated[1];
                    }
                    curExpr += " +" + tag + " ";
                    if (tag == "Tax")
                        curExpr += GlobalVars.curTax + "%";
                    else
                        curExpr += GlobalVars.curTip + "%";
                }


            }
            else
            {


                if (tag == ".")
                {
                    //2 dots in a row, first
                    if (curExpr.Length > 0 && curExpr[curExpr.Length - 1] == dot[0])
                    {
                        error();
                        return;
                    }
                    // 2 dots; second
                    if (!isCalculated && curDigits.Length > 0 && curDigits[curDigits.Length - 1].Contains(dot))
                    {
                        error();
                        return;
                    }
                    // A separator typed after "=" starts a new number, which the append step below
                    // turns into "0" followed by the separator.
                    if (isCalculated)
                        curExpr = "";



                }
                // An operator cannot start the expression or follow another operator. A pending
                // operation is evaluated first, so "2 * 3" followed by "+" becomes "6.00 + ".
                if (isOper)
                {
                    var lastIsOper = operators.FirstOrDefault(o => curExpr.Trim().EndsWith(o.Trim())) != null;
                    if (lastIsOper)
                    {
                        error();
                        return;

                    }
                    if (curExpr.Length == 0)
                    {
                        error();
                        return;

                    }
                    var isOprInside = operators.FirstOrDefault(o => curExpr.Contains(" " + o + " ")) != null;
                    if (isOprInside)
                    {
                        calculate();
                        var calculated = curExpr.Split('=');
                        curExpr = calculated[1];
                    }
                }
                else
                {
                    // Digits cannot follow a percentage, but "=" can. A digit typed after a
                    // finished calculation discards that calculation and starts a new expression.
                    if (curExpr.EndsWith("%") && tag != "=")
                    {
                        error();
                        return;
                    }
                    else
                        if (isCalculated)
                            curExpr = "";

                }

                // calculate updates toText itself, so this returns before the display line at the
                // end.
                if (tag == "=")
                {

                    calculate();
                    return;
                }

                // A separator that starts a number gets a leading zero, e.g. "3 + " becomes "3 +
                // 0.".
                if (isOper)
                    curExpr += " " + tag + " ";
                else if (tag == ".")
                    curExpr += (curExpr.Length == 0 || curExpr.EndsWith(" ") ? "0" : "") + dot;
                else
                    curExpr += tag;
            }



            toText.Text = curExpr;


        }
        /// <summary>
        /// Two left-to-right passes over the space-split tokens fold each operator into the number
        /// on its left: the first pass handles * and /, the second + and -. For example, "2 + 3 *
        /// 4" becomes ["2","+","12"] and then ["14"]. A Tax or Tip expression still has three
        /// tokens, ["100","+Tax","7.5%"], which give 100 * 1.075 = 107.5.
        /// </summary>
        void calculate()
        {
            var isOpr = operators.FirstOrDefault(o => curExpr.Trim().EndsWith(o.Trim())) != null;

            // Button_Click rules out the last two cases before calling; the "=" check stops an
            // expression from being evaluated twice.
            if (curExpr.Contains("=") || (isOpr) || (curExpr == ""))
            {
                error();
                return;
            }


            var tokens = curExpr.Split(' ');
            int i = 0;
            do
            {
                if (operators.Contains(tokens[i]))
                {
                    if (tokens[i] == "*" || tokens[i] == "/")
                    {
                        double p1 = double.Parse(tokens[i - 1]);
                        double p2 = double.Parse(tokens[i + 1]);
                        double res;
                        if (tokens[i] == "*")
                            res = p1 * p2;
                        else
                            res = p1 / p2;
                        tokens[i - 1] = res.ToString();
                        // i is not advanced, because this position now holds the next operator and
                        // must be checked again.
                        tokens = arrayRemove(tokens, i, 2);

                    }
                    else
                        i++;
                }
                else
                    i++;
            }
            while (i < tokens.Length);
            i = 0;
            do
            {
                if (operators.Contains(tokens[i]))
                {
                    if (tokens[i] == "+" || tokens[i] == "-")
                    {
                        double p1 = double.Parse(tokens[i - 1]);
                        double p2 = double.Parse(tokens[i + 1]);
                        double res;
                        if (tokens[i] == "+")
                            res = p1 + p2;
                        else
                            res = p1 - p2;
                        tokens[i - 1] = res.ToString();
                        tokens = arrayRemove(tokens, i, 2);

                    }
                    else
                        i++;
                }
                else
                    i++;
            }
            while (i < tokens.Length);
            if (tokens.Length > 2)
            {
                double p1 = double.Parse(tokens[0]);
                double p2 = double.Parse(tokens[2].Replace("%", ""));
                double res = p1 * (1 + (p2 / 100));
                tokens[0] = res.ToString();
                tokens = arrayRemove(tokens, 1, 2);
            }
            // The "F" format gives two decimals. Button_Click reads the text after "=" back as the
            // starting value for further input.
            curExpr += (" =" + double.Parse(tokens[0]).ToString("F"));

            toText.Text = curExpr;
            // The computed value is converted, not the two-decimal text, from currentToCurrency to
            // currentCurrency.
            var converted = CurrencyConverterControl.convert(double.Parse(tokens[0]), GlobalVars.currentToCurrency, GlobalVars.currentCurrency);

            fromText.Text = "=" + converted.ToString("F");
            lastRes = double.Parse(tokens[0]).ToString("F");

        }

        /// <summary>
        /// Returns a new array without the len items starting at idx. For example,
        /// ["6","*","3","+","1"] with idx 1 and len 2 gives ["6","+","1"]. idx + len must not
        /// exceed the length, or Array.Copy throws.
        /// </summary>
        string[] arrayRemove(string[] vals, int idx, int len)
        {
            string[] res = new string[vals.Length - len];
            Array.Copy(vals, res, idx);
            Array.Copy(vals, idx + len, res, idx, vals.Length - len - idx);
            return res;
        }
        void error()
        {
            // Feedback for a rejected key: a 100 ms vibration.
            vc.Start(TimeSpan.FromMilliseconds(100));

        }
        /// <summary>
        /// Splits on every operator string and keeps the spaces, so "1.5 + 2" yields "1.5 " and "
        /// 2".
        /// </summary>
        public string[] splitDigits(string src)
        {
            return src.Split(operators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
