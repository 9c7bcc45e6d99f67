/*
 * Splits formula text into a list of tokens in which each cell or range reference, with or without
 * a sheet prefix, becomes its own typed reference token, and all text between references is
 * gathered into plain tokens. Reading Text joins the tokens' strings back together. Parse scans
 * the text once, keeping quoted string literals whole and skipping whole words that do not match
 * as references. CreateReference then picks one of four token kinds, by whether the match has a
 * sheet prefix and a second cell.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using C1.Phone.Excel.Tokens;

namespace C1.Phone.Excel
{
    /// <summary>
    /// A cell formula kept as a list of tokens, so that its references can be moved.
    /// </summary>
    internal class BiffFormula
    {
        /// <summary>
        /// Null until Text is set or Clone copies a parsed list; HasTokens tells the two states
        /// apart, since setting Text to null still stores an empty list.
        /// </summary>
        private List<Token> _tokens;

        // a cell or range reference, optionally on another sheet: A1, $A$1:B2, Sheet2!A1, 'My sheet'!A1:B2
        private static readonly Regex _reference = new Regex(
            @"\G(?:('(?:[^']|'')+'|[A-Za-z_][\w\.]*)!)?(\$?)([A-Za-z]{1,3})(\$?)(\d+)(?::(\$?)([A-Za-z]{1,3})(\$?)(\d+))?(?![\w\(\.!])");

        internal bool HasTokens
        {
            get { return _tokens != null; }
        }
        internal List<Token> Tokens
        {
            // With no parsed list this returns a new empty list each call, and that list is not
            // stored.
            get { return _tokens ?? new List<Token>(); }
        }
        // setting the text parses it into tokens
        internal string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Token t in Tokens)
                {
                    sb.Append(t.ToString());
                }
                return sb.ToString();
            }
            // Null is parsed as the empty string, which gives an empty token list, so HasTokens
            // becomes true.
            set { _tokens = Parse(value ?? string.Empty); }
        }
        internal BiffFormula Clone(C1XLBook book)
        {
            BiffFormula f = new BiffFormula();
            // A formula that was never parsed clones to one that is also unparsed, so HasTokens
            // stays false on the copy.
            if (_tokens != null)
            {
                f._tokens = _tokens.ConvertAll(t => t.Clone());
            }
            return f;
        }

        private static List<Token> Parse(string text)
        {
            List<Token> tokens = new List<Token>();
            StringBuilder literal = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int end = i + 1;
                // The whole quoted run goes into the literal, so in ="A1" the A1 is never read as
                // a reference; an unterminated quote runs to the end of the text.
                if (c == '"')
                {
                    // a string literal, "" inside stands for a quote
                    while (end < text.Length)
                    {
                        if (text[end++] == '"')
                        {
                            if (end == text.Length || text[end] != '"')
                            {
                                break;
                            }
                            end++;
                        }
                    }
                }
                else if (char.IsLetterOrDigit(c) || c == '$' || c == '\'' || c == '_')
                {
                    // The \G anchor makes the match start exactly at i, and the lookahead rejects
                    // a name followed by a letter, digit, '(', '.' or '!', so in SUM(A1) the word
                    // SUM fails and only A1 matches.
                    Match m = _reference.Match(text, i);
                    if (m.Success && !char.IsDigit(c))
                    {
                        // Pending plain text is flushed first, so plain and reference tokens keep
                        // their order in the text.
                        if (literal.Length > 0)
                        {
                            tokens.Add(new Token(literal.ToString()));
                            literal.Length = 0;
                        }
                        tokens.Add(CreateReference(m));
                        i += m.Length;
                        continue;
                    }
                    // The rest of a non-matching word is consumed too, so _A1 stays plain text
                    // instead of restarting the scan at A and matching A1 inside the name.
                    while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_' || text[end] == '.'))
                    {
                        end++;
                    }
                }
                literal.Append(text, i, end - i);
                i = end;
            }
            if (literal.Length > 0)
            {
                tokens.Add(new Token(literal.ToString()));
            }
            return tokens;
        }
        private static Token CreateReference(Match m)
        {
            // Group 9 holds the row digits of the second cell and group 1 the sheet prefix; for
            // example Sheet2!$A$1:B2 has both and gives an Area3DToken.
            bool area = m.Groups[9].Success, sheet = m.Groups[1].Success;
            ReferenceToken r = sheet ? (area ? new Area3DToken() : new Reference3DToken()) : (area ? new AreaToken() : new ReferenceToken());
            int row, col;
            XLCellRange.ParseCell(m.Groups[3].Value + m.Groups[5].Value, out row, out col);
            r.Row = row;
            r.Column = col;
            r.ColumnRef = Kind(m.Groups[2]);
            r.RowRef = Kind(m.Groups[4]);
            if (sheet)
            {
                ((Reference3DToken)r).Sheet = m.Groups[1].Value;
            }
            if (area)
            {
                XLCellRange.ParseCell(m.Groups[7].Value + m.Groups[9].Value, out row, out col);
                if (sheet)
                {
                    Area3DToken a = (Area3DToken)r;
                    a.RowLast = row;
                    a.ColumnLast = col;
                    a.ColumnLastRef = Kind(m.Groups[6]);
                    a.RowLastRef = Kind(m.Groups[8]);
                }
                else
                {
                    AreaToken a = (AreaToken)r;
                    a.RowLast = row;
                    a.ColumnLast = col;
                    a.ColumnLastRef = Kind(m.Groups[6]);
                    a.RowLastRef = Kind(m.Groups[8]);
                }
            }
            return r;
        }
        private static XLReferenceType Kind(Group dollar)
        {
            // A $ before the column letters or row digits makes that part absolute; its absence
            // makes it relative.
            return dollar.Value.Length > 0 ? XLReferenceType.Absolute : XLReferenceType.Relative;
        }
    }
}
