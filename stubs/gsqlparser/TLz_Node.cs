// Stand-in for the SQL parser library that the program uses (namespace gudusoft.gsqlparser),
// written from the program's calls: tree nodes, expressions and their text.
using System.Collections.Generic;
using System.Text;

namespace gudusoft.gsqlparser
{
    public enum TLzOpType
    {
        tloNone, tloAttr, tloFunc, tloSubquery, tloComparison, tloIn, tloNotIn, tloExists, tloNot, tloAnd, tloOr,
        tloParen, tloCommaList, tloList, tloBetween, tloNotBetween, tloRange, tloIsNull, tloIsNotNull, tloOuterJoin,
        tloConstant, tloArithmetic, tloUnary, tloLike, tloNotLike, tloRegexp, tloCase
    }

    public enum TIBoolean { tbTrue, tbFalse }

    public enum SubQueryLocation { FromClause }

    public class TLzNodeSelectInfo { }

    public class TLzVisitor { }

    public delegate bool TLzNodeVisitor(TLz_Node pnode, bool pIsLeafNode);

    /// <summary>
    /// A node spans the tokens from StartToken to EndToken. Its text is those tokens, with the
    /// text of each node inside it (Parts) in place of that node's tokens. Setting AsText replaces
    /// the node's text in every enclosing node; "" takes the replacement back.
    /// </summary>
    public class TLz_Node : TLzVisitor
    {
        public TSourceToken StartToken, EndToken;
        public TLz_Node parentNode;
        public string OrigText;
        public TDbVendor DBVendor;
        internal readonly List<TLz_Node> Parts = new List<TLz_Node>();
        /// <summary>A part without tokens of its own shows right after this token.</summary>
        internal TSourceToken Anchor;
        string replacedText;

        public virtual string AsText
        {
            get { return replacedText ?? Render(); }
            set { replacedText = string.IsNullOrEmpty(value) ? null : value; }
        }

        internal virtual string Render()
        {
            if (StartToken == null) return "";
            StringBuilder sb = new StringBuilder();
            TSourceTokenList tokens = StartToken.Container;
            int pos = StartToken.posinlist;
            foreach (TLz_Node part in Parts)
            {
                int upTo = part.StartToken != null ? part.StartToken.posinlist - 1 : part.Anchor.posinlist;
                for (; pos <= upTo; pos++) sb.Append(tokens.get_SourceTokens(pos).AsText);
                sb.Append(part.AsText);
                if (part.StartToken != null) pos = part.EndToken.posinlist + 1;
            }
            for (; pos <= EndToken.posinlist; pos++) sb.Append(tokens.get_SourceTokens(pos).AsText);
            return sb.ToString();
        }

        internal static bool IsBlank(string pText)
        {
            return pText == null || pText.Trim().Length == 0;
        }

        public virtual bool PreOrderTraverse(TLzNodeVisitor pVisitor)
        {
            return pVisitor(this, true);
        }
    }

    public class TLzCustomExpression : TLz_Node
    {
        public TLzOpType oper;
        public TLz_Node lexpr, rexpr;
        public TSourceToken opname;
        public bool IsVisitSubTree = true;
        public bool IsParseAfterSetValue = true;
        public int DummyTag;

        public bool IsCube
        {
            get { return oper == TLzOpType.tloFunc && "cube".Equals(((TLz_FuncCall)lexpr).FunctionName, System.StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// An AND / OR operand whose text is blank drops out with its connective.
        /// </summary>
        internal override string Render()
        {
            if ((oper == TLzOpType.tloAnd) || (oper == TLzOpType.tloOr))
            {
                if (IsBlank(lexpr.AsText)) return rexpr.AsText;
                if (IsBlank(rexpr.AsText)) return lexpr.AsText;
            }
            return base.Render();
        }

        /// <summary>
        /// Visits this node, then, unless the visitor cleared IsVisitSubTree, the operands that are
        /// expressions; statements and function arguments are not entered.
        /// </summary>
        public override bool PreOrderTraverse(TLzNodeVisitor pVisitor)
        {
            IsVisitSubTree = true;
            if (!pVisitor(this, !IsOperand(lexpr) && !IsOperand(rexpr))) return false;
            if (!IsVisitSubTree) return true;
            if (IsOperand(lexpr) && !lexpr.PreOrderTraverse(pVisitor)) return false;
            return !IsOperand(rexpr) || rexpr.PreOrderTraverse(pVisitor);
        }

        static bool IsOperand(TLz_Node pNode)
        {
            return (pNode is TLzCustomExpression) && !(pNode is TCustomSqlStatement);
        }
    }

    /// <summary>
    /// A column reference [schema.][object.]column, or a bind variable.
    /// </summary>
    public class TLz_Attr : TLz_Node
    {
        public TSourceToken SchemaNameToken, ObjectNameToken, ColumnNameToken, ObjectPropertyNameToken;

        public TSourceToken relname { get { return ObjectNameToken; } }

        public string lastname { get { return ColumnNameToken.AsText; } }

        public TSourceToken LastToken { get { return EndToken; } }

        public TSourceTokenList Container { get { return StartToken.Container; } }

        /// <summary>The text before the column name, without the last dot.</summary>
        public string Prefix
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (int i = StartToken.posinlist; i < ColumnNameToken.posinlist - 1; i++) sb.Append(Container.get_SourceTokens(i).AsText);
                return sb.ToString();
            }
        }
    }

    public class TLz_FuncCall : TLz_Node
    {
        public string FunctionName;
        public TLz_List args = new TLz_List(null);

        public string ArgAsTextByIndex(int i)
        {
            return args.get_Items(i).AsText.Trim();
        }
    }

    public class TLz_List : TLzItemList<TLz_Node>
    {
        public TLz_List(TLz_Node pOwner) { }

        public bool IsEmpty() { return items.Count == 0; }
    }
}
