using System;
using System.Linq;
using gudusoft.gsqlparser;

namespace SqlRewrite
{
    /// <summary>
    /// Visitor that renames a table's alias in attribute references that resolve to TopSql. Set
    /// TableName, OldAlias, NewAlias, CurrentSql and TopSql before calling go().
    /// </summary>
    public class TLzRenameTableAliasVisitor : TLzVisitorAbs
    {
        int nestedLevel; //only visit the top level nodes.
        TLz_Node parsetree;
        public String TableName; // should be case sensitive
        public String OldAlias;
        public String NewAlias;
        public bool IsPrefixAliasIfNotAlready;
        public TCustomSqlStatement CurrentSql, TopSql;

        public TLzRenameTableAliasVisitor(TLz_Node parsetree) 
        {
            this.parsetree = parsetree;
        }

        public void go()
        {
            // Reset the nesting count so that repeated calls to go() start from the same state.
            nestedLevel = 0;
            parsetree.Iterate(this); // iterate all tree node 
        }



        public override void Execute(TLzVisitedAbs pVisited)
        {

            base.Execute(pVisited);
        }

        public override void PreExecute(TLzVisitedAbs pVisited)
        {
            // Each SELECT statement that is entered lowers nestedLevel. Attributes are only
            // rewritten while nestedLevel equals 1.
            if (pVisited is TSelectSqlStatement)
            {
                nestedLevel--;
            }
        }

        public override void PostExecute(TLzVisitedAbs pVisited)
        {
            TLz_Attr lzAttr = null;
            TCustomSqlStatement iterSql;
            if (pVisited is TLz_Attr)
            {
                if (nestedLevel == 1)
                {
                    lzAttr = pVisited as TLz_Attr;
                    //top-level stmt
                    if (this.CurrentSql == this.TopSql)
                    {
                        // A non-null column token takes this branch. Attributes without one go to
                        // the else branch, which renames only when both tokens are present.
                        if (lzAttr.ColumnNameToken != null) // only in ColumnList/setList
                        {
                            if (lzAttr.ObjectNameToken != null)
                            {
                                // Equals is ordinal and case sensitive, so "t" does not match a
                                // TableName or OldAlias of "T".
                                if (lzAttr.ObjectNameToken.AsText.Equals(TableName) ||
                                    lzAttr.ObjectNameToken.AsText.Equals(OldAlias))
                                {
                                    lzAttr.ObjectNameToken.AsText = NewAlias;
                                }
                                else if (IsPrefixAliasIfNotAlready)
                                {
                                    // With a single table in the statement, the column can only
                                    // belong to it, so it is prefixed without a scope lookup.
                                    if (CurrentSql.Tables.Count() == 1)
                                        // only one table, we prefix the Alias to it.
                                    { 
                                        // The prefix is written into the column token itself. With
                                        // NewAlias "a", column "id" becomes "a.id".
                                        lzAttr.ColumnNameToken.AsText = NewAlias + "."  + lzAttr.ColumnNameToken.AsText;
                                    }
                                    else
                                    { 
                                        // check the scopes
                                        if (sqlrewrite.sketch_f_get_alias("", "", TableName, lzAttr.ColumnNameToken.AsText))
                                            lzAttr.ColumnNameToken.AsText = NewAlias + "."  + lzAttr.ColumnNameToken.AsText;
                                    }

                                }
                            }
                        }
                        else
                        {
                            if (lzAttr.ObjectNameToken != null && lzAttr.ColumnNameToken != null)
                            {
                                if (lzAttr.ObjectNameToken.AsText.Equals(TableName) ||
                                    lzAttr.ObjectNameToken.AsText.Equals(OldAlias))
                                {
                                    // in whereclause or stmt, e.g. "order by", find the pointing table if it is in the close scope
                                    // search in current sql, all tables defined in from clause
                                    // if not found, search in outer sql
                                    // note that a 'table' may also be another defined subquery.
                                    iterSql = CurrentSql;
                                    // Walk outward from CurrentSql, stopping at the first
                                    // statement whose table list has this name or alias. The
                                    // rename happens only if the walk ends at TopSql, so a nearer
                                    // table with the same name keeps its reference.
                                    while (iterSql != this.TopSql)
                                    {
                                        if (sqlrewrite.IsTableNameOrAliasInTableList(lzAttr.ObjectNameToken.AsText, iterSql.Tables))
                                            break;
                                        if (iterSql.OwnerStmt != null)
                                        {
                                            // The walk moves through parentNode, while OwnerStmt
                                            // is used only to decide whether to keep going.
                                            iterSql = iterSql.parentNode as TCustomSqlStatement;
                                        }
                                        else
                                            break;
                                    }
                                    if (iterSql == this.TopSql)
                                    {
                                        lzAttr.ObjectNameToken.AsText = NewAlias;
                                    }
    
                                }
                            }
                        }
                    }
                    else
                    {
                        // if this a subquery, we know that the visiting table from the outer scope, 
                        // no need to skip the subquery
                        if (pVisited is TSelectSqlStatement)
                        {
                            nestedLevel++;
                        }
                    }
                }
            }
        }

    }
}
