using System;
using gudusoft.gsqlparser;

namespace SqlRewrite
{
    /// <summary>
    /// Rewrites references to OldAlias as NewAlias across the tables, select list, WHERE, ON, ORDER
    /// BY and GROUP BY of CurrentSql.
    /// </summary>
    public class TLzRenameTableAliasVisitor
    {

        public TCustomSqlStatement CurrentSql;
        public TCustomSqlStatement TopSql;
        public string TableName;

        public string OldAlias;
        public string NewAlias;
        public bool IsPrefixAliasIfNotAlready;

        public TLzRenameTableAliasVisitor(TCustomSqlStatement pCurrentSql)
        {

            ResetTreeVisitor();
            CurrentSql = pCurrentSql;
        }

        private void ResetTreeVisitor()
        {
        }

        public bool IsInpSelect()
        {
            return true;
        }

        public void go()
        {
            int i;

            TLzTable ptable;
            // Only tables whose name matches, case-sensitively, are entered.
            for (i = 0; i < CurrentSql.Tables.Count(); i++)
            {
                ptable = CurrentSql.Tables.get_Tables(i);

                if (TableName.Equals(ptable.TableName))
                {
                    InTableFunction(ptable);
                }
            }

            for (i = 0; i < CurrentSql.Fields.Count(); ++i)
            {
                if (CurrentSql.Fields.get_Fields(i).FieldType != TLzFieldType.tlfStar)
                {
                    InResField(CurrentSql.Fields.get_Fields(i));
                }
            }

            if (CurrentSql.WhereClause != null)
            {
                InWhereClause(CurrentSql.WhereClause, true);
            }

            for (i = 0; i < CurrentSql.JoinTables.Count(); ++i)
            {
                if (CurrentSql.JoinTables.get_Items(i).JoinTable != null)
                {
                    if (CurrentSql.JoinTables.get_Items(i).JoinTable == null) continue;
                    for (int j = 0; j < CurrentSql.JoinTables.get_Items(i).JoinItems.Count(); j++)
                    {
                        if (CurrentSql.JoinTables.get_Items(i).JoinItems.get_Items(j).OnCondition != null)
                        {
                            InJoinExpr(CurrentSql.JoinTables.get_Items(i).JoinItems.get_Items(j).OnCondition);
                        }
                    }
                }
            }

            if (CurrentSql.OrderByClause != null)
            {
                InOrderByClauseFunction(CurrentSql.OrderByClause);
            }

            if (CurrentSql.GroupbyClause != null)
            {
                InGroupByClauseFunction(CurrentSql.GroupbyClause);
            }
        }

        public void InOrderByClauseFunction(TLzOrderBy PExpr)
        {

            if (PExpr.ItemType == TLzOrderByItemType.tlbNone)
            {
                InCustomExpression(PExpr.content);
            }
            else if (PExpr.ItemType == TLzOrderByItemType.tlbAttr)
            {
                InAttr(PExpr.attr);
            }
            else if (PExpr.ItemType == TLzOrderByItemType.tlbFunction)
            {
                InFuncCall(PExpr.funcExpr);
            }
        }

        public void InGroupByClauseFunction(TLzGroupBy pgroupby)
        {

            if (!pgroupby.ChildNodes.IsEmpty())
            {
                for (int i = 0; i < pgroupby.ChildNodes.Count(); i++)
                {

                    if (pgroupby.ChildNodes.get_Items(i) is TLzGroupByItem)
                    {
                        TLzGroupByItem item = pgroupby.ChildNodes.get_Items(i) as TLzGroupByItem;

                        if (item.ItemType == TLzGroupByItemType.tlbgiAttr)
                        {
                            InAttr(item.attr);
                        }
                        else if (item.ItemType == TLzGroupByItemType.tlbgiExpr)
                        {
                            InCustomExpression(item.content);
                        }
                    }
                }
            }
            else
            {
                InCustomExpression(pgroupby.content);
            }

        }

        public void InJoinExpr(TLzCustomExpression PExpr)
        {
            InCustomExpression(PExpr);
        }

        public TIBoolean InResField(TLzField PField)
        {
            if (PField.FieldType == TLzFieldType.tlfStar) return TIBoolean.tbTrue;
            return InCustomExpression(PField.FieldExpr);
        }

        public TIBoolean InCustomExpression(TLzCustomExpression PExpr)
        {
            // Columns and function arguments are renamed; a compound expression is walked as a
            // WHERE condition is.
            switch (PExpr.oper)
            {
                case TLzOpType.tloAttr:
                    if (IsInpSelect())
                    {
                        InAttr(PExpr.lexpr as TLz_Attr);
                    }
                    return TIBoolean.tbTrue;
                case TLzOpType.tloFunc:
                    InFuncCall(PExpr.lexpr as TLz_FuncCall);
                    return TIBoolean.tbTrue;
                default:
                    PExpr.PreOrderTraverse((pnode, pIsLeafNode) => RenameTableAlias(pnode, pIsLeafNode) == TIBoolean.tbTrue);
                    return TIBoolean.tbTrue;
            }
        }

        public TIBoolean InOrderByClause(TLzOrderBy PExpr)
        {

            if (PExpr.content == null)
                InAttr(PExpr.attr);
            else
                InCustomExpression(PExpr.content);
            return TIBoolean.tbTrue;
        }

        public TIBoolean InRawSqlClauseFunction()
        {
            return TIBoolean.tbTrue;
        }

        public void InTableFunction(TLzTable PTable)
        {

            switch (PTable.TableType)
            {
                case TLzTableType.tltObject:
                    InTable(PTable);
                    break;
                case TLzTableType.tltJoin:
                    InJoinedTable(PTable);
                    break;
                case TLzTableType.tltSubQuery:
                    InSubquery(PTable.SubQuery, PTable, SubQueryLocation.FromClause);
                    break;
                default: break;
            }

        }

        public TIBoolean InView(TLzTable PTable, TLzNodeSelectInfo pLzNodeSelectInfo)
        {
            return TIBoolean.tbTrue;
        }

        /// <summary>
        /// A table holds no column reference; its own alias is renamed by the caller after the
        /// visit.
        /// </summary>
        public TIBoolean InTable(TLzTable PTable)
        {
            return TIBoolean.tbTrue;
        }

        /// <summary>
        /// The WHERE condition is walked as InJoinedTable walks an ON condition.
        /// </summary>
        public TIBoolean InWhereClause(TLzCustomExpression PExpr, bool pIsTopLevel)
        {
            PExpr.PreOrderTraverse((pnode, pIsLeafNode) => RenameTableAlias(pnode, pIsLeafNode) == TIBoolean.tbTrue);
            return TIBoolean.tbTrue;
        }

        /// <summary>
        /// A join input is traced like any other table.
        /// </summary>
        public void SubTreeTrace(TLzTable PTable)
        {
            InTableFunction(PTable);
        }

        public TIBoolean InAttr(TLz_Attr PAttr)
        {
            // Qualified references whose prefix equals TableName or OldAlias are renamed when they
            // resolve to TopSql. Unqualified ones get a prefix only when IsPrefixAliasIfNotAlready
            // is set.
            if (((PAttr.ObjectNameToken != null) && (TableName.Equals(PAttr.ObjectNameToken.AsText) || OldAlias.Equals(PAttr.ObjectNameToken.AsText)) && IsResolvedToTopSql(PAttr.ObjectNameToken.AsText)) || ((PAttr.ObjectNameToken == null) && (IsPrefixAliasIfNotAlready)))
            {
                if (PAttr.ObjectNameToken == null)
                {
                    if (PAttr.ColumnNameToken != null)
                    {
                        if (PAttr.ColumnNameToken.TokenType != TTokenType.ttqDot)
                        {
                            // Tokens are inserted in reverse order at the same position, so the
                            // result reads alias then dot.
                            int columnPos = PAttr.ColumnNameToken.posinlist;
                            PAttr.Container.InsertToken(columnPos, TSourceToken.CreateToken(TTokenType.ttqDot, -1, -1, "."));
                            PAttr.Container.InsertToken(columnPos, TSourceToken.CreateToken(TTokenType.sqreserved, -1, -1, NewAlias));
                        }
                        else
                        {
                            PAttr.Container.InsertToken(PAttr.ColumnNameToken.posinlist, TSourceToken.CreateToken(TTokenType.sqreserved, -1, -1, NewAlias));
                        }
                    }
                    else
                    {
                        PAttr.ObjectNameToken.AsText = NewAlias;
                    }
                }
                else
                {

                    PAttr.ObjectNameToken.AsText = NewAlias;
                }
            }
            return TIBoolean.tbTrue;
        }

        /// <summary>
        /// Walks outward from CurrentSql, stopping at the first statement whose table list has
        /// this name or alias. The reference resolves to TopSql only if the walk ends there, so a
        /// nearer table with the same name keeps its reference.
        /// </summary>
        private bool IsResolvedToTopSql(string pName)
        {
            TCustomSqlStatement iterSql = CurrentSql;
            while (iterSql != this.TopSql)
            {
                if (sqlrewrite.IsTableNameOrAliasInTableList(pName, iterSql.Tables))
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
            return iterSql == this.TopSql;
        }

        public TIBoolean InFuncCall(TLz_FuncCall PExpr)
        {
            if (PExpr.args != null)
            {
                for (int i = 0; i < PExpr.args.Count(); i++)
                {
                    if (PExpr.args.get_Items(i) is TLzCustomExpression)
                    {
                        if (InCustomExpression(PExpr.args.get_Items(i) as TLzCustomExpression) == TIBoolean.tbFalse)
                        {
                            return TIBoolean.tbFalse;
                        }
                    }
                }
            }
            return TIBoolean.tbTrue;
        }

        public TIBoolean InJoinedTable(TLzTable PJoinedTable)
        {

            // SubTreeTrace is called on both join inputs; then USING columns or the ON condition
            // are visited.
            SubTreeTrace(PJoinedTable.JoinInfo.Left);
            SubTreeTrace(PJoinedTable.JoinInfo.Right);

            if (PJoinedTable.JoinInfo.Code == TJoinCode.jctUsing)
            {
                for (int i = 0; i < PJoinedTable.JoinInfo.UsingColumns.Count(); i++)
                {
                    PJoinedTable.JoinInfo.UsingColumns.get_Items(i).PreOrderTraverse((pnode, pIsLeafNode) => RenameTableAlias(pnode, pIsLeafNode) == TIBoolean.tbTrue);
                }
            }
            else if (PJoinedTable.JoinInfo.Code == TJoinCode.jctNone)
            {
                if (PJoinedTable.JoinInfo.OnCondition != null)
                    PJoinedTable.JoinInfo.OnCondition.PreOrderTraverse((pnode, pIsLeafNode) => RenameTableAlias(pnode, pIsLeafNode) == TIBoolean.tbTrue);
            }

            return TIBoolean.tbTrue;
        }

        public TIBoolean RenameTableAlias(TLz_Node pnode, bool pIsLeafNode)
        {

            if (pnode is TLzCustomExpression)
            {
                TLzCustomExpression pExpr = (TLzCustomExpression)pnode;
                if (pExpr.oper == TLzOpType.tloAttr)
                {
                    return InAttr(pExpr.lexpr as TLz_Attr);
                }
                else
                {
                    if (pExpr.DBVendor == TDbVendor.DbvOracle)
                    {
                        if (pExpr.IsCube) return TIBoolean.tbTrue;
                    }
                    // Function arguments lie outside the walk, so they are visited here.
                    if (pExpr.oper == TLzOpType.tloFunc) return InFuncCall(pExpr.lexpr as TLz_FuncCall);
                }
            }

            return TIBoolean.tbTrue;

        }

        /// <summary>
        /// Nested subqueries get a fresh visitor that copies the rename settings.
        /// </summary>
        public TIBoolean InSubquery(TLzVisitor Sender, TLzTable pSubTable, SubQueryLocation subQueryLocation)
        {
            if (Sender is TSelectSqlStatement)
            {
                TLzRenameTableAliasVisitor subVisitor = new TLzRenameTableAliasVisitor((TSelectSqlStatement)Sender);
                subVisitor.TopSql = this.TopSql;
                subVisitor.TableName = this.TableName;
                subVisitor.OldAlias = this.OldAlias;
                subVisitor.NewAlias = this.NewAlias;
                subVisitor.IsPrefixAliasIfNotAlready = this.IsPrefixAliasIfNotAlready;
                subVisitor.go();
            }
            return TIBoolean.tbTrue;
        }

        public TIBoolean InSubquery(TLzCustomExpression PExpr, TLzCustomExpression pLexpr, TLzNodeSelectInfo pLzNodeSelectInfo)
        {
            if (PExpr is TSelectSqlStatement)
            {
                TLzRenameTableAliasVisitor subVisitor = new TLzRenameTableAliasVisitor((TSelectSqlStatement)PExpr);
                subVisitor.TopSql = this.TopSql;
                subVisitor.TableName = this.TableName;
                subVisitor.OldAlias = this.OldAlias;
                subVisitor.NewAlias = this.NewAlias;
                subVisitor.IsPrefixAliasIfNotAlready = this.IsPrefixAliasIfNotAlready;
                subVisitor.go();
            }
            return TIBoolean.tbTrue;
        }
    }
}
