using System;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Represents a cell on a sheet: its value, style and formula.
    /// </summary>
    public class XLCell
    {
        #region ** fields
        private object _value;
        private XLStyle _style;
        internal BiffFormula _formula;
        #endregion

        #region ** object model
        /// <summary>
        /// Gets or sets the value of the cell (string, number, bool, DateTime, or an Exception for an error).
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// Gets or sets the style of the cell (null for the default style).
        /// </summary>
        public XLStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }
        /// <summary>
        /// Gets the value as plain text; an empty cell gives an empty string.
        /// </summary>
        public string Text
        {
            get
            {
                if (_value == null)
                {
                    return string.Empty;
                }
                if (_value is Exception)
                {
                    return GetErrorValue(GetErrorCode((Exception)_value)).Message;
                }
                return _value.ToString();
            }
        }
        /// <summary>
        /// Gets or sets the formula of the cell, without the leading '=' (null for none).
        /// </summary>
        public string Formula
        {
            get { return _formula == null ? null : _formula.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _formula = null;
                    return;
                }
                _formula = new BiffFormula();
                _formula.Text = value.StartsWith("=") ? value.Substring(1) : value;
            }
        }
        #endregion

        #region ** implementation
        internal XLCell Clone(C1XLBook book)
        {
            XLCell cell = (XLCell)MemberwiseClone();
            if (_formula != null)
            {
                cell._formula = _formula.Clone(book);
            }
            return cell;
        }

        // Excel's serial dates count days from 1899-12-30 (from 1904-01-01 in the 1904 system);
        // the 1900 system counts a 29 February 1900 that never was, so serials below 60 are a day off.
        internal static DateTime FromExcelDate(double value, bool use1904)
        {
            if (use1904)
            {
                value += 1462;
            }
            else if (value < 60)
            {
                value += 1;
            }
            return DateTime.FromOADate(value);
        }
        internal static double ToExcelDate(DateTime value, bool use1904)
        {
            double d = value.ToOADate();
            if (use1904)
            {
                return d - 1462;
            }
            return d < 61 ? d - 1 : d;
        }

        // error codes as Excel stores them
        private static readonly byte[] _errorCodes = { 0x00, 0x07, 0x0F, 0x17, 0x1D, 0x24, 0x2A };
        private static readonly string[] _errorTexts = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A" };
        internal static byte GetErrorCode(Exception x)
        {
            return x is DivideByZeroException && Array.IndexOf(_errorTexts, x.Message) < 0 ? (byte)0x07 : GetErrorCode(x.Message);
        }
        internal static byte GetErrorCode(string text)
        {
            int i = Array.IndexOf(_errorTexts, text);
            return i > -1 ? _errorCodes[i] : (byte)0x0F;
        }
        internal static Exception GetErrorValue(byte code)
        {
            int i = Array.IndexOf(_errorCodes, code);
            return new Exception(_errorTexts[i > -1 ? i : 2]);
        }
        #endregion
    }
}
