// Stand-in for the SQL parser library that the program uses (namespace gudusoft.gsqlparser),
// written from the program's calls: tokens, the token list and the tokenizer.
using System.Collections.Generic;
using System.Text;

namespace gudusoft.gsqlparser
{
    /// <summary>
    /// This stub lists Oracle alone, while the library's vendor enum also names other databases
    /// such as SQL Server and MySQL.
    /// </summary>
    public enum TDbVendor { DbvOracle }

    public enum TTokenType { ttIdentifier, ttqVariable, ttqDot, sqreserved, ttWhiteSpace, ttComment, ttNumber, ttString, ttSymbol }

    public enum TDBObjType { ttObjUnknown, ttObjField }

    /// <summary>
    /// One token of the input; white space and comments are tokens too, so the text keeps every
    /// character. AsText may be edited, and the edit shows wherever the token is rendered.
    /// </summary>
    public class TSourceToken
    {
        public string AsText;
        public string PrevSourceCode;
        public TTokenType TokenType;
        public TDBObjType DBObjType = TDBObjType.ttObjUnknown;
        public int posinlist;
        public int LineNo, ColumnNo;
        public TSourceTokenList Container;

        public static TSourceToken CreateToken(TTokenType pTokenType, int pLineNo, int pColumnNo, string pText)
        {
            return new TSourceToken { TokenType = pTokenType, LineNo = pLineNo, ColumnNo = pColumnNo, AsText = pText };
        }

        internal bool IsSignificant
        {
            get { return TokenType != TTokenType.ttWhiteSpace && TokenType != TTokenType.ttComment; }
        }

        internal bool Is(string pText)
        {
            return (TokenType == TTokenType.sqreserved || TokenType == TTokenType.ttSymbol || TokenType == TTokenType.ttqDot)
                && string.Equals(AsText, pText, System.StringComparison.OrdinalIgnoreCase);
        }
    }

    public class TSourceTokenList
    {
        readonly List<TSourceToken> items = new List<TSourceToken>();

        public int Count() { return items.Count; }

        public TSourceToken get_SourceTokens(int i) { return items[i]; }

        public void Add(TSourceToken pToken)
        {
            pToken.Container = this;
            pToken.posinlist = items.Count;
            items.Add(pToken);
        }

        public void InsertToken(int pPos, TSourceToken pToken)
        {
            pToken.Container = this;
            items.Insert(pPos, pToken);
            for (int i = pPos; i < items.Count; i++) items[i].posinlist = i;
        }

        /// <summary>
        /// This stub reserves only these words, so a word such as "with" or "merge" becomes an
        /// identifier here, unlike in the library, which knows it as a keyword.
        /// </summary>
        static readonly HashSet<string> Keywords = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) {
            "select", "from", "where", "group", "by", "having", "order", "union", "all", "intersect", "minus",
            "except", "and", "or", "not", "in", "exists", "between", "like", "regexp", "is", "null", "as", "on",
            "join", "inner", "left", "right", "full", "outer", "cross", "case", "when", "then", "else", "end",
            "insert", "into", "values", "update", "set", "delete", "distinct", "unique", "asc", "desc", "escape" };

        /// <summary>
        /// Splits the text into tokens; line and column numbers count from 1.
        /// </summary>
        internal static TSourceTokenList Tokenize(string s)
        {
            TSourceTokenList list = new TSourceTokenList();
            int i = 0, line = 1, col = 1;
            while (i < s.Length)
            {
                int start = i;
                char c = s[i];
                TTokenType type;
                if (char.IsWhiteSpace(c))
                {
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    type = TTokenType.ttWhiteSpace;
                }
                else if (c == '-' && At(s, i + 1) == '-')
                {
                    while (i < s.Length && s[i] != '\n' && s[i] != '\r') i++;
                    type = TTokenType.ttComment;
                }
                else if (c == '/' && At(s, i + 1) == '*')
                {
                    int close = s.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
                    i = close < 0 ? s.Length : close + 2;
                    type = TTokenType.ttComment;
                }
                else if (c == '\'' || c == '"')
                {
                    i++;
                    while (i < s.Length && (s[i] != c || At(s, i + 1) == c)) i += s[i] == c ? 2 : 1;
                    i = System.Math.Min(i + 1, s.Length);
                    type = c == '\'' ? TTokenType.ttString : TTokenType.ttIdentifier;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(s, i + 1))))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if ((At(s, i) == 'e' || At(s, i) == 'E') && (char.IsDigit(At(s, i + 1)) || ((At(s, i + 1) == '+' || At(s, i + 1) == '-') && char.IsDigit(At(s, i + 2)))))
                    {
                        i += 2;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                    type = TTokenType.ttNumber;
                }
                else if (char.IsLetter(c) || c == '_' || (c == ':' && (char.IsLetterOrDigit(At(s, i + 1)) || At(s, i + 1) == '_')))
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++;
                    type = c == ':' ? TTokenType.ttqVariable
                        : Keywords.Contains(s.Substring(start, i - start)) ? TTokenType.sqreserved : TTokenType.ttIdentifier;
                }
                else
                {
                    type = c == '.' ? TTokenType.ttqDot : TTokenType.ttSymbol;
                    int j = SkipBlanks(s, i + 1);
                    if (c == '(' && At(s, j) == '+' && At(s, SkipBlanks(s, j + 1)) == ')') i = SkipBlanks(s, j + 1) + 1; // the (+) marker
                    else if ((c == '<' && At(s, i + 1) == '>') || (At(s, i + 1) == '=' && "<>!^".IndexOf(c) >= 0) || (c == '|' && At(s, i + 1) == '|')) i += 2;
                    else i++;
                }
                string text = s.Substring(start, i - start);
                list.Add(TSourceToken.CreateToken(type, line, col, text));
                foreach (char ch in text)
                {
                    if (ch == '\n') { line++; col = 1; } else col++;
                }
            }
            return list;
        }

        static char At(string s, int i)
        {
            return i < s.Length ? s[i] : '\0';
        }

        static int SkipBlanks(string s, int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            return i;
        }

        /// <summary>
        /// A plain layout: one space between tokens, none inside dotted names, lists and calls,
        /// and the main clauses on their own lines.
        /// </summary>
        internal string Layout()
        {
            StringBuilder sb = new StringBuilder();
            int depth = 0;
            TSourceToken prev = null;
            foreach (TSourceToken t in items)
            {
                if (t.TokenType == TTokenType.ttWhiteSpace) continue;
                bool clause = depth == 0 && (t.Is("from") || t.Is("where") || t.Is("group") || t.Is("having") || t.Is("order")
                    || t.Is("set") || t.Is("values") || t.Is("union") || t.Is("intersect") || t.Is("minus") || t.Is("except")
                    || (t.Is("select") && prev != null && (prev.Is("union") || prev.Is("all") || prev.Is("intersect") || prev.Is("minus") || prev.Is("except"))));
                if (prev != null)
                {
                    if (clause || prev.Is(";") || prev.AsText.StartsWith("--")) sb.AppendLine();
                    else if (!(t.Is(",") || t.Is(")") || t.Is(".") || t.Is(";") || prev.Is("(") || prev.Is(".")
                        || (t.Is("(") && prev.TokenType == TTokenType.ttIdentifier))) sb.Append(' ');
                }
                if (t.Is("(")) depth++;
                if (t.Is(")")) depth--;
                sb.Append(t.AsText);
                prev = t;
            }
            return sb.ToString();
        }
    }
}
