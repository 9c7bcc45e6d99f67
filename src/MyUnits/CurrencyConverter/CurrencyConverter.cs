/*
 * Describes one currency pair as a linear converter with rate k, plus flag and picture paths. The
 * constructor normalises toUnitShort: it removes "($)" and appends the currency symbol of the
 * country whose name matches toUnit, and it takes that country's flag when none was given.
 * CurrencyConverterComparer orders pairs by their concatenated short codes and places nulls last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyUnits.UnitConverter;
using MyUnits.Info;

namespace MyUnits.CurrencyConverter
{
    public class CurrencyConverter : LinearSimpleConverter
    {
        public string picFromURL { get; set; }
        public string picToURL { get; set; }
        
        public string flagFromURL { get; set; }
        public string flagToURL { get; set; }

        public CurrencyConverter(string _fromU, string _fromUShort, string _toU, string _toUShort, double _k,string _flagFromURL,string _flagToURL, string _picFromURL,string _picToURL)
            :base("",_fromU,_fromUShort,_toU,_toUShort,_k)
        {
            flagFromURL = _flagFromURL;
            flagToURL = _flagToURL;
            picFromURL = _picFromURL;
            picToURL = _picToURL;
            toUnitShort = toUnitShort.Replace("($)", "");
            // The lookup is by full unit name. With no match, the short code gets no symbol and
            // flagToURL keeps its given value.
            var country = GlobalVars.countryList.FirstOrDefault(c => c.Name == toUnit);
            if (country != null)
            {
                toUnitShort += "(" + country.CurrencySym + ")";
                if (flagToURL == "")
                    flagToURL = country.Flag;
            }





        }
    }
    public class CurrencyConverterComparer : IComparer<CurrencyConverter>
    {
        public int Compare(CurrencyConverter x, CurrencyConverter y)
        {
            if (y == null)
                return x == null ? 0 : -1;
            if (x == null)
                return 1;
            return (x.fromUnitShort + x.toUnitShort).CompareTo(y.fromUnitShort + y.toUnitShort);

        }
    }
}
