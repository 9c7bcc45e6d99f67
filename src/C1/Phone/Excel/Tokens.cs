namespace C1.Phone.Excel
{
    /// <summary>
    /// How a row or column of a formula reference moves when the formula is copied.
    /// </summary>
    public enum XLReferenceType
    {
        /// <summary>Relative: moves with the formula (A1).</summary>
        Relative,
        /// <summary>Absolute: stays (written with $, $A$1).</summary>
        Absolute
    }
}

namespace C1.Phone.Excel.Tokens
{
    /// <summary>
    /// A part of a formula: operators, numbers, strings and function names are kept as their text.
    /// </summary>
    public class Token
    {
        private string _text;

        internal Token(string text)
        {
            _text = text;
        }
        /// <summary>Gets the token as formula text.</summary>
        public override string ToString()
        {
            return _text;
        }
        internal virtual Token Clone()
        {
            return (Token)MemberwiseClone();
        }
        internal static string Cell(int row, XLReferenceType rowRef, int col, XLReferenceType colRef)
        {
            if (row < 0 || col < 0)
            {
                return "#REF!";
            }
            return (colRef == XLReferenceType.Absolute ? "$" : "") + XLCellRange.ColumnName(col) +
                (rowRef == XLReferenceType.Absolute ? "$" : "") + (row + 1);
        }
    }

    /// <summary>A reference to a cell of the formula's sheet (A1, $B$2).</summary>
    public class ReferenceToken : Token
    {
        internal ReferenceToken() : base(null) { }
        /// <summary>Gets or sets the row index.</summary>
        public int Row { get; set; }
        /// <summary>Gets or sets the column index.</summary>
        public int Column { get; set; }
        /// <summary>Gets or sets whether the row is relative or absolute.</summary>
        public XLReferenceType RowRef { get; set; }
        /// <summary>Gets or sets whether the column is relative or absolute.</summary>
        public XLReferenceType ColumnRef { get; set; }
        /// <summary>Gets the reference as formula text.</summary>
        public override string ToString()
        {
            return Cell(Row, RowRef, Column, ColumnRef);
        }
    }

    /// <summary>A reference to a range of the formula's sheet (A1:B2).</summary>
    public class AreaToken : ReferenceToken
    {
        /// <summary>Gets or sets the last row index.</summary>
        public int RowLast { get; set; }
        /// <summary>Gets or sets the last column index.</summary>
        public int ColumnLast { get; set; }
        /// <summary>Gets or sets whether the last row is relative or absolute.</summary>
        public XLReferenceType RowLastRef { get; set; }
        /// <summary>Gets or sets whether the last column is relative or absolute.</summary>
        public XLReferenceType ColumnLastRef { get; set; }
        /// <summary>Gets the reference as formula text.</summary>
        public override string ToString()
        {
            return base.ToString() + ":" + Cell(RowLast, RowLastRef, ColumnLast, ColumnLastRef);
        }
    }

    /// <summary>A reference to a cell of another sheet (Sheet2!A1).</summary>
    public class Reference3DToken : ReferenceToken
    {
        /// <summary>Gets or sets the sheet name as written in the formula (quoted if needed).</summary>
        public string Sheet { get; set; }
        /// <summary>Gets the reference as formula text.</summary>
        public override string ToString()
        {
            return Sheet + "!" + base.ToString();
        }
    }

    /// <summary>A reference to a range of another sheet (Sheet2!A1:B2).</summary>
    public class Area3DToken : Reference3DToken
    {
        /// <summary>Gets or sets the last row index.</summary>
        public int RowLast { get; set; }
        /// <summary>Gets or sets the last column index.</summary>
        public int ColumnLast { get; set; }
        /// <summary>Gets or sets whether the last row is relative or absolute.</summary>
        public XLReferenceType RowLastRef { get; set; }
        /// <summary>Gets or sets whether the last column is relative or absolute.</summary>
        public XLReferenceType ColumnLastRef { get; set; }
        /// <summary>Gets the reference as formula text.</summary>
        public override string ToString()
        {
            return base.ToString() + ":" + Cell(RowLast, RowLastRef, ColumnLast, ColumnLastRef);
        }
    }
}
