/*
 * Declares a value converter that also carries settable long and short names for its source and
 * target units, and a category.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Resources;
using System.IO.IsolatedStorage;

namespace MyUnits.UnitConverter
{
    public interface IUnitConverter : IValueConverter
    {
        string fromUnit
        {
            get;
            set;
        }

		string fromUnitShort
		{
			get;
			set;
		}
        string toUnit
        {
            get;
            set;
        }

		string toUnitShort
		{
			get;
			set;
		}

		string category
		{
			get;
			set;
		}
	}
}
