// Stand-in for the SQL parser library that the program uses (namespace gudusoft.gsqlparser),
// written from the program's calls: tables, joins, select-list items, GROUP BY and ORDER BY.
using System.Collections.Generic;

namespace gudusoft.gsqlparser
{
    public enum TLzTableType { tltObject, tltSubQuery, tltJoin }

    public enum TJoinCode { jctNone, jctUsing }

    public enum TLzFieldType { tlfAttr, tlfStar, tlfExpr }

    public enum TLzGroupByItemType { tlbgiAttr, tlbgiExpr }

    public enum TLzOrderByItemType { tlbNone, tlbAttr, tlbFunction }

    public class TLzAliasClause
    {
        public TSourceToken AliasToken;

        public string aliastext { get { return AliasToken.AsText; } }
    }

    public class TLzJoinInfo
    {
        public TLzTable Left, Right;
        public TJoinCode Code;
        public TLz_List UsingColumns = new TLz_List(null);
        public TLzCustomExpression OnCondition;
    }

    public class TLzTable : TLz_Node
    {
        public TLzTableType TableType;
        public string TableName = "";
        public string TableOwner = "";
        public TLzAliasClause AliasClause;
        public TCustomSqlStatement SubQuery;
        /// <summary>The name part of an object table.</summary>
        public TLz_Node TableAttr;
        public TLzJoinInfo JoinInfo;
        bool aliasAdded;

        public string TableAlias
        {
            get { return AliasClause == null ? "" : AliasClause.aliastext; }
            set
            {
                if (AliasClause == null)
                {
                    AliasClause = new TLzAliasClause { AliasToken = TSourceToken.CreateToken(TTokenType.ttIdentifier, -1, -1, value) };
                    aliasAdded = true;
                }
                AliasClause.AliasToken.AsText = value;
            }
        }

        public string DisplayName
        {
            get { return AliasClause != null ? AliasClause.aliastext : TableName; }
        }

        internal override string Render()
        {
            return base.Render() + (aliasAdded ? " " + AliasClause.aliastext : "");
        }
    }

    public class TLzTableList : TLzItemList<TLzTable>
    {
        public TLzTableList(bool pOwnsObjects) { }

        public TLzTable get_Tables(int i) { return items[i]; }
    }

    public class TLzJoinItem
    {
        public TLzTable JoinTable;
        public TLzCustomExpression OnCondition;
    }

    public class TLzItemList<T>
    {
        internal readonly List<T> items = new List<T>();

        public int Count() { return items.Count; }

        public T get_Items(int i) { return items[i]; }

        public void Add(T pItem) { items.Add(pItem); }

        public void Clear() { items.Clear(); }
    }

    /// <summary>
    /// One item of a FROM list: its first table and the tables joined to it.
    /// </summary>
    public class TLzJoin : TLz_Node
    {
        public TLzTable JoinTable;
        public TLzItemList<TLzJoinItem> JoinItems = new TLzItemList<TLzJoinItem>();
    }

    public class TLzField : TLz_Node
    {
        public TLzFieldType FieldType;
        public TLz_Attr FieldAttr;
        public TLzCustomExpression FieldExpr;
        public TLzAliasClause aliasclause;
    }

    public class TLzFieldList : TLzItemList<TLzField>
    {
        public TLzField get_Fields(int i) { return items[i]; }
    }

    public class TLzGroupByItem : TLz_Node
    {
        public TLzGroupByItemType ItemType;
        public TLz_Attr attr;
        public TLzCustomExpression content;
    }

    /// <summary>
    /// The body of GROUP BY: content is the item list as one expression, ChildNodes its items.
    /// </summary>
    public class TLzGroupBy : TLz_Node
    {
        public TLz_List ChildNodes = new TLz_List(null);
        public TLzCustomExpression content;
    }

    /// <summary>
    /// The body of ORDER BY. A single column or function item is given as attr or funcExpr;
    /// otherwise content holds the item list as one expression.
    /// </summary>
    public class TLzOrderBy : TLz_Node
    {
        public TLzOrderByItemType ItemType;
        public TLzCustomExpression content;
        public TLz_Attr attr;
        public TLz_FuncCall funcExpr;
    }
}
