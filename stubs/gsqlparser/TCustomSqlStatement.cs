// Stand-in for the SQL parser library that the program uses (namespace gudusoft.gsqlparser),
// written from the program's calls: statements and their clauses.
namespace gudusoft.gsqlparser
{
    public enum TSelectSetType { stNone, stUnion, stUnionAll, stExcept, stExceptAll, stIntersect, stMinus }

    public enum TLzOwnerLocation { tloNone, tloTable, tloWhere }

    public enum TInsertValueType { ivtValues, ivtSelect }

    /// <summary>
    /// A clause: its keyword and its body. A blank body drops the clause with its keyword. A
    /// clause the statement lacks has no tokens; text set on it shows as " keyword text".
    /// </summary>
    internal class TLzClause : TLz_Node
    {
        internal TLz_Node Body;
        internal string Keyword, Added;

        internal string Text
        {
            get { return Body != null ? Body.AsText : (Added ?? ""); }
            set { if (Body != null) Body.AsText = value; else Added = value; }
        }

        internal override string Render()
        {
            if (IsBlank(Text)) return "";
            return Body != null ? base.Render() : " " + Keyword + " " + Added;
        }
    }

    /// <summary>
    /// The /*+ ... */ hint after the statement's keyword, or the place where one would go.
    /// </summary>
    internal class TLzHintSlot : TLz_Node
    {
        internal string Hint;

        internal override string Render()
        {
            if (Hint == null) return base.Render();
            return (StartToken == null && Hint.Length > 0) ? " " + Hint : Hint;
        }
    }

    public class TCustomSqlStatement : TLzCustomExpression
    {
        public TLzTableList Tables = new TLzTableList(false);
        public TLzFieldList Fields = new TLzFieldList();
        public TLzItemList<TLzJoin> JoinTables = new TLzItemList<TLzJoin>();
        public TLzCustomExpression WhereClause;
        public TLzGroupBy GroupbyClause;
        public TLzOrderBy OrderByClause;
        public TLz_List ChildNodes = new TLz_List(null);
        public TCustomSqlStatement OwnerStmt;
        public TLzOwnerLocation Location = TLzOwnerLocation.tloNone;
        internal TLzClause whereClause, groupbyClause, orderbyClause;
        internal TLzHintSlot hint;

        public string WhereClauseText
        {
            get { return whereClause == null ? "" : whereClause.Text; }
            set { whereClause.Text = value; }
        }

        public string OracleHint
        {
            get { return hint == null ? "" : (hint.Hint ?? (hint.StartToken == null ? "" : hint.StartToken.AsText)); }
            set { hint.Hint = value; }
        }
    }

    public class TSelectSqlStatement : TCustomSqlStatement
    {
        public TSelectSetType SelectSetType = TSelectSetType.stNone;
        public TSelectSqlStatement LeftStmt, RightStmt;
        internal TLz_Node selectList;
        internal TLzClause fromClause;

        public TLzOrderBy SortClause { get { return OrderByClause; } }

        public string SortClauseText
        {
            get { return orderbyClause == null ? "" : orderbyClause.Text; }
            set { orderbyClause.Text = value; }
        }

        public string GroupbyClauseText
        {
            get { return groupbyClause == null ? "" : groupbyClause.Text; }
            set { groupbyClause.Text = value; }
        }

        public string FromClauseText
        {
            get { return fromClause == null ? "" : fromClause.Text; }
            set { fromClause.Text = value; }
        }

        public string SelectClauseText
        {
            get { return selectList.AsText; }
            set { selectList.AsText = value; }
        }

        public string RawSqlText
        {
            get { return AsText; }
            set { AsText = value; }
        }
    }

    public class TInsertSqlStatement : TCustomSqlStatement
    {
        public TSelectSqlStatement subquery;
        public TInsertValueType ValueType = TInsertValueType.ivtValues;
    }

    public class TUpdateSqlStatement : TCustomSqlStatement { }

    public class TDeleteSqlStatement : TCustomSqlStatement { }
}
