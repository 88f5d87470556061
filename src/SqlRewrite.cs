/*
 * Produces rewritten variants of the first statement in a SQL text, one rule per public
 * rewriteSqlByRuleN method, and collects them pretty-printed in results. Each pass reparses the
 * input, flattens set operations into leaf SELECTs through findallstmts, and lets a visitor fill
 * the shared node lists; a doRewriteSqlByRuleN method then edits node text before the whole
 * statement is formatted. Rules 1 to 7 and 12 carry a leaf index and a candidate index across
 * passes, so each fresh tree gets at most one rewrite. Rules 8 to 11 handle a whole leaf per pass
 * and restore edited text after each variant. Visitors read context fields that callers must set
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SqlRewrite;
using System.Windows.Forms;

namespace SqlRewrite
{
    /// <summary>
    /// Holds the rule entry points and all their helpers. Every rule works on parse trees rebuilt
    /// from the sql argument, never on the argument itself, and the caller reads the outcome from
    /// AlterSqls and HintMessage after the call returns.
    /// </summary>
    public class sqlrewrite
    {
        #region "constant strings"
        /// <summary>
        /// Prefix for every alias generated here through GenerateUniqueAlias, which appends a
        /// three-digit number. This gives names such as epi001 for rule 12's inline view and for
        /// tables renamed by rules 1 and 3.
        /// </summary>
        internal const string AliasPrefix = "epi";
        /// <summary>
        /// Upper bound on the IN list size that findInExprVisitor accepts for rule 4. A list of 2
        /// to 5 values is expanded, so IN (1,2) and IN (1,2,3,4,5) qualify while IN (1) and a
        /// six-value list do not.
        /// </summary>
        internal const int Case4_MaxListValue = 5;
        #endregion

        /// <summary>
        /// Formatted rewritten statements in the order they were produced; resetResult clears it at
        /// the start of every rule.
        /// </summary>
        private List<string> results = new List<string>();
        /// <summary>
        /// Holds the parser's error messages after a failed parse. resetResult sets it to null, so
        /// HintMessage returns null for any run in which every parse succeeded.
        /// </summary>
        private StringBuilder hintMessage = new StringBuilder();

        /// <summary>
        /// Leaf SELECTs of the current parse in left-to-right set-operation order, filled by
        /// findallstmts. The resume indexes of the rule methods are positions in this list, so the
        /// same text must yield the same order on every reparse.
        /// </summary>
        List<gudusoft.gsqlparser.TCustomSqlStatement> gStmts = new List<gudusoft.gsqlparser.TCustomSqlStatement>();
        /// <summary>
        /// Leaf SELECTs of the inline view that doRewriteSqlByRule3 correlates. They are kept apart
        /// from gStmts because rule 3 is still iterating gStmts while it fills this list.
        /// </summary>
        List<gudusoft.gsqlparser.TCustomSqlStatement> gTempStmts = new List<gudusoft.gsqlparser.TCustomSqlStatement>();
        /// <summary>
        /// Alias of the inline view rule 3 is working on; the three modifyOuterJoinExpr visitors
        /// compare column prefixes against it to find that view's outer joins.
        /// </summary>
        string gAliasOfInlineView;
        /// <summary>
        /// Candidates found by the current rule's visitor, of which the resumable rules rewrite one
        /// per pass. Rule 10 stores statements here instead of expressions.
        /// </summary>
        List<gudusoft.gsqlparser.TLz_Node> NodesToBeRewrited = new List<gudusoft.gsqlparser.TLz_Node>();
        /// <summary>
        /// Second-level findings whose meaning depends on the rule: outer-join predicates in rule
        /// 3, subquery equalities in rules 2 and 9, OR operands in rule 5, joined-column predicates
        /// in rule 10 and correlation predicates in rule 12.
        /// </summary>
        List<gudusoft.gsqlparser.TLz_Node> NodesToBeRewrited2 = new List<gudusoft.gsqlparser.TLz_Node>();
        /// <summary>
        /// Nodes edited in place that are later restored or reused. These are outer-join operators
        /// in rule 3, predicates blanked in rule 3, changed columns in rule 10, and subquery-side
        /// join columns in rule 12 that become the GROUP BY list.
        /// </summary>
        List<gudusoft.gsqlparser.TLz_Node> NodesToBeRewrited3 = new List<gudusoft.gsqlparser.TLz_Node>();
        /// <summary>
        /// NOT expressions around EXISTS predicates accepted by findExistsSubQueryVisitor or
        /// findNotExistsSubQueryVisitor; resetResult does not clear it.
        /// </summary>
        List<gudusoft.gsqlparser.TLzCustomExpression> inquerys = new List<gudusoft.gsqlparser.TLzCustomExpression>();
        /// <summary>
        /// Context read by visitors during a traversal. gCurrentSql gives the statement whose
        /// tables or GROUP BY are checked, and gParentSql gives the outer query in rule 12. Each
        /// must be assigned before the PreOrderTraverse that reads it.
        /// </summary>
        gudusoft.gsqlparser.TCustomSqlStatement gCurrentSql, gParentSql;
        /// <summary>
        /// Text that rule 10 matches column prefixes against for the leading table: its alias when
        /// it has one, otherwise its table name.
        /// </summary>
        string gLeadingTable;
        gudusoft.gsqlparser.TLzTable goLeadingTable;
        /// <summary>
        /// Column expressions gathered by findAttrExprVisitor. Every traversal appends to this one
        /// list, so callers clear it just before a traversal and read it right after, before
        /// another traversal can refill it.
        /// </summary>
        gudusoft.gsqlparser.TLz_List gAttrExprList = new gudusoft.gsqlparser.TLz_List(null);
        /// <summary>
        /// Table list of the inline-view leaf being correlated in rule 3, read by
        /// modifyOuterJoinExpr3Visitor through FindPrefixOfThisColumnName.
        /// </summary>
        gudusoft.gsqlparser.TLzTableList gTableList;
        /// <summary>
        /// Select list of that same leaf, searched by findColumnPrefix for the prefix the leaf uses
        /// for a column.
        /// </summary>
        gudusoft.gsqlparser.TLzFieldList gFieldList;
        /// <summary>
        /// Distinct prefixes from the outer side of rule 3's outer joins. A leaf table of the
        /// inline view with one of these names or aliases is renamed, so the NOT EXISTS correlation
        /// refers to the outer table.
        /// </summary>
        List<string> aliasList = new List<string>();
        /// <summary>
        /// Alias of the GROUP BY inline view that rule 12 appends to the parent FROM clause and
        /// uses to qualify the view's columns.
        /// </summary>
        string gNewTableAlias;
        /// <summary>
        /// Hint combinations built by FindQueryIncludingTable for rule 11. Each names a statement
        /// and the hint items to place on it, and one variant is emitted per entry.
        /// </summary>
        List<TLzTableHintSql> gTableHintSqls = new List<TLzTableHintSql>(); 
        /// <summary>
        /// Per-table hint requests parsed by GetTableHintTestFunction from rule 11's
        /// comma-separated arguments. FindQueryIncludingTable also stores on each request the
        /// tables it matched.
        /// </summary>
        List<TLzTableHint> myTableHints = new List<TLzTableHint>();

        /// <summary>
        /// Returns the results list itself, not a copy, so the next rule call on this instance
        /// clears what the caller holds.
        /// </summary>
        public List<string> AlterSqls
        {
            get { return this.results; }
        }

        public string HintMessage
        {
            get { if (hintMessage != null) return hintMessage.ToString(); else return null; }
        }

        /// <summary>
        /// Windows Forms entry point. Visual styles and the text-rendering default are set before
        /// Application.Run creates the first window, here a mainForm instance.
        /// </summary>
        [STAThread]
        static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(new mainForm());
        }

        /// <summary>
        /// Rule 1 replaces IN, NOT IN and = predicates against a subquery with EXISTS or NOT
        /// EXISTS, moving the comparison into the subquery. iIndexOfLoop is the next leaf to visit
        /// and iInnerIndex the next candidate within it. Stepping iIndexOfLoop back while
        /// candidates remain sends the next pass to the same leaf. Trace: leaf A with two
        /// candidates and leaf B with one give passes (A,0), (A,1), (B,0), after which iIndexOfLoop
        /// equals 2, the leaf count, and the loop ends.
        /// </summary>
        public void rewriteSqlByRule1(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            // Clears the output and the leaf lists so nothing from an earlier rule call survives
            // into this one.
            resetResult();
            // Starts at 1 only so that the first pass runs; from then on it holds the leaf count
            // of the latest parse.
            int iLoop = 1;
            int iIndexOfLoop = 0;
            int iInnerIndex = 0;

            while (iLoop > iIndexOfLoop)
            {
                // A fresh parse per pass drops the tree edited by the previous rewrite, so each
                // emitted statement carries only the change made in its own pass.
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                // A failed parse ends the run; variants added by earlier passes stay in results.
                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                // Text without any statement ends the run with no results.
                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TSelectSqlStatement LcSubQuery = null;
                // Only the first statement of the text is rewritten; any statements after it are
                // ignored.
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = sqlparser.SqlStatements.get_Statements(0);
                // For INSERT with a subquery the search happens inside the subquery, while LcSql
                // still refers to the whole INSERT, so each result shows the complete statement.
                if (LcSql is gudusoft.gsqlparser.TInsertSqlStatement && ((gudusoft.gsqlparser.TInsertSqlStatement)LcSql).subquery != null)
                {
                    LcSubQuery = ((gudusoft.gsqlparser.TInsertSqlStatement)LcSql).subquery;
                }
                else if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement)
                {
                    LcSubQuery = (gudusoft.gsqlparser.TSelectSqlStatement)LcSql;
                }

                gStmts.Clear();
                if (LcSubQuery != null)
                {
                    // findallstmts fills gStmts with the leaf SELECTs, so the branches of a set
                    // operation are searched one by one.
                    findallstmts(LcSubQuery, false);
                }
                else
                {
                    // A statement that is neither SELECT nor INSERT with a subquery, such as an
                    // UPDATE, counts as a single leaf, so its own WHERE clause can still be
                    // rewritten.
                    gStmts.Add(LcSql);
                }
                iLoop = gStmts.Count;
                if (gStmts.Count == 0) break;
                for (int i = 0; i < gStmts.Count; i++)
                {
                    // Leaves finished in earlier passes are skipped, and only the leaf at
                    // iIndexOfLoop is processed.
                    if (i < iIndexOfLoop) continue;
                    iIndexOfLoop = i + 1;

                    gudusoft.gsqlparser.TLzCustomExpression WhereClause = gStmts[i].WhereClause;
                    if (WhereClause != null)
                    {
                        NodesToBeRewrited.Clear();
                        WhereClause.PreOrderTraverse(findInSubQueryVisitor);

                        // A leaf without candidates ends the pass. iIndexOfLoop already points
                        // past it, so the next pass starts at the following leaf.
                        if (NodesToBeRewrited.Count == 0) break;

                        // Resumes at the candidate saved by the previous pass. The body always
                        // breaks after one candidate, so this loop never advances by itself.
                        for (int j = iInnerIndex; j < NodesToBeRewrited.Count; j++)
                        {
                            // On the last candidate the inner index resets for the next leaf.
                            // Otherwise it moves on and iIndexOfLoop is stepped back, so the same
                            // leaf is visited again.
                            if (j == NodesToBeRewrited.Count - 1) { iInnerIndex = 0; }
                            else { iInnerIndex++; iIndexOfLoop--; }
                            // A candidate whose rewrite fails is not retried; the pass is spent
                            // and nothing is added.
                            if (doRewriteSqlByRule1(gStmts[i], NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression))
                            {
                                results.Add(format(LcSql.AsText, LcSql.DBVendor));
                            }
                            break;
                        }
                    }
                    // Exactly one leaf is examined per pass.
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 2 turns correlated EXISTS into IN and NOT EXISTS into NOT IN through
        /// doRewriteSqlByRule2. It rewrites one predicate per pass with the same leaf and candidate
        /// resume scheme as rule 1.
        /// </summary>
        public void rewriteSqlByRule2(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            NodesToBeRewrited.Clear();
            gudusoft.gsqlparser.TCustomSqlStatement LcSubQuery;
            gudusoft.gsqlparser.TLzCustomExpression WhereClause;
            int iIndexOfLoop = 0;
            int iLoop = 1;
            int iInnerIndex = 0;

            while (iLoop > iIndexOfLoop)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcSql = sqlparser.SqlStatements.get_Statements(0);
                LcSubQuery = LcSql;
                // Only an INSERT whose values come from a SELECT is searched inside that SELECT;
                // other INSERTs, UPDATEs and DELETEs count as one leaf.
                if (LcSql is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcSql).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSubQuery = ((gudusoft.gsqlparser.TInsertSqlStatement)LcSql).subquery;
                    }
                }

                gStmts.Clear();
                if (LcSubQuery is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts((gudusoft.gsqlparser.TSelectSqlStatement)LcSubQuery, false);
                else gStmts.Add(LcSubQuery);

                iLoop = gStmts.Count;
                // Without leaves there is nothing to rewrite, and returning also skips further
                // passes.
                if (iLoop == 0) return;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < iIndexOfLoop) continue;
                    iIndexOfLoop = i + 1;
                    WhereClause = gStmts[i].WhereClause;
                    if (WhereClause != null)
                    {
                        NodesToBeRewrited.Clear();
                        // Fills NodesToBeRewrited with EXISTS predicates that are not tied to an
                        // OR and do not have a set-operation subquery.
                        WhereClause.PreOrderTraverse(findExistsSubQueryVisitor);

                        // When the leaf has no candidate this loop does not run, and the break
                        // below moves the next pass to the next leaf.
                        for (int j = iInnerIndex; j < NodesToBeRewrited.Count; ++j)
                        {
                            if (j == NodesToBeRewrited.Count - 1) { iInnerIndex = 0; } else { iInnerIndex++; iIndexOfLoop--; }
                            if (doRewriteSqlByRule2(gStmts[i], NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression))
                            {
                                results.Add(format(LcSql.AsText, LcSql.DBVendor));
                            }
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 3 targets Oracle (+) outer joins to multi-table inline views. It emits
        /// NO_MERGE/USE_HASH and PUSH_PRED hint variants, then a UNION ALL split through
        /// doRewriteSqlByRule3.
        /// </summary>
        public void rewriteSqlByRule3(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            // Clears output first; NodesToBeRewrited is cleared once here because rule 3 collects
            // into NodesToBeRewrited2 instead.
            resetResult();
            int iLoop, loop, iInnerResult;
            gudusoft.gsqlparser.TSelectSqlStatement LcSubQuery, LcSelect, LcStmt;
            // Inline views of the current leaf that carry at least one outer join on their alias,
            // rebuilt for every leaf.
            List<TLzInlineViewOuterJoin> InlineViewOuterJoins = new List<TLzInlineViewOuterJoin>();

            // iInnerResult is the next leaf to visit and loop the next inline view of the current
            // leaf; both persist across passes like the indexes of rule 1.
            iInnerResult = 0;
            NodesToBeRewrited.Clear();

            iLoop = 1;
            loop = 0;

            while (iLoop > iInnerResult)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                LcStmt = null;

                gudusoft.gsqlparser.TCustomSqlStatement LcSql = sqlparser.SqlStatements.get_Statements(0);
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) LcStmt = LcSql as gudusoft.gsqlparser.TSelectSqlStatement;
                if (LcSql is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcSql).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                        LcStmt = ((gudusoft.gsqlparser.TInsertSqlStatement)LcSql).subquery;
                }

                // Only SELECT or INSERT with a SELECT source is handled; anything else ends the
                // run with no results.
                if (LcStmt == null) break;

                gStmts.Clear();
                findallstmts(LcStmt, false);

                // Number of leaves; the while loop ends once iInnerResult reaches it.
                iLoop = gStmts.Count;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < iInnerResult) continue;
                    ++iInnerResult;

                    // findallstmts was given a SELECT, so every leaf it produced is a SELECT.
                    LcSelect = gStmts[i] as gudusoft.gsqlparser.TSelectSqlStatement;
                    // A leaf without a WHERE clause or without any outer join is passed over
                    // within the same pass, and the loop tries the next leaf at once.
                    if (LcSelect.WhereClause == null) continue;
                    
                    NodesToBeRewrited2.Clear();
                    // Gathers every = predicate with a (+) operand on either side into
                    // NodesToBeRewrited2.
                    LcSelect.WhereClause.PreOrderTraverse(findOuterJoinExprVisitor);

                    if (NodesToBeRewrited2.Count == 0) continue;

                    InlineViewOuterJoins.Clear();
                    // Each FROM entry that is an inline view over more than one table and without
                    // set operations is a candidate; single-table views are skipped.
                    for (int j = 0; j < LcSelect.Tables.Count(); ++j)
                    {
                        if (LcSelect.Tables.get_Tables(j).TableType == gudusoft.gsqlparser.TLzTableType.tltSubQuery)
                        {
                            LcSubQuery = LcSelect.Tables.get_Tables(j).SubQuery as gudusoft.gsqlparser.TSelectSqlStatement;
                            if (LcSubQuery.Tables.Count() == 1) continue;
                            if (LcSubQuery.SelectSetType != gudusoft.gsqlparser.TSelectSetType.stNone) continue;

                            // The view is added first and removed again below if none of the outer
                            // joins refer to its alias.
                            TLzInlineViewOuterJoin TmpInlineViewOuterJoin = new TLzInlineViewOuterJoin();
                            TmpInlineViewOuterJoin.InlineView = LcSelect.Tables.get_Tables(j);
                            InlineViewOuterJoins.Add(TmpInlineViewOuterJoin);

                            for (int k = 0; k < NodesToBeRewrited2.Count; ++k)
                            {
                                // Keeps only the outer joins whose (+) side is a column qualified
                                // by this view's alias.
                                if (IsOuterJoinExprOfSubQuery(NodesToBeRewrited2[k] as gudusoft.gsqlparser.TLzCustomExpression, LcSelect.Tables.get_Tables(j)))
                                {
                                    InlineViewOuterJoins[InlineViewOuterJoins.Count - 1].OuterJoinExprs.Add(NodesToBeRewrited2[k] as gudusoft.gsqlparser.TLzCustomExpression);
                                }
                            }

                            if (InlineViewOuterJoins[InlineViewOuterJoins.Count - 1].OuterJoinExprs.Count == 0)
                            {
                                InlineViewOuterJoins.RemoveAt(InlineViewOuterJoins.Count - 1);
                            }
                        }
                    }

                    // A leaf with outer joins but no qualifying inline view ends the pass;
                    // iInnerResult already points past it.
                    if (InlineViewOuterJoins.Count == 0) break;
                    if (loop == 0)
                    {
                        LcSelect.OracleHint = "/*+ NO_MERGE(" + InlineViewOuterJoins[InlineViewOuterJoins.Count - 1].InlineView.AliasClause.aliastext + ")  USE_HASH(" + InlineViewOuterJoins[InlineViewOuterJoins.Count - 1].InlineView.AliasClause.aliastext + ") */";
                        this.results.Add(format(LcSql.AsText, LcSql.DBVendor));
                        LcSelect.OracleHint = string.Empty;
                        LcSelect.OracleHint = "/*+ PUSH_PRED(" + InlineViewOuterJoins[InlineViewOuterJoins.Count - 1].InlineView.AliasClause.aliastext + ") */";
                        this.results.Add(format(LcSql.AsText, LcSql.DBVendor));
                        LcSelect.OracleHint = "";
                    }

                    // Applies the resume scheme of rule 1 to inline views. loop holds the next
                    // view, and iInnerResult is stepped back while views of this leaf remain.
                    for (int j = loop; j < InlineViewOuterJoins.Count; j++)
                    {
                        if (j == InlineViewOuterJoins.Count - 1) { loop = 0; } else { loop++; iInnerResult--; }
                        // doRewriteSqlByRule3 rebuilds this leaf as two UNION ALL branches for the
                        // chosen inline view.
                        if (doRewriteSqlByRule3(LcSelect, InlineViewOuterJoins[j]))
                        {
                            results.Add(format(LcSql.AsText, LcSql.DBVendor));
                        }
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 4 expands col IN (v1, ..., vn) with 2 to 5 values into a UNION ALL of one query per
        /// value. It handles one IN predicate per pass with the usual leaf and candidate resume
        /// indexes.
        /// </summary>
        public void rewriteSqlByRule4(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int index = 0;
            int iLoop;
            int iInnerResult = 0;

            iLoop = 1;
            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                // LcStmt keeps the whole statement for output, while LcSql is the part searched,
                // the SELECT source of an INSERT.
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;

                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gudusoft.gsqlparser.TLzCustomExpression LcExpr;
                // Cleared once per pass, which is enough because each pass examines a single leaf.
                NodesToBeRewrited.Clear();

                gStmts.Clear();
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);
                else gStmts.Add(LcSql);

                iLoop = gStmts.Count;
                if (iLoop == 0) return;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;
                    LcExpr = gStmts[i].WhereClause;
                    // findInExprVisitor checks the GROUP BY of gCurrentSql, so it must be set
                    // before the traversal.
                    gCurrentSql = gStmts[i];

                    // A WHERE mentioning ROWNUM ends the pass with the leaf unchanged, since each
                    // UNION ALL branch would apply its own ROWNUM limit.
                    if (IsRowNumInExpr(LcExpr)) break;

                    if (LcExpr != null)
                    {
                        LcExpr.PreOrderTraverse(findInExprVisitor);
                        for (int j = iInnerResult; j < NodesToBeRewrited.Count; ++j)
                        {
                            if (j == NodesToBeRewrited.Count - 1) { iInnerResult = 0; } else { iInnerResult++; index--; }
                            // Only SELECT leaves are expanded; for any other statement the
                            // candidate is consumed without output.
                            if ((gStmts[i] is gudusoft.gsqlparser.TSelectSqlStatement) && doRewriteSqlByRule4((gStmts[i] as gudusoft.gsqlparser.TSelectSqlStatement), NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression))
                            {
                                // Output is formatted from LcStmt, so an INSERT with a SELECT
                                // source is shown whole.
                                results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                            }
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 5 splits a top-level OR in a WHERE clause into a UNION ALL of one query per OR
        /// operand. It handles one OR per pass with the leaf and candidate resume indexes.
        /// </summary>
        public void rewriteSqlByRule5(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;
            int iInnerResult = 0;

            index = 0;
            iLoop = 1;

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;
                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gudusoft.gsqlparser.TLzCustomExpression LcExpr;
                gStmts.Clear();
                // Only SELECT roots are searched. For any other statement gStmts stays empty and
                // the run returns without results.
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);

                iLoop = gStmts.Count;
                if (iLoop == 0) return;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;

                    NodesToBeRewrited.Clear();
                    LcExpr = gStmts[i].WhereClause;

                    if (LcExpr != null)
                    {
                        // Collects ORs reachable only through AND and parentheses; ORs nested
                        // inside other expressions are not candidates.
                        LcExpr.PreOrderTraverse(findOrExprVisitor);
                        // A leaf with a WHERE but no OR ends the pass; the next pass goes on with
                        // the next leaf.
                        if (NodesToBeRewrited.Count == 0) break;
                        for (int j = iInnerResult; j < NodesToBeRewrited.Count; ++j)
                        {
                            if (j == NodesToBeRewrited.Count - 1) { iInnerResult = 0; } else { iInnerResult++; index--; }
                            LcExpr = NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression;
                            // Parentheses around the OR are peeled so the operand search starts at
                            // the OR itself. NodesToBeRewrited[j], parentheses included, remains
                            // the node that doRewriteSqlByRule5 replaces.
                            while (LcExpr.oper == gudusoft.gsqlparser.TLzOpType.tloParen)
                            {
                                LcExpr = LcExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
                            }

                            NodesToBeRewrited2.Clear();
                            // Fills NodesToBeRewrited2 with the operands of the OR chain for
                            // doRewriteSqlByRule5. Example: a=1 or b=2 or c=3 yields three
                            // operands and so three branches.
                            LcExpr.PreOrderTraverse(findSubExprInOrExprVisitor);

                            if (doRewriteSqlByRule5(gStmts[i] as gudusoft.gsqlparser.TSelectSqlStatement, NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression))
                            {
                                results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                            }
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 6 removes NVL from a WHERE comparison. When its column may be NULL, it instead
        /// splits the query into a not-null branch and a null branch joined by UNION ALL. One NVL
        /// comparison is handled per pass.
        /// </summary>
        public void rewriteSqlByRule6(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;
            int iInnerResult = 0;

            index = 0;
            iLoop = 1;

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;
                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gudusoft.gsqlparser.TLzCustomExpression LcExpr;

                gStmts.Clear();
                // Only SELECT roots are searched; other statements leave gStmts empty and end the
                // run.
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);

                iLoop = gStmts.Count;
                if (iLoop == 0) return;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;
                    NodesToBeRewrited.Clear();
                    LcExpr = gStmts[i].WhereClause;
                    // isColumnInExpr, reached from findNvlVisitor, casts gCurrentSql to a SELECT
                    // to read its GROUP BY, so it is assigned before the traversal.
                    gCurrentSql = gStmts[i];

                    // As in rule 4, a WHERE with ROWNUM leaves the leaf unchanged.
                    if (IsRowNumInExpr(LcExpr)) break;

                    if (LcExpr != null)
                    {
                        NodesToBeRewrited.Clear();
                        LcExpr.PreOrderTraverse(findNvlVisitor);
                        // A leaf with more than two NVL comparisons, or none, is left unchanged
                        // and ends the pass.
                        if (NodesToBeRewrited.Count > 2 || NodesToBeRewrited.Count == 0) break;

                        for (int j = iInnerResult; j < NodesToBeRewrited.Count; ++j)
                        {
                            if (j == NodesToBeRewrited.Count - 1) { iInnerResult = 0; }
                            else { iInnerResult++; index--; }

                            // Either the NVL is dropped or the leaf becomes a two-branch UNION
                            // ALL; both outcomes report true and add a variant.
                            if (doRewriteSqlByRule6(gStmts[i] as gudusoft.gsqlparser.TSelectSqlStatement, NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression))
                            {
                                results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                            }
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 7 moves TO_CHAR, TO_DATE and SUBSTR off a column in comparisons and BETWEEN so that
        /// the bare column is compared. It handles one predicate per pass with the usual resume
        /// indexes.
        /// </summary>
        public void rewriteSqlByRule7(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;
            int iInnerResult = 0;

            index = 0;
            iLoop = 1;

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();
                
                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;
                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gudusoft.gsqlparser.TLzCustomExpression LcExpr;
                gStmts.Clear();

                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);
                else gStmts.Add(LcSql);

                iLoop = gStmts.Count;
                if (iLoop == 0) return;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;
                    NodesToBeRewrited.Clear();
                    LcExpr = gStmts[i].WhereClause;

                    if (LcExpr != null)
                    {
                        NodesToBeRewrited.Clear();
                        // Collects the comparison or BETWEEN that directly holds a qualifying
                        // function call, not the call itself.
                        LcExpr.PreOrderTraverse(findFuncOnColumnVisitor);

                        if (NodesToBeRewrited.Count == 0) break;

                        for (int j = iInnerResult; j < NodesToBeRewrited.Count; ++j)
                        {
                            if (j == NodesToBeRewrited.Count - 1) { iInnerResult = 0; } else { iInnerResult++; index--; }
                            // doRewriteSqlByRule7 returns false for shapes it does not handle, and
                            // that candidate then yields no output.
                            if (doRewriteSqlByRule7(gStmts[i] as gudusoft.gsqlparser.TSelectSqlStatement, NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression))
                            {
                                results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                            }
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 8 replaces each view in a FROM list with its defining query as an inline view,
        /// producing one variant per view. All tables of a leaf are tried in a single pass, because
        /// each replacement is undone right after its output.
        /// </summary>
        public void rewriteSqlByRule8(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;

            index = 0;
            iLoop = 1;

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;
                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gStmts.Clear();
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);

                iLoop = gStmts.Count;
                if (iLoop == 0) return;

                string viewText;
                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;
                    for (int j = 0; j < gStmts[i].Tables.Count(); j++)
                    {
                        viewText = "";
                        // Only plain object tables can be views; joined tables and subqueries are
                        // skipped.
                        if (gStmts[i].Tables.get_Tables(j).TableType != gudusoft.gsqlparser.TLzTableType.tltObject) continue;
                        // CheckObjectIsViewTestFunction reports true for every name, so every
                        // object table yields a variant.
                        if (CheckObjectIsViewTestFunction(gStmts[i].Tables.get_Tables(j).TableOwner, gStmts[i].Tables.get_Tables(j).TableName, out viewText))
                        {
                            string oldTableAttr = gStmts[i].Tables.get_Tables(j).TableAttr.AsText;
                            // Without an alias the table name is appended as one, so columns
                            // qualified by that name still resolve to the inline view; for example
                            // emp becomes (select ...) emp.
                            if (gStmts[i].Tables.get_Tables(j).AliasClause == null)
                                viewText = viewText + " " + gStmts[i].Tables.get_Tables(j).TableName;
                            gStmts[i].Tables.get_Tables(j).TableAttr.AsText = viewText;
                            results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                            // Restoring the table text lets the next table of the same leaf be
                            // replaced on its own.
                            gStmts[i].Tables.get_Tables(j).TableAttr.AsText = oldTableAttr;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 9 turns NOT EXISTS into NOT IN with a HASH_AJ hint on the subquery through
        /// doRewriteSqlByRule9, handling all candidates of a leaf in one pass.
        /// </summary>
        public void rewriteSqlByRule9(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;

            index = 0;
            iLoop = 1;

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;
                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gudusoft.gsqlparser.TLzCustomExpression LcExpr, LcExpr2;
                gStmts.Clear();
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);
                else gStmts.Add(LcSql);

                iLoop = gStmts.Count;
                if (iLoop == 0) return;

                string tmpstr;
                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;
                    NodesToBeRewrited.Clear();
                    LcExpr = gStmts[i].WhereClause;
                    if (LcExpr != null)
                    {
                        // Collects EXISTS predicates directly under NOT, unless that NOT is itself
                        // an operand of OR.
                        LcExpr.PreOrderTraverse(findNotExistsSubQueryVisitor);
                        // Every candidate is rewritten within one parse. The text of its NOT
                        // parent, which the rewrite replaces, is restored after each variant is
                        // emitted.
                        for (int j = 0; j < NodesToBeRewrited.Count; j++)
                        {
                            LcExpr2 = (gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited[j];
                            // The NOT parent's text is saved before doRewriteSqlByRule9 replaces
                            // it.
                            tmpstr = LcExpr2.parentNode.AsText;
                            // Output and restore happen only when a rewrite was made; a false
                            // return means the tree was left unchanged.
                            if (doRewriteSqlByRule9(gStmts[i], LcExpr2))
                            {
                                results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                                LcExpr2.parentNode.AsText = tmpstr;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 10 appends + 0 to the leading table's columns in join predicates, which in Oracle
        /// keeps an index on such a column from being used for that join. leadingTable is matched
        /// to FROM entries by table name, ignoring case. Every statement holding it gets its own
        /// variant, restored after output.
        /// </summary>
        public void rewriteSqlByRule10(string sql, string leadingTable, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;
            index = 0;
            iLoop = 1;

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;
                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gStmts.Clear();
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);
                else gStmts.Add(LcSql);

                iLoop = gStmts.Count;
                if (iLoop == 0) return;

                int modifiedNumber;
                gudusoft.gsqlparser.TCustomSqlStatement LcParentSql;
                int i;

                for (i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;
                    NodesToBeRewrited.Clear();
                    // Collects the leaf and its nested SELECTs outside WHERE clauses whose FROM
                    // list names the leading table.
                    FindQueryIncludingLeadingTable(leadingTable, gStmts[i]);

                    if (NodesToBeRewrited.Count == 0) break;
                    for (int j = 0; j < NodesToBeRewrited.Count; j++)
                    {
                        LcParentSql = (gudusoft.gsqlparser.TCustomSqlStatement)NodesToBeRewrited[j];
                        // findJoinedColumnExprVisitor resolves columns against gCurrentSql's
                        // tables, so it must point at the statement being edited.
                        gCurrentSql = LcParentSql;
                        gLeadingTable = "";

                        // A statement listing the leading table more than once yields one variant
                        // per occurrence, each using that occurrence's alias.
                        for (int k = 0; k < LcParentSql.Tables.Count(); k++)
                        {

                            if (leadingTable.Equals(LcParentSql.Tables.get_Tables(k).TableName, StringComparison.OrdinalIgnoreCase))
                            {
                                goLeadingTable = LcParentSql.Tables.get_Tables(k);
                                if (LcParentSql.Tables.get_Tables(k).AliasClause != null)
                                    gLeadingTable = LcParentSql.Tables.get_Tables(k).AliasClause.aliastext;
                                else
                                    gLeadingTable = LcParentSql.Tables.get_Tables(k).TableName;

                                // The leaf and FROM-clause subqueries have columns changed in
                                // their WHERE join predicates; other nested SELECTs have their
                                // select-list columns changed instead.
                                if ((LcParentSql == gStmts[i]) || (LcParentSql.Location == gudusoft.gsqlparser.TLzOwnerLocation.tloTable))
                                {
                                    gudusoft.gsqlparser.TLzCustomExpression whereClause = LcParentSql.WhereClause;
                                    NodesToBeRewrited2.Clear();
                                    if (whereClause != null)
                                        whereClause.PreOrderTraverse(findJoinedColumnExprVisitor);

                                    modifiedNumber = 0;
                                    NodesToBeRewrited3.Clear();
                                    if (NodesToBeRewrited2.Count > 0)
                                    {
                                        for (int m = 0; m < NodesToBeRewrited2.Count; ++m)
                                        {
                                            // Totals the columns changed across all joined
                                            // predicates, while NodesToBeRewrited3 collects the
                                            // edited nodes for restoring.
                                            modifiedNumber += ModifyJoinedColumnExprWithLeadingTable(NodesToBeRewrited2[m] as gudusoft.gsqlparser.TLzCustomExpression, gLeadingTable, leadingTable);
                                        }

                                        // A statement whose join predicates do not touch the
                                        // leading table gives no variant.
                                        if (modifiedNumber > 0)
                                        {
                                            results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                                            modifiedNumber = 0;

                                            // modifiedNumber is reused as an index into
                                            // NodesToBeRewrited3. Each edited node gets back the
                                            // OrigText saved before its edit, so the next variant
                                            // starts from the original predicates.
                                            for (; modifiedNumber < NodesToBeRewrited3.Count; ++modifiedNumber)
                                            {
                                                gudusoft.gsqlparser.TLzCustomExpression aExpr = (gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited3[modifiedNumber];
                                                aExpr.AsText = aExpr.OrigText;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    NodesToBeRewrited3.Clear();
                                    // Edits the select list of this nested SELECT and returns the
                                    // count; the changed columns are restored from OrigText after
                                    // output.
                                    modifiedNumber = ModifyJoinedColumnInFields(LcParentSql.Fields, gLeadingTable, leadingTable);
                                    if (modifiedNumber > 0)
                                    {
                                        results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                                        for (int n = 0; n < NodesToBeRewrited3.Count; ++n)
                                        {
                                            gudusoft.gsqlparser.TLz_Attr aAttr = (gudusoft.gsqlparser.TLz_Attr)NodesToBeRewrited3[n];
                                            aAttr.AsText = aAttr.OrigText;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rule 11 places optimizer hints on every statement that contains the listed tables, one
        /// variant per combination of table occurrences. It also adds one variant carrying the
        /// table-less hints on a top statement. Each variant is emitted and the statement's
        /// previous hint is put back before the next.
        /// </summary>
        public void rewriteSqlByRule11(string sql, string leadingTable, string hint, string indexname, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;
            index = 0;
            iLoop = 1;
            myTableHints.Clear();
            gTableHintSqls.Clear();

            // A zero return means the hint or index list did not line up with the table list, so
            // nothing is produced.
            if (GetTableHintTestFunction(myTableHints, leadingTable, hint, indexname) == 0) return;

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;
                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }
                gStmts.Clear();
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);
                else gStmts.Add(LcSql);

                iLoop = gStmts.Count;
                if (iLoop == 0) break;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;
                    gTableHintSqls.Clear();

                    // Gathers hint combinations for this leaf and for every nested SELECT below it
                    // into gTableHintSqls.
                    FindQueryIncludingTable(gStmts[i]);

                    if (gTableHintSqls.Count == 0) break;
                    for (int j = 0; j < gTableHintSqls.Count; j++)
                    {
                        gudusoft.gsqlparser.TCustomSqlStatement LcParentSql = gTableHintSqls[j].sql;
                        gCurrentSql = LcParentSql;

                        string oldHint = LcParentSql.OracleHint;
                        // The new hint text is merged into any hint the statement already has.
                        // oldHint puts the old hint back after output, so combinations do not
                        // accumulate.
                        AddOracleHint(PrepareHint(gTableHintSqls[j].tableHintItems), LcParentSql);

                        results.Add(format(LcStmt.AsText, LcStmt.DBVendor));
                 
                        LcParentSql.OracleHint = oldHint;
                        gTableHintSqls[j].tableHintItems.Clear();
                    }
                    break;
                }
            }

        }

        /// <summary>
        /// Rule 12 rewrites col = (select max(x) or min(x) ... correlated) two ways from one parse.
        /// The first variant is NOT EXISTS with a &lt; or &gt; comparison; the second is a join to
        /// a GROUP BY inline view under a generated alias. The second is built on the tree already
        /// edited for the first, and one candidate is handled per pass.
        /// </summary>
        public void rewriteSqlByRule12(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            resetResult();
            int iLoop, index;

            index = 0;
            iLoop = 1;

            int iInnerIndex = 0;
            string fieldAlias = "";

            while (iLoop > index)
            {
                gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
                sqlparser.SqlText.Text = sql;
                int ret = sqlparser.Parse();

                if (ret != 0)
                {
                    this.hintMessage = new StringBuilder();
                    this.hintMessage.AppendLine(sqlparser.ErrorMessages);
                    break;
                }

                if (sqlparser.SqlStatements.Count() == 0) break;

                gudusoft.gsqlparser.TCustomSqlStatement LcStmt = sqlparser.SqlStatements.get_Statements(0);
                gudusoft.gsqlparser.TCustomSqlStatement LcSql = LcStmt;

                if (LcStmt is gudusoft.gsqlparser.TInsertSqlStatement)
                {
                    if (((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).ValueType == gudusoft.gsqlparser.TInsertValueType.ivtSelect)
                    {
                        LcSql = ((gudusoft.gsqlparser.TInsertSqlStatement)LcStmt).subquery;
                    }
                }

                gudusoft.gsqlparser.TLzCustomExpression LcExpr;
                gStmts.Clear();
                if (LcSql is gudusoft.gsqlparser.TSelectSqlStatement) findallstmts(LcSql as gudusoft.gsqlparser.TSelectSqlStatement, false);
                iLoop = gStmts.Count;
                if (iLoop == 0) break;

                for (int i = 0; i < gStmts.Count; ++i)
                {
                    if (i < index) continue;
                    ++index;

                    NodesToBeRewrited.Clear();
                    LcExpr = gStmts[i].WhereClause;

                    // Fills NodesToBeRewrited with = comparisons whose right side is a subquery; a
                    // WHERE without any ends the pass.
                    if (LcExpr != null) LcExpr.PreOrderTraverse(findEqualSubQueryVisitor);
                    if (NodesToBeRewrited.Count == 0) break;

                    for (int j = iInnerIndex; j < NodesToBeRewrited.Count; ++j)
                    {
                        if (j == NodesToBeRewrited.Count - 1) { iInnerIndex = 0; } else { iInnerIndex++; index--; }

                        LcExpr = NodesToBeRewrited[j] as gudusoft.gsqlparser.TLzCustomExpression;

                        // The right operand is a subquery expression whose lexpr is the SELECT.
                        gudusoft.gsqlparser.TSelectSqlStatement LcSelect = ((gudusoft.gsqlparser.TLzCustomExpression)LcExpr.rexpr).lexpr as gudusoft.gsqlparser.TSelectSqlStatement;
                        gCurrentSql = LcSelect;
                        gParentSql = gStmts[i];
                        // The alias must be unused in the parent and its nested SELECTs: epi001,
                        // or epi002 when epi001 is taken.
                        gNewTableAlias = GenerateUniqueAlias(AliasPrefix, gParentSql);
                        
                        NodesToBeRewrited2.Clear();
                        NodesToBeRewrited3.Clear();
                        gudusoft.gsqlparser.TLzCustomExpression whereClause = LcSelect.WhereClause;
                        // Splits the subquery WHERE into correlation predicates in
                        // NodesToBeRewrited2 and the subquery-side columns they use in
                        // NodesToBeRewrited3. The visitor needs gCurrentSql and gParentSql, which
                        // are set above.
                        if (whereClause != null) whereClause.PreOrderTraverse(findJoinColumnConditionVisitor);
                        // An uncorrelated subquery is not rewritten. The candidate is already
                        // consumed, so the next pass moves on.
                        if (NodesToBeRewrited2.Count == 0) break;
                        fieldAlias = "";

                        gudusoft.gsqlparser.TLzField LcField = LcSelect.Fields.get_Fields(0);
                        // Only a first select item that is a function call qualifies; anything
                        // else leaves the candidate unchanged.
                        if (LcField.FieldType != gudusoft.gsqlparser.TLzFieldType.tlfExpr) break;
                        if (LcField.FieldExpr.oper != gudusoft.gsqlparser.TLzOpType.tloFunc) break;
                        gudusoft.gsqlparser.TLz_FuncCall fc = LcField.FieldExpr.lexpr as gudusoft.gsqlparser.TLz_FuncCall;

                        // max keeps <, min switches to >, and any other function also uses <. For
                        // max, the outer value is the group maximum exactly when no row of the
                        // group holds a larger value, which is what the NOT EXISTS below tests.
                        string LcRightOper = "<";
                        if (fc.FunctionName.Equals("max", StringComparison.OrdinalIgnoreCase)) LcRightOper = "<"; else if (fc.FunctionName.Equals("min", StringComparison.OrdinalIgnoreCase)) LcRightOper = ">";

                        gudusoft.gsqlparser.TLzCustomExpression LcLExpr = LcExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
                        if (LcLExpr.oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
                        {
                            gudusoft.gsqlparser.TLz_Attr attr = LcLExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                            // An unqualified outer column is prefixed with the display name of the
                            // table TableListIncludeThisColumn returns. For an empty prefix that
                            // is the first parent table, so the column is tied to the parent
                            // explicitly in the NOT EXISTS text.
                            if (attr.ObjectNameToken == null)
                            {
                                gudusoft.gsqlparser.TLzTable aTable = TableListIncludeThisColumn("", attr.AsText, gParentSql.Tables);
                                if (aTable != null) attr.AsText = aTable.DisplayName + "." + attr.AsText;
                            }
                        }
                        // An OR is bracketed, so the added comparison holds for each of its operands.
                        string notExistsSubQuery = "select 1 from " + LcSelect.FromClauseText + " where " + ((whereClause.oper == gudusoft.gsqlparser.TLzOpType.tloOr) ? "(" + LcSelect.WhereClauseText + ")" : LcSelect.WhereClauseText) + " and " + LcExpr.lexpr.AsText + LcRightOper + (fc.ArgAsTextByIndex(0).Contains(".") ? "" : LcSelect.Tables.get_Tables(0).DisplayName + ".") + fc.ArgAsTextByIndex(0);
                        // Example: e.sal = (select max(e2.sal) from emp e2 where e2.dept = e.dept)
                        // becomes not exists (select 1 from emp e2 where e2.dept = e.dept and
                        // e.sal<e2.sal). An aggregate argument without a dot is prefixed with the
                        // first subquery table's display name.
                        LcExpr.IsParseAfterSetValue = false;
                        LcExpr.AsText = "not exists (" + notExistsSubQuery + ")";

                        // First variant, the NOT EXISTS form.
                        results.Add(format(LcStmt.AsText, LcStmt.DBVendor));

                        if (LcField.aliasclause == null)
                        {
                            // With no alias a synthetic one such as max_sal is used. The function
                            // call text itself is not usable as an alias, nor is a column's prefix.
                            fieldAlias = fc.FunctionName + "_" + fc.ArgAsTextByIndex(0).Substring(fc.ArgAsTextByIndex(0).LastIndexOf('.') + 1);
                        }

                        string viewSql = "select ";
                        string joinColumns = "";
                        // Each subquery-side join column goes into both the view's select list and
                        // its GROUP BY list. Only afterwards is its prefix switched to the new
                        // alias, so the correlation predicates copied below read epi001.dept =
                        // e.dept.
                        for (int k = 0; k < NodesToBeRewrited3.Count; ++k)
                        {
                            gudusoft.gsqlparser.TLz_Attr aAttr = (gudusoft.gsqlparser.TLz_Attr)NodesToBeRewrited3[k];

                            viewSql += aAttr.AsText;
                            joinColumns += aAttr.AsText; 
                            if (k != NodesToBeRewrited3.Count - 1)
                            {
                                viewSql += ",";
                                joinColumns += ",";
                            }
                            if (aAttr.ObjectNameToken != null)
                            {
                                aAttr.ObjectNameToken.AsText = gNewTableAlias;
                            }
                        }

                        // viewSql becomes `select <join cols>, <agg> <alias> from ... where ... group
                        // by <join cols>`.
                        viewSql = viewSql + "," + LcField.AsText;
                        if (LcField.aliasclause == null) viewSql = viewSql + " " + fieldAlias;
                        viewSql = viewSql + " from " + LcSelect.FromClauseText;

                        string joinConditions = "";
                        // The correlation predicates now carry the new alias and are joined with
                        // and, for example epi001.dept = e.dept and epi001.loc = e.loc.
                        for (int k = 0; k < NodesToBeRewrited2.Count; k++)
                        {
                            gudusoft.gsqlparser.TLzCustomExpression aExpr = NodesToBeRewrited2[k] as gudusoft.gsqlparser.TLzCustomExpression;
                            joinConditions += aExpr.AsText;
                            if (k != NodesToBeRewrited2.Count - 1)
                                joinConditions += " and ";

                            aExpr.IsParseAfterSetValue = false;
                            // Join predicates are blanked inside the subquery and re-added to the
                            // parent WHERE through joinConditions.
                            aExpr.AsText = " ";
                        }

                        // After the blanking above, only non-correlation filters remain in the
                        // subquery WHERE text; an empty remainder adds no WHERE to the view.
                        if ((LcSelect.WhereClauseText.Trim().Length > 0))
                            viewSql = viewSql + " where " + LcSelect.WhereClauseText;

                        // The view ends up as, for example, select e2.dept,max(e2.sal) max_sal
                        // from emp e2 group by e2.dept, appended to the parent FROM as ,(...)
                        // epi001.
                        viewSql = viewSql + " group by " + joinColumns;

                        (gParentSql as gudusoft.gsqlparser.TSelectSqlStatement).FromClauseText = (gParentSql as gudusoft.gsqlparser.TSelectSqlStatement).FromClauseText + ",(" + viewSql + ") " + gNewTableAlias;
                        // The subquery operand of = is replaced by the view's aggregate column,
                        // for example epi001.max_sal.
                        if (LcField.aliasclause == null)
                            LcExpr.rexpr.AsText = gNewTableAlias + "." + fieldAlias;
                        else
                            LcExpr.rexpr.AsText = gNewTableAlias + "." + LcField.aliasclause.aliastext;

                        LcExpr.AsText = "";
                        // Joins the new view to the parent through the saved correlation
                        // predicates.
                        gParentSql.WhereClauseText = gParentSql.WhereClauseText + " and " + joinConditions;

                        // Second variant, the inline-view form.
                        results.Add(format(LcStmt.AsText, LcStmt.DBVendor));

                        // One candidate per pass, as in rule 1.
                        break;
                    }

                    break;
                }

            }
        }

        #region GudeFunction

        /// <summary>
        /// Rule 12's visitor records = comparisons whose right operand is a subquery. It stops
        /// descending at every = comparison, matched or not, and never enters subquery expressions,
        /// so comparisons nested inside a candidate are not examined.
        /// </summary>
        private bool findEqualSubQueryVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                switch (pExpr.oper)
                {
                    case gudusoft.gsqlparser.TLzOpType.tloSubquery:
                        pExpr.IsVisitSubTree = false;
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloComparison:
                        if (pExpr.opname.AsText.Equals("="))
                        {
                            if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloSubquery)
                                NodesToBeRewrited.Add(pExpr);
                            pExpr.IsVisitSubTree = false;
                        }
                        break;
                }
            }
            return true;
        }

        private void AddOracleHint(string pHint, gudusoft.gsqlparser.TCustomSqlStatement pSql)
        {
            string oldHint = pSql.OracleHint;
            if (oldHint.Length > 0)
            {
                pSql.OracleHint = "/*+ " + getHint(oldHint.Trim()) + " " + pHint + "*/";
            }
            else
            {
                pSql.OracleHint = "/*+ " + pHint + " */";
            }
        }

        private string getHint(string ppHint)
        {
            return ppHint.Substring(3, ppHint.Length - 5);
        }

        /// <summary>
        /// Builds the hint body. An item with a table becomes hint(table) or hint(table index), and
        /// an item without one becomes its bare hint name; items are separated by single spaces.
        /// Example: {INDEX, e, emp_idx} and {FULL, d, no index} give INDEX(e emp_idx) FULL(d).
        /// </summary>
        private string PrepareHint(List<TLzTableHint> pTableHints)
        {
            string result = "";
            for (int i = 0; i < pTableHints.Count; i++)
            {
                if (pTableHints[i].tableName.Length > 0)
                {
                    result += pTableHints[i].hintName + "(" + pTableHints[i].tableName;
                    if (pTableHints[i].indexName.Length > 0)
                    {
                        result += " " + pTableHints[i].indexName;
                    }
                    result += ")";
                    if (i != pTableHints.Count - 1) result += " ";
                }
                else {
                    if (pTableHints[i].hintName.Length > 0)
                    {
                        if (result.Length > 0)
                            result += " ";
                        result += pTableHints[i].hintName;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// For pSql, and recursively for each nested SELECT among its children, adds to
        /// gTableHintSqls one entry per combination of occurrences of the hinted tables, each
        /// occurrence named by its DisplayName. Example: hints on t and u, each listed twice, give
        /// four entries [t1,u1], [t2,u1], [t1,u2], [t2,u2].
        /// </summary>
        private void FindQueryIncludingTable(gudusoft.gsqlparser.TCustomSqlStatement pSql)
        {
            List<TLzTableHint> thisTableHint = new List<TLzTableHint>();
            List<TLzTableHintSql> thisTableHintSql = new List<TLzTableHintSql>();
            int iResult = 0;
            int allTableCombination = 1;
            int hintItemsCount = 0;
            int index = 0;
            int j = 0;

            // First pass: finds every occurrence of each hinted table in pSql by case-insensitive
            // name. A hinted table that is absent takes no part in the combinations.
            for (int i = 0; i < myTableHints.Count; i++)
            {
                string tableName = myTableHints[i].tableName;
                if (tableName.Length == 0) continue;

                myTableHints[i].tables.Clear();
                for (j = 0; j < pSql.Tables.Count(); j++)
                {
                    if (tableName.Equals(pSql.Tables.get_Tables(j).TableName, StringComparison.OrdinalIgnoreCase))
                        myTableHints[i].tables.Add(pSql.Tables.get_Tables(j));
                }

                if (myTableHints[i].tables.Count() > 0)
                {
                    allTableCombination *= myTableHints[i].tables.Count();
                    iResult += myTableHints[i].tables.Count();
                }
            }

            // Combinations are built only when at least one hinted table occurs in this statement.
            if (iResult > 0)
            {
                for (int i = 0; i < myTableHints.Count; i++)
                {
                    string tableName = myTableHints[i].tableName;
                    if (tableName.Length == 0) continue;
                    if (myTableHints[i].tables.Count() == 0) continue;

                    // index is the number of combinations built so far; each occurrence j of the
                    // current table fills a block of that many entries.
                    index = thisTableHintSql.Count;
                    for (j = 0; j < myTableHints[i].tables.Count(); j++)
                    {
                        // The first hinted table present seeds one combination per occurrence. On
                        // its later j iterations the list is no longer empty and, with index 0,
                        // nothing more is added.
                        if (thisTableHintSql.Count == 0)
                        {
                            int tableCount = myTableHints[i].tables.Count();
                            for (int k = 0; k < tableCount; k++)
                            {
                                if (thisTableHintSql.Count == k)
                                {
                                    thisTableHintSql.Add(new TLzTableHintSql());
                                }
                                thisTableHintSql[k].sql = pSql;
                                thisTableHintSql[k].tableHintItems.Clear();
                                thisTableHintSql[k].tableHintItems.Add(new TLzTableHint());
                                thisTableHintSql[k].tableHintItems[0].tableName = myTableHints[i].tables.get_Tables(k).DisplayName;
                                thisTableHintSql[k].tableHintItems[0].hintName = myTableHints[i].hintName;
                                thisTableHintSql[k].tableHintItems[0].indexName = myTableHints[i].indexName;
                            }
                        }
                        else
                        {
                            for (int k = 0; k < index; k++)
                            {
                                // Combination k of block j lives at j * index + k. For j above 0
                                // it starts as a copy of the same combination in block j - 1,
                                // while block 0 reuses the existing entries and only gains an
                                // item.
                                int position = j * index + k;
                                int previous = (j - 1) * index + k;
                                if (j > 0)
                                {
                                    if (thisTableHintSql.Count == position)
                                    {
                                        thisTableHintSql.Add(new TLzTableHintSql());
                                    }
                                    thisTableHintSql[position].sql = thisTableHintSql[previous].sql;
                                    hintItemsCount = thisTableHintSql[previous].tableHintItems.Count;
                                    for (int l = 0; l < hintItemsCount; ++l)
                                    {
                                        if (thisTableHintSql.Count == k)
                                        {
                                            thisTableHintSql.Add(new TLzTableHintSql());
                                        }
                                        thisTableHintSql[position].tableHintItems.Add(new TLzTableHint());
                                        thisTableHintSql[position].tableHintItems[l].tableName = thisTableHintSql[previous].tableHintItems[l].tableName;
                                        thisTableHintSql[position].tableHintItems[l].hintName = thisTableHintSql[previous].tableHintItems[l].hintName;
                                        thisTableHintSql[position].tableHintItems[l].indexName = thisTableHintSql[previous].tableHintItems[l].indexName;
                                    }
                                }
                                thisTableHintSql[position].sql = pSql;
                                if (j == 0)
                                {
                                    thisTableHintSql[position].tableHintItems.Add(new TLzTableHint());
                                }
                                // The last item of each combination is set to occurrence j of the
                                // current table. Example: with index 2, j = 1 writes positions 2
                                // and 3, copied from 0 and 1.
                                hintItemsCount = thisTableHintSql[position].tableHintItems.Count - 1;
                                thisTableHintSql[position].tableHintItems[hintItemsCount].tableName = myTableHints[i].tables.get_Tables(j).DisplayName;
                                thisTableHintSql[position].tableHintItems[hintItemsCount].hintName = myTableHints[i].hintName;
                                thisTableHintSql[position].tableHintItems[hintItemsCount].indexName = myTableHints[i].indexName;
                            }
                        }
                    }
                }
            }

            j = gTableHintSqls.Count;
            for (int k = 0; k < thisTableHintSql.Count; k++)
            {
                gTableHintSqls.Add(thisTableHintSql[k]);
            }

            // Table-less hints are attached once, to a statement with no owner, as a single item
            // whose hint names are joined by spaces.
            if (pSql.OwnerStmt == null)
            {
                int ii = 0;
                for (int i = 0; i < myTableHints.Count; i++)
                {
                    string tableName = myTableHints[i].tableName;
                    if (tableName.Length == 0)
                    {
                        if (ii == 0)
                        {
                            ii++;
                            gTableHintSqls.Add(new TLzTableHintSql());
                            int lcIndex = gTableHintSqls.Count - 1;
                            gTableHintSqls[lcIndex].sql = pSql;
                            gTableHintSqls[lcIndex].tableHintItems.Clear();
                            gTableHintSqls[lcIndex].tableHintItems.Add(new TLzTableHint());
                            gTableHintSqls[lcIndex].tableHintItems[0].tableName = "";
                            gTableHintSqls[lcIndex].tableHintItems[0].hintName = myTableHints[i].hintName;
                            gTableHintSqls[lcIndex].tableHintItems[0].indexName = "";
                        }
                        else
                        {
                            int lcIndex = gTableHintSqls.Count - 1;
                            gTableHintSqls[lcIndex].tableHintItems[0].hintName += " " + myTableHints[i].hintName;
                        }
                    }
                }
            }

            // Nested SELECTs get their own combinations through recursion; their entries follow
            // the parent's in gTableHintSqls.
            for (int i = 0; i < pSql.ChildNodes.Count(); i++)
            {
                if (pSql.ChildNodes.get_Items(i) is gudusoft.gsqlparser.TSelectSqlStatement)
                    FindQueryIncludingTable(pSql.ChildNodes.get_Items(i) as gudusoft.gsqlparser.TSelectSqlStatement);
            }
        }

        /// <summary>
        /// Parses rule 11's arguments into pTableHintArray. An empty table list yields one
        /// table-less entry with the whole hint text, and the entry count is returned. Otherwise
        /// hint and index names are assigned only when their list has exactly as many non-empty
        /// items as the table list. The return is the table count if at least one list matched,
        /// else 0. Example: tables a,b, hints INDEX,FULL and index x give INDEX and FULL with no
        /// index names, returning 2.
        /// </summary>
        private int GetTableHintTestFunction(List<TLzTableHint> pTableHintArray, string leadingTables, string hintNames, string indexNames)
        {
            if ((leadingTables == null) || (leadingTables.Trim().Length == 0))
            {
                TLzTableHint tableHint = new TLzTableHint();
                tableHint.tableName = "";
                tableHint.hintName = hintNames.Trim();
                tableHint.indexName = "";
                pTableHintArray.Add(tableHint);
                return pTableHintArray.Count;
            }

            List<string> referLeadingTables = new List<string>(leadingTables.Trim().Split(','));
            List<string> hintNameList = new List<string>(hintNames.Trim().Split(','));
            List<string> indexNameList = new List<string>(indexNames.Trim().Split(','));
            removeEmptyString(referLeadingTables);
            removeEmptyString(hintNameList);
            removeEmptyString(indexNameList);

            int result = 0;
            for (int i = 0; i < referLeadingTables.Count; i++)
            {
                TLzTableHint tableHint = new TLzTableHint();
                tableHint.tableName = referLeadingTables[i].Trim();
                if (hintNameList.Count == referLeadingTables.Count)
                {
                    tableHint.hintName = hintNameList[i].Trim();
                    result = referLeadingTables.Count;
                }
                else tableHint.hintName = "";

                if (indexNameList.Count == referLeadingTables.Count)
                {
                    tableHint.indexName = indexNameList[i].Trim();
                    result = referLeadingTables.Count;
                }
                else tableHint.indexName = "";
                pTableHintArray.Add(tableHint);
            }
            return result;
        }

        /// <summary>
        /// Removes null or blank items in place. i is stepped back after RemoveAt, so the item
        /// shifted into slot i is checked too.
        /// </summary>
        private void removeEmptyString(List<string> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string tmpStr = list[i];
                if ((tmpStr == null) || (tmpStr.Trim().Length == 0)) { list.RemoveAt(i); i--; }
            }

        }

        /// <summary>
        /// Rule 10's visitor keeps comparisons, IN and NOT IN that isJoinedColumnExpr accepts
        /// against gCurrentSql's tables. It descends through AND, OR and parentheses, and enters
        /// neither predicate operands nor subqueries.
        /// </summary>
        private bool findJoinedColumnExprVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool breturn = true;

            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                switch (pExpr.oper)
                {
                    case gudusoft.gsqlparser.TLzOpType.tloComparison:
                    case gudusoft.gsqlparser.TLzOpType.tloIn:
                    case gudusoft.gsqlparser.TLzOpType.tloNotIn:

                        pExpr.IsVisitSubTree = false;
                        if (isJoinedColumnExpr(pExpr, gCurrentSql.Tables)) NodesToBeRewrited2.Add(pExpr);
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloAnd:
                    case gudusoft.gsqlparser.TLzOpType.tloOr:
                    case gudusoft.gsqlparser.TLzOpType.tloParen:

                        pExpr.IsVisitSubTree = true;
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloSubquery:
                        pExpr.IsVisitSubTree = false;
                        break;
                }
            }
            return breturn;
        }

        /// <summary>
        /// True when the left side uses a column of pTables and the right side does too; for IN
        /// with a subquery the left side alone decides. A list operand on either side rules the
        /// predicate out. Example: a.k = b.k with a and b listed is joined, while a.k = 5 is not,
        /// because its right side holds no column.
        /// </summary>
        private bool isJoinedColumnExpr(gudusoft.gsqlparser.TLzCustomExpression pExpr, gudusoft.gsqlparser.TLzTableList pTables)
        {
            bool breturn = false;

            gudusoft.gsqlparser.TLzCustomExpression LAttrExpr, lexpr, rexpr;
            lexpr = pExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
            rexpr = pExpr.rexpr as gudusoft.gsqlparser.TLzCustomExpression;
            if ((lexpr.oper == gudusoft.gsqlparser.TLzOpType.tloList) || (rexpr.oper == gudusoft.gsqlparser.TLzOpType.tloList)) return breturn;

            gAttrExprList.Clear();
            lexpr.PreOrderTraverse(findAttrExprVisitor);

            if (gAttrExprList.Count() == 0) return breturn;

            for (int i = 0; i < gAttrExprList.Count(); i++)
            {
                LAttrExpr = gAttrExprList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression;
                gudusoft.gsqlparser.TLz_Attr LcAttr = LAttrExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;

                // Stops at the first left-side column that resolves to a listed table.
                breturn = DoisColumnInTableList(LcAttr, pTables);
                if (breturn) { break; }
            }

            if (!breturn) return breturn;
            if ((pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloIn) && (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloSubquery)) return breturn;

            breturn = false;

            gAttrExprList.Clear();
            rexpr.PreOrderTraverse(findAttrExprVisitor);

            if (gAttrExprList.Count() == 0) return breturn;

            for (int i = 0; i < gAttrExprList.Count(); i++)
            {
                LAttrExpr = gAttrExprList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression;
                gudusoft.gsqlparser.TLz_Attr LcAttr = LAttrExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                breturn = DoisColumnInTableList(LcAttr, pTables);
                if (breturn) { break; }
            }
            return breturn;
        }

        /// <summary>
        /// A qualified column must name a listed table by alias or table name, and a column with a
        /// property part but no object name is rejected. A bare column is accepted whenever the
        /// list holds a table, because an empty prefix matches any table.
        /// </summary>
        private bool DoisColumnInTableList(gudusoft.gsqlparser.TLz_Attr lcAttr, gudusoft.gsqlparser.TLzTableList pTables)
        {
            bool breturn = false;

            if (lcAttr.ObjectNameToken != null)
            {
                if (isColumnInTableList(lcAttr.ObjectNameToken.AsText, lcAttr.ColumnNameToken.AsText, pTables))
                {
                    breturn = true;
                }
            }
            else
            {
                if ((lcAttr.ColumnNameToken != null) && (lcAttr.ObjectPropertyNameToken != null))
                {
                    breturn = false;
                }
                else
                {
                    if (lcAttr.ColumnNameToken != null)
                    {
                        if (isColumnInTableList("", lcAttr.ColumnNameToken.AsText, pTables))
                        {
                            breturn = true;
                        }
                    }
                }
            }
            return breturn;
        }

        /// <summary>
        /// Rule 12's visitor, with the same descent as findJoinedColumnExprVisitor. It keeps
        /// predicates that join the subquery in gCurrentSql to the outer query in gParentSql.
        /// </summary>
        private bool findJoinColumnConditionVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool breturn = true;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                switch (pExpr.oper)
                {
                    case gudusoft.gsqlparser.TLzOpType.tloComparison:
                    case gudusoft.gsqlparser.TLzOpType.tloIn:
                    case gudusoft.gsqlparser.TLzOpType.tloNotIn:

                        pExpr.IsVisitSubTree = false;
                        // The columns recorded for a predicate that is no join are not grouped by.
                        int selfColumnCount = NodesToBeRewrited3.Count;
                        if (isJoinedColumnExpr12(pExpr, gCurrentSql.Tables, gParentSql.Tables)) NodesToBeRewrited2.Add(pExpr);
                        else NodesToBeRewrited3.RemoveRange(selfColumnCount, NodesToBeRewrited3.Count - selfColumnCount);
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloAnd:
                    case gudusoft.gsqlparser.TLzOpType.tloOr:
                    case gudusoft.gsqlparser.TLzOpType.tloParen:

                        pExpr.IsVisitSubTree = true;
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloSubquery:
                        pExpr.IsVisitSubTree = false;
                        break;
                }
            }
            return breturn;
        }

        /// <summary>
        /// True when the columns of both sides together include one of an outer table and one of a
        /// subquery table. Only qualified columns count, and each side must hold at least one
        /// column. As a side effect, the first subquery-side column found is appended to
        /// NodesToBeRewrited3. Example: e2.dept = e.dept joins; e2.dept = 10 does not.
        /// </summary>
        private bool isJoinedColumnExpr12(gudusoft.gsqlparser.TLzCustomExpression pExpr, gudusoft.gsqlparser.TLzTableList pTables, gudusoft.gsqlparser.TLzTableList pParentTables)
        {
            bool breturn = false;
            gudusoft.gsqlparser.TLzCustomExpression LAttrExpr, lexpr, rexpr;
            lexpr = pExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
            rexpr = pExpr.rexpr as gudusoft.gsqlparser.TLzCustomExpression;
            if ((lexpr.oper == gudusoft.gsqlparser.TLzOpType.tloList) || (rexpr.oper == gudusoft.gsqlparser.TLzOpType.tloList)) return breturn;

            bool self = false, parent = false;
            gAttrExprList.Clear();
            lexpr.PreOrderTraverse(findAttrExprVisitor);

            if (gAttrExprList.Count() == 0) return breturn;

            for (int i = 0; i < gAttrExprList.Count(); i++)
            {
                LAttrExpr = gAttrExprList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression;
                gudusoft.gsqlparser.TLz_Attr LcAttr = LAttrExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;

                if (!parent) parent = DoisColumnInTableList(LcAttr, pParentTables, false);
                if (!self) self = DoisColumnInTableList(LcAttr, pTables, true);

                if (parent && self) { break; }
            }

            gAttrExprList.Clear();

            rexpr.PreOrderTraverse(findAttrExprVisitor);

            if (gAttrExprList.Count() == 0) return breturn;

            for (int i = 0; i < gAttrExprList.Count(); i++)
            {
                LAttrExpr = gAttrExprList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression;
                gudusoft.gsqlparser.TLz_Attr LcAttr = LAttrExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;

                if (!parent) parent = DoisColumnInTableList(LcAttr, pParentTables, false);
                if (!self) self = DoisColumnInTableList(LcAttr, pTables, true);

                if (parent && self) { break; }
            }

            breturn = parent && self;
            return breturn;
        }

        /// <summary>
        /// Only qualified columns can match. With pIsSelf set, a match is also recorded in
        /// NodesToBeRewrited3 for rule 12's GROUP BY list.
        /// </summary>
        private bool DoisColumnInTableList(gudusoft.gsqlparser.TLz_Attr lcAttr, gudusoft.gsqlparser.TLzTableList ppTables, bool pIsSelf)
        {
            bool breturn = false;

            if (lcAttr.ObjectNameToken != null)
            {
                if (isColumnInTableList(lcAttr.ObjectNameToken.AsText, lcAttr.ColumnNameToken.AsText, ppTables))
                {
                    breturn = true;
                    if (pIsSelf)
                    {
                        NodesToBeRewrited3.Add(lcAttr);
                    }
                }
            }
            else
            {
                if ((lcAttr.ColumnNameToken != null) && (lcAttr.ObjectPropertyNameToken != null))
                {
                    breturn = false;
                }
            }
            return breturn;
        }

        /// <summary>
        /// True when some table accepts the prefix, as TableIncludeThisColumn decides. The column
        /// name plays no part, because IsColumnOfTable only compares prefix and table name.
        /// </summary>
        private bool isColumnInTableList(string pColumnPrefix, string pColumnText, gudusoft.gsqlparser.TLzTableList pTableList)
        {
            return !(TableListIncludeThisColumn(pColumnPrefix, pColumnText, pTableList) == null);
        }

        /// <summary>
        /// Applies doModifyJoinColumnInFields to every column of the select list, including columns
        /// inside expressions and function arguments, and returns how many were changed; star items
        /// are skipped.
        /// </summary>
        private int ModifyJoinedColumnInFields(gudusoft.gsqlparser.TLzFieldList pFields, string pLeadingTableName, string leadingTable)
        {
            gudusoft.gsqlparser.TLzField LcField;
            gudusoft.gsqlparser.TLz_Attr LcAttr;
            gudusoft.gsqlparser.TLzCustomExpression LcExpr;
            int result = 0;

            for (int i = 0; i < pFields.Count(); i++)
            {
                LcField = pFields.get_Fields(i);
                if (LcField.FieldType == gudusoft.gsqlparser.TLzFieldType.tlfAttr)
                {
                    LcAttr = LcField.FieldAttr;
                    result = doModifyJoinColumnInFields(LcAttr, pLeadingTableName, leadingTable, result);
                }
                else if (LcField.FieldType == gudusoft.gsqlparser.TLzFieldType.tlfExpr)
                {
                    LcExpr = LcField.FieldExpr;

                    gAttrExprList.Clear();
                    LcExpr.PreOrderTraverse(findAttrExprVisitor);

                    for (int j = 0; j < gAttrExprList.Count(); j++)
                    {
                        LcAttr = ((gudusoft.gsqlparser.TLzCustomExpression)gAttrExprList.get_Items(j)).lexpr as gudusoft.gsqlparser.TLz_Attr;
                        result = doModifyJoinColumnInFields(LcAttr, pLeadingTableName, leadingTable, result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Appends + 0 to a column qualified by the leading table's alias or name, saving OrigText
        /// first. The running total arrives and leaves through result. Example: e.empno becomes
        /// e.empno+ 0.
        /// </summary>
        private int doModifyJoinColumnInFields(gudusoft.gsqlparser.TLz_Attr lcAttr, string pLeadingTableName, string leadingTable, int result)
        {
            if (lcAttr.ObjectNameToken != null)
            {
                if (pLeadingTableName.Equals(lcAttr.ObjectNameToken.AsText, StringComparison.OrdinalIgnoreCase))
                {
                    NodesToBeRewrited3.Add(lcAttr);
                    lcAttr.OrigText = lcAttr.AsText;
                    string schema = "";
                    if (lcAttr.SchemaNameToken != null) schema = lcAttr.SchemaNameToken.AsText;

                    if (fGetDatatypeFunction(schema, leadingTable, lcAttr.ColumnNameToken.AsText) == 1)
                        lcAttr.AsText = lcAttr.AsText + "+ 0";
                    else if (fGetDatatypeFunction(schema, leadingTable, lcAttr.ColumnNameToken.AsText) == 2)
                        lcAttr.AsText = lcAttr.AsText + "||NULL";

                    result++;
                }
            }
            else
            {
                // With an empty alias IsColumnOfTable returns true, so every unqualified column
                // is treated as belonging to the leading table.
                if (IsColumnOfTable("", "", leadingTable, lcAttr.ColumnNameToken.AsText))
                {
                    NodesToBeRewrited3.Add(lcAttr);
                    lcAttr.OrigText = lcAttr.AsText;

                    if (fGetDatatypeFunction("", leadingTable, lcAttr.ColumnNameToken.AsText) == 1)
                        lcAttr.AsText = lcAttr.AsText + "+ 0";
                    else if (fGetDatatypeFunction("", leadingTable, lcAttr.ColumnNameToken.AsText) == 2)
                        lcAttr.AsText = lcAttr.AsText + "||NULL";

                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Edits the columns on both sides of a joined predicate, or only the left side for IN with
        /// a subquery, and returns how many were changed in this predicate.
        /// </summary>
        private int ModifyJoinedColumnExprWithLeadingTable(gudusoft.gsqlparser.TLzCustomExpression pExpr, string pTableName, string leadingTable)
        {
            gudusoft.gsqlparser.TLzCustomExpression LcExpr, lexpr, rexpr;
            gudusoft.gsqlparser.TLz_Attr LcAttr;
            int result = 0;
            lexpr = pExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
            rexpr = pExpr.rexpr as gudusoft.gsqlparser.TLzCustomExpression;


            gAttrExprList.Clear();
            lexpr.PreOrderTraverse(findAttrExprVisitor);

            for (int i = 0; i < gAttrExprList.Count(); i++)
            {
                LcExpr = gAttrExprList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression;
                LcAttr = LcExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;

                result = doModifyJoinColumn(LcAttr, pTableName, leadingTable, LcExpr, result);
            }

            if ((pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloIn) && (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloSubquery)) return result;

            gAttrExprList.Clear();
            rexpr.PreOrderTraverse(findAttrExprVisitor);

            for (int i = 0; i < gAttrExprList.Count(); i++)
            {
                LcExpr = gAttrExprList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression;
                LcAttr = LcExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;

                result = doModifyJoinColumn(LcAttr, pTableName, leadingTable, LcExpr, result);
            }
            return result;
        }

        /// <summary>
        /// Works like doModifyJoinColumnInFields but edits the column's expression node, so the
        /// enclosing predicate shows the change; a return of 2 from fGetDatatypeFunction would wrap
        /// it in trim() instead. Example: e.deptno = d.deptno with e leading becomes e.deptno+ 0 =
        /// d.deptno.
        /// </summary>
        private int doModifyJoinColumn(gudusoft.gsqlparser.TLz_Attr lcAttr, string pTableName, string leadingTable, gudusoft.gsqlparser.TLzCustomExpression lcExpr, int result)
        {

            if (lcAttr.ObjectNameToken != null)
            {
                if (pTableName.Equals(lcAttr.ObjectNameToken.AsText, StringComparison.OrdinalIgnoreCase))
                {
                    NodesToBeRewrited3.Add(lcExpr);
                    lcExpr.IsParseAfterSetValue = false;
                    lcExpr.OrigText = lcExpr.AsText;
                    string schema = "";
                    if (lcAttr.SchemaNameToken != null) schema = lcAttr.SchemaNameToken.AsText;

                    if (fGetDatatypeFunction(schema, leadingTable, lcAttr.ColumnNameToken.AsText) == 1)
                        lcExpr.AsText = lcExpr.AsText + "+ 0";
                    else if (fGetDatatypeFunction(schema, leadingTable, lcAttr.ColumnNameToken.AsText) == 2)
                        lcExpr.AsText = "trim(" + lcExpr.AsText + ")";

                    result++;
                }
            }
            else
            {
                if (IsColumnOfTable("", "", leadingTable, lcAttr.ColumnNameToken.AsText))
                {
                    NodesToBeRewrited3.Add(lcExpr);
                    lcExpr.OrigText = lcExpr.AsText;

                    if (fGetDatatypeFunction("", leadingTable, lcAttr.ColumnNameToken.AsText) == 1)
                        lcExpr.AsText = lcExpr.AsText + "+ 0";
                    else
                        if (fGetDatatypeFunction("", leadingTable, lcAttr.ColumnNameToken.AsText) == 2)
                            lcExpr.AsText = "trim(" + lcExpr.AsText + ")";

                    result++;
                }
            }
            return result;
        }


        /// <summary>
        /// Returns 1 for every column, so callers always take the + 0 branch and never the ||NULL
        /// or trim() branch kept for a return of 2.
        /// </summary>
        private int fGetDatatypeFunction(string p_owner, string p_table_name, string p_column_name)
        {
            return 1;
        }

        /// <summary>
        /// An empty alias matches any table; otherwise the alias must equal the table name,
        /// ignoring case. Owner and column name are not consulted.
        /// </summary>
        public static bool IsColumnOfTable(string p_alias, string p_owner, string p_table_name, string p_column_name)
        {
            if (p_alias.Length == 0)
            {
                return true;
            }
            else
            {
                return (p_alias.Equals(p_table_name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Adds pSql to NodesToBeRewrited at most once when its FROM list names pTableName,
        /// ignoring case. It then recurses into nested SELECTs, except those located in a WHERE
        /// clause.
        /// </summary>
        private void FindQueryIncludingLeadingTable(string pTableName, gudusoft.gsqlparser.TCustomSqlStatement pSql)
        {
            for (int i = 0; i < pSql.Tables.Count(); i++)
            {
                if (pTableName.Equals(pSql.Tables.get_Tables(i).TableName, StringComparison.OrdinalIgnoreCase))
                {
                    NodesToBeRewrited.Add(pSql);
                    break;
                }
            }

            for (int i = 0; i < pSql.ChildNodes.Count(); i++)
            {
                if (pSql.ChildNodes.get_Items(i) is gudusoft.gsqlparser.TSelectSqlStatement)
                    if ((pSql.ChildNodes.get_Items(i) as gudusoft.gsqlparser.TSelectSqlStatement).Location != gudusoft.gsqlparser.TLzOwnerLocation.tloWhere)
                        FindQueryIncludingLeadingTable(pTableName, pSql.ChildNodes.get_Items(i) as gudusoft.gsqlparser.TSelectSqlStatement);
            }
        }

        /// <summary>
        /// Builds the NOT IN form from the subquery's = predicates that pair a qualified outer
        /// column with a qualified subquery column. Example: not exists (select 1 from t b where
        /// b.k = a.k) becomes a.k is not null and a.k not in (select b.k from t b where b.k is not
        /// null), with HASH_AJ on the subquery. Two pairs give (a.k,a.j) not in (select b.k,b.j
        /// ...).
        /// </summary>
        private bool doRewriteSqlByRule9(gudusoft.gsqlparser.TCustomSqlStatement pSelect, gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            bool result = false;
            if (pExpr.oper != gudusoft.gsqlparser.TLzOpType.tloExists) return result;
            gudusoft.gsqlparser.TSelectSqlStatement LcSubQuery;
            LcSubQuery = pExpr.rexpr as gudusoft.gsqlparser.TSelectSqlStatement;
            if (LcSubQuery.WhereClause == null) return result;
            NodesToBeRewrited2.Clear();
            LcSubQuery.WhereClause.PreOrderTraverse(findEqualExprVisitor);
            if (NodesToBeRewrited2.Count == 0) return result;

            gudusoft.gsqlparser.TLzCustomExpression lexpr, rexpr, expr;
            gudusoft.gsqlparser.TLz_Attr lattr, rattr;
            int index = 0;
            string columnlist = "", selectcolumnlist = "", whereconditionlist = "";
            string leftColumnName = "", rightColumnName = "";

            for (int i = 0; i < NodesToBeRewrited2.Count; i++)
            {
                lexpr = ((gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited2[i]).lexpr as gudusoft.gsqlparser.TLzCustomExpression;
                rexpr = ((gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited2[i]).rexpr as gudusoft.gsqlparser.TLzCustomExpression;
                if ((lexpr == null) || (rexpr == null)) continue;
                if ((lexpr.oper != gudusoft.gsqlparser.TLzOpType.tloAttr) || (rexpr.oper != gudusoft.gsqlparser.TLzOpType.tloAttr)) continue;
                lattr = lexpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                rattr = rexpr.lexpr as gudusoft.gsqlparser.TLz_Attr;

                if ((lattr.ObjectNameToken == null) || (rattr.ObjectNameToken == null)) continue;
                leftColumnName = lattr.ObjectNameToken.AsText;
                rightColumnName = rattr.ObjectNameToken.AsText;

                // The outer prefix is looked up among the outer statement's tables and the other
                // among the subquery's, and both orientations are tried.
                if ((FindTableNameOrAlias(leftColumnName, pSelect.Tables) != 0) && (FindTableNameOrAlias(rightColumnName, LcSubQuery.Tables) != 0))
                {
                    if (index > 0)
                    {
                        columnlist = columnlist + ","; whereconditionlist = whereconditionlist + " and ";
                    }
                    columnlist = columnlist + lattr.AsText;
                    whereconditionlist = whereconditionlist + lattr.AsText + " is not null";
                    if (index > 0)
                    {
                        selectcolumnlist = selectcolumnlist + ",";
                    }
                    selectcolumnlist = selectcolumnlist + rattr.AsText;
                    index++;
                    // The correlation stays in the subquery as a NOT NULL filter on the subquery
                    // column, which also becomes its select item.
                    NodesToBeRewrited2[i].AsText = rattr.AsText + " is not null";
                }
                else if ((FindTableNameOrAlias(rightColumnName, pSelect.Tables) != 0) && (FindTableNameOrAlias(leftColumnName, LcSubQuery.Tables) != 0))
                {
                    if (index > 0)
                    {
                        columnlist = columnlist + ","; whereconditionlist = whereconditionlist + " and ";
                    }
                    columnlist = columnlist + rattr.AsText;
                    whereconditionlist = whereconditionlist + rattr.AsText + " is not null";
                    if (index > 0)
                    {
                        selectcolumnlist = selectcolumnlist + ",";
                    }
                    selectcolumnlist = selectcolumnlist + lattr.AsText;
                    index++;
                    NodesToBeRewrited2[i].AsText = lattr.AsText + " is not null";
                }
            }

            if (index > 0)
            {
                // Several pairs form a tuple, so the select list and the column list line up by
                // position.
                if (index > 1) columnlist = "(" + columnlist + ")";
                LcSubQuery.OracleHint = "/*+ HASH_AJ */";
                LcSubQuery.SelectClauseText = selectcolumnlist;

                result = false;
                // A NOT parent is replaced as a whole; without one, the EXISTS node itself becomes
                // an IN predicate.
                if (pExpr.parentNode != null)
                {
                    expr = pExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;
                    if (expr.oper == gudusoft.gsqlparser.TLzOpType.tloNot)
                    {
                        expr.IsParseAfterSetValue = false;
                        expr.AsText = whereconditionlist + " and " + columnlist + " not in " + LcSubQuery.AsText;
                        result = true;
                    }
                }
                if (!result)
                {
                    pExpr.IsParseAfterSetValue = false;
                    pExpr.AsText = whereconditionlist + " and " + columnlist + " in " + LcSubQuery.AsText;
                }
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns true for every name. One fixed object name, compared case-insensitively, yields
        /// a fixed view query, and any other name yields a fixed two-column query.
        /// </summary>
        private bool CheckObjectIsViewTestFunction(string p_owner, string p_objectname, out string pViewText)
        {

            if ("xxopsm_delivery_pack_v".Equals(p_objectname, StringComparison.OrdinalIgnoreCase))
            {
                pViewText = "\t(\t SELECT xdh.organization_id            AS organization_id, \t        xdpp.plan_batch_id             AS plan_batch_id, \t        'PALLET'                     AS packing_div, \t        xdpp.pallet_id                 AS pallet_id, \t        NULL                           AS box_id, \t        1                              AS packing_qty, \t        xdpp.packing_pallet_net_weight AS packing_nw, \t        xdpp.total_weight              AS packing_gw, \t        xdpp.pallet_qty                AS pallet_qty, \t        xdpp.attribute1                AS part_no, \t        xdpp.attribute2                AS part_cnt \t FROM   xxopsm_delivery_headers xdh, \t        xxopsm_dv_plt_packings xdpp \t WHERE  xdh.plan_batch_id = xdpp.plan_batch_id \t UNION  \t SELECT xdh.organization_id        AS organization_id, \t        xdb.plan_batch_id          AS plan_batch_id, \t        'BOX'                    AS packing_div, \t        NULL                       AS pallet_id, \t        xdb.to_box_no              AS box_id, \t        1                          AS packing_qty, \t        xdb.packing_box_net_weight AS packing_nw, \t        xdb.total_weight           AS packing_gw, \t        xdb.box_packing_qty        AS pallet_qty, \t        xdb.attribute1             AS part_no, \t        xdb.attribute2             AS part_cnt \t FROM   xxopsm_delivery_headers xdh, \t        xxopsm_delivery_boxes xdb \t WHERE  xdh.plan_batch_id = xdb.plan_batch_id \t        AND NOT EXISTS (SELECT 'x' \t                        FROM   xxopsm_delivery_headers xdh, \t                               xxopsm_dv_plt_packings xdpp \t                        WHERE  xdh.plan_batch_id = xdpp.plan_batch_id \t                               AND xdpp.plan_batch_id = xdb.plan_batch_id))";
                return true;
            }
            else pViewText = "(select f1,f2 from t1)";
            return true;
        }

        /// <summary>
        /// Reports success only when a branch rewrote the expression.
        /// </summary>
        private bool doRewriteSqlByRule7(gudusoft.gsqlparser.TSelectSqlStatement pSelect, gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            bool result = false;

            gudusoft.gsqlparser.TLzCustomExpression LcAttrExpr, LcLExpr, LcRExpr;
            LcLExpr = pExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
            LcRExpr = pExpr.rexpr as gudusoft.gsqlparser.TLzCustomExpression;
            // The function call is taken from whichever operand holds it, and LcRExpr ends up as
            // the other operand.
            if (LcLExpr.oper == gudusoft.gsqlparser.TLzOpType.tloFunc)
                LcAttrExpr = LcLExpr;
            else
            {
                LcAttrExpr = LcRExpr;
                LcRExpr = LcLExpr;
            }

            gudusoft.gsqlparser.TLz_FuncCall fc = LcAttrExpr.lexpr as gudusoft.gsqlparser.TLz_FuncCall;

            if ("to_char".Equals(fc.FunctionName, StringComparison.OrdinalIgnoreCase))
            {
                // TO_CHAR(col,'yyyymm') = v becomes a month range: col >= to_date(v,'yyyymm') and
                // col < last_day(to_date(v,'yyyymm'))+1. Another comparison is left as it is.
                if ("'yyyymm'".Equals(fc.ArgAsTextByIndex(1), StringComparison.OrdinalIgnoreCase))
                {
                    // Under the 'yyyymm' format only = and BETWEEN are rewritten; any other
                    // comparison returns false.
                    if ((pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloComparison) && !pExpr.opname.AsText.Equals("=")) return result;
                    if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloComparison)
                    {
                        pExpr.AsText = fc.ArgAsTextByIndex(0) + ">= to_date(" + LcRExpr.AsText + "," + fc.ArgAsTextByIndex(1) + ") and " + fc.ArgAsTextByIndex(0) + "< last_day(to_date(" + LcRExpr.AsText + "," + fc.ArgAsTextByIndex(1) + "))+1";
                    }
                    else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloBetween)
                    {
                        // BETWEEN lo AND hi spans from the start of lo's month through the end of
                        // hi's month.
                        pExpr.AsText = fc.ArgAsTextByIndex(0) + ">= to_date(" + LcRExpr.lexpr.AsText + "," + fc.ArgAsTextByIndex(1) + ") and " + fc.ArgAsTextByIndex(0) + "< last_day(to_date(" + LcRExpr.rexpr.AsText + "," + fc.ArgAsTextByIndex(1) + "))+1";
                    }
                    pSelect.RawSqlText = pSelect.AsText;
                    result = true;
                }
                else
                {
                    if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloComparison)
                    {
                        if (pExpr.opname.AsText.Equals("="))
                        {
                            // Example: to_char(d,'yyyymmdd') = v becomes d>= to_date(v,'yyyymmdd')
                            // and d< to_date(v,'yyyymmdd')+1, one day later being the exclusive
                            // upper bound.
                            pExpr.AsText = fc.ArgAsTextByIndex(0) + ">= to_date(" + LcRExpr.AsText + "," + fc.ArgAsTextByIndex(1) + ") and " + fc.ArgAsTextByIndex(0) + "< to_date(" + LcRExpr.AsText + "," + fc.ArgAsTextByIndex(1) + ")+1";
                        }
                        else
                        {
                            // Other operators compare the column with to_date directly:
                            // to_char(d,fmt) > v becomes d> to_date(v,fmt).
                            pExpr.AsText = fc.ArgAsTextByIndex(0) + pExpr.opname.AsText + " to_date(" + LcRExpr.AsText + "," + fc.ArgAsTextByIndex(1) + ")";
                        }
                    }
                    else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloBetween)
                    {
                        // BETWEEN keeps both bounds, with the upper one exclusive: d>=
                        // to_date(lo,fmt) and d< to_date(hi,fmt).
                        pExpr.AsText = fc.ArgAsTextByIndex(0) + ">= to_date(" + LcRExpr.lexpr.AsText + "," + fc.ArgAsTextByIndex(1) + ") and " + fc.ArgAsTextByIndex(0) + "< to_date(" + LcRExpr.rexpr.AsText + "," + fc.ArgAsTextByIndex(1) + ")";
                    }
                    pSelect.RawSqlText = pSelect.AsText;
                    result = true;
                }
            }

            else if ("to_date".Equals(fc.FunctionName, StringComparison.OrdinalIgnoreCase))
            {
                if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloComparison)
                {
                    // to_date(col,fmt) op v becomes col op to_char(v,fmt), comparing in the
                    // column's text form; BETWEEN is not handled here.
                    pExpr.AsText = fc.ArgAsTextByIndex(0) + pExpr.opname.AsText + " to_char(" + LcRExpr.AsText + "," + fc.ArgAsTextByIndex(1) + ")";
                    pSelect.RawSqlText = pSelect.AsText;
                    result = true;
                }
            }
            else if ("substr".Equals(fc.FunctionName, StringComparison.OrdinalIgnoreCase))
            {
                // SUBSTR(col,1,n) = v becomes col LIKE v || '%', which holds only for an equality,
                // and for a literal v only when it has n characters.
                string value = LcRExpr.AsText.Trim().Replace("''", "'");
                // Doubled quotes are collapsed before measuring, and the two enclosing quotes are
                // subtracted. Example: 'O''K' becomes 'O'K', and 5 - 2 = 3 matches
                // SUBSTR(col,1,3). A value that is not a literal, such as a column, passes without
                // the length check.
                if ((pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloComparison) && pExpr.opname.AsText.Equals("=") && (!value.StartsWith("'") || (value.Length - 2).ToString().Equals(fc.ArgAsTextByIndex(2))))
                {
                    pExpr.AsText = fc.ArgAsTextByIndex(0) + " like " + LcRExpr.AsText + " || '%'";
                    pSelect.RawSqlText = pSelect.AsText;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Appends every column reference to gAttrExprList, except attributes whose last token is a
        /// variable token. Function arguments are searched with a nested traversal, because the
        /// walk does not enter them.
        /// </summary>
        private bool findAttrExprVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
                {

                    gudusoft.gsqlparser.TLz_Attr attr = pExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                    if (attr.LastToken.TokenType != gudusoft.gsqlparser.TTokenType.ttqVariable)
                        gAttrExprList.Add(pExpr);
                }
                else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloFunc)
                {
                    gudusoft.gsqlparser.TLz_FuncCall fc = pExpr.lexpr as gudusoft.gsqlparser.TLz_FuncCall;
                    if (fc.args != null)
                    {
                        for (int i = 0; i < fc.args.Count(); ++i)
                        {
                            if (fc.args.get_Items(i) is gudusoft.gsqlparser.TLzCustomExpression)
                            {
                                (fc.args.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression).PreOrderTraverse(findAttrExprVisitor);
                            }
                        }
                    }
                }
                pExpr.IsVisitSubTree = true;
            }
            return true;
        }

        /// <summary>
        /// Rule 9's visitor. isSkipped starts true, so only an EXISTS whose parent is NOT, with
        /// that NOT not an operand of OR, is kept. Subqueries built with EXCEPT, EXCEPT ALL,
        /// INTERSECT, MINUS or UNION are skipped, and the NOT parent is also added to inquerys.
        /// </summary>
        private bool findNotExistsSubQueryVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool isSkipped;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression nExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                switch (nExpr.oper)
                {
                    case gudusoft.gsqlparser.TLzOpType.tloSubquery:
                        nExpr.IsVisitSubTree = false;
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloExists:
                        isSkipped = true;
                        gudusoft.gsqlparser.TLzCustomExpression parentExpr = null;
                        if (nExpr.parentNode != null)
                        {
                            parentExpr = nExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;
                            if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                            {
                                isSkipped = true;
                            }
                            else if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloNot)
                            {
                                isSkipped = false;
                                if (parentExpr.parentNode != null)
                                {
                                    gudusoft.gsqlparser.TLzCustomExpression grandExpr = parentExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;
                                    if (grandExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                                    {
                                        isSkipped = true;
                                    }
                                }
                            }
                        }
                        if (!isSkipped)
                        {
                            gudusoft.gsqlparser.TSelectSqlStatement subQuery = nExpr.rexpr as gudusoft.gsqlparser.TSelectSqlStatement;
                            if ((subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stExcept) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stExceptAll) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stIntersect) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stMinus) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stUnion))
                                isSkipped = true;
                        }

                        if (!isSkipped)
                        {
                            if (parentExpr != null)
                            {
                                if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloNot)
                                {
                                    inquerys.Add(parentExpr);
                                }
                            }
                            NodesToBeRewrited.Add(nExpr);
                        }
                        // The EXISTS subquery is not searched, so an EXISTS nested inside it is
                        // never a candidate.
                        nExpr.IsVisitSubTree = false;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Rule 7's visitor. A function call whose parent is a comparison or BETWEEN qualifies when
        /// it is TO_CHAR or TO_DATE with two arguments, or SUBSTR with three and a start of 1, and
        /// its first argument mentions a column. The parent is recorded, and the call is not
        /// entered.
        /// </summary>
        private bool findFuncOnColumnVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool breturn = true;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                bool isInCondition = false;
                if (pExpr.parentNode != null)
                {
                    gudusoft.gsqlparser.TLzCustomExpression parentExpr = pExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;
                    if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloBetween) isInCondition = true;
                    if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloComparison)
                    {
                        isInCondition = true;
                    }
                }

                if (isInCondition && (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloFunc))
                {
                    pExpr.IsVisitSubTree = false;
                    gudusoft.gsqlparser.TLz_FuncCall fc = pExpr.lexpr as gudusoft.gsqlparser.TLz_FuncCall;
                    if ("to_char".Equals(fc.FunctionName, StringComparison.OrdinalIgnoreCase) || "to_date".Equals(fc.FunctionName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (fc.args.Count() != 2) return breturn;
                        if (!(fc.args.get_Items(0) is gudusoft.gsqlparser.TLzCustomExpression)) return breturn;
                        if (!(fc.args.get_Items(1) is gudusoft.gsqlparser.TLzCustomExpression)) return breturn;
                        gudusoft.gsqlparser.TLzCustomExpression arg0 = fc.args.get_Items(0) as gudusoft.gsqlparser.TLzCustomExpression;
                        if (isColumnInExpr7(arg0))
                        {
                            if (pExpr.parentNode != null)
                            {
                                NodesToBeRewrited.Add(pExpr.parentNode);
                                breturn = true;
                            }
                        }
                    }
                    else if ("substr".Equals(fc.FunctionName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (fc.args.Count() != 3) return breturn;
                        if (!(fc.args.get_Items(0) is gudusoft.gsqlparser.TLzCustomExpression)) return breturn;
                        if (!(fc.args.get_Items(1) is gudusoft.gsqlparser.TLzCustomExpression)) return breturn;
                        gudusoft.gsqlparser.TLzCustomExpression arg0 = fc.args.get_Items(0) as gudusoft.gsqlparser.TLzCustomExpression;
                        gudusoft.gsqlparser.TLzCustomExpression arg1 = fc.args.get_Items(1) as gudusoft.gsqlparser.TLzCustomExpression;
                        if (isColumnInExpr7(arg0) && "1".Equals(arg1.AsText, StringComparison.OrdinalIgnoreCase))
                        {
                            if (pExpr.parentNode != null)
                            {
                                NodesToBeRewrited.Add(pExpr.parentNode);
                                breturn = true;
                            }
                        }
                    }
                }
            }
            return breturn;
        }

        /// <summary>
        /// Scans the source tokens from the expression's first token to its last for one the parser
        /// marked as a field.
        /// </summary>
        private bool isColumnInExpr7(gudusoft.gsqlparser.TLzCustomExpression ppExpr)
        {
            bool breturn = false;
            gudusoft.gsqlparser.TSourceToken startToken = ppExpr.StartToken;
            gudusoft.gsqlparser.TSourceToken endToken = ppExpr.EndToken;
            gudusoft.gsqlparser.TSourceTokenList tokens = startToken.Container;

            if ((startToken == null) || (endToken == null)) return breturn;
            if (tokens == null) return breturn;

            for (int i = startToken.posinlist; i <= endToken.posinlist; i++)
            {
                gudusoft.gsqlparser.TSourceToken token = tokens.get_SourceTokens(i);
                breturn = (token.DBObjType == gudusoft.gsqlparser.TDBObjType.ttObjField);
                if (breturn) break;
            }
            return breturn;
        }

        /// <summary>
        /// Drops or splits the NVL in the candidate comparison. The NVL operand is the left one
        /// when findNvlVisitor tagged it with DummyTag 3, otherwise the right one. Example:
        /// nvl(a.c,0) = 5 gives a UNION ALL of the query with a.c = 5 and a.c is not null and the
        /// query with 0 = 5 and a.c is null.
        /// </summary>
        private bool doRewriteSqlByRule6(gudusoft.gsqlparser.TSelectSqlStatement pSelect, gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            bool result = false;
            string sortClause = "";
            string notNullSql, nullSql;
            List<string> sqls = new List<string>();

            // ORDER BY is lifted off and appended to the whole UNION ALL, since it must apply to
            // the combined result rather than to each branch.
            if (pSelect.SortClauseText.Length > 0)
            {
                sortClause = pSelect.SortClauseText;
                pSelect.SortClauseText = " ";
            }

            gudusoft.gsqlparser.TLzCustomExpression LcLExpr, LcRExpr, LcNvlExpr;
            LcLExpr = pExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
            LcRExpr = pExpr.rexpr as gudusoft.gsqlparser.TLzCustomExpression;
            if ((LcLExpr.oper == gudusoft.gsqlparser.TLzOpType.tloFunc) && (LcLExpr.DummyTag == 3))
                LcNvlExpr = LcLExpr;
            else
                LcNvlExpr = LcRExpr;

            gudusoft.gsqlparser.TLz_FuncCall fc = LcNvlExpr.lexpr as gudusoft.gsqlparser.TLz_FuncCall;
            bool canDropNvl = false;
            if (fc.args.get_Items(0) is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression arg0 = fc.args.get_Items(0) as gudusoft.gsqlparser.TLzCustomExpression;
                if (arg0.oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
                {
                    gudusoft.gsqlparser.TLz_Attr attr = arg0.lexpr as gudusoft.gsqlparser.TLz_Attr;
                    if (attr.ColumnNameToken != null)
                    {
                        string owner = "";
                        string tableName = "";
                        if (attr.SchemaNameToken != null) owner = attr.SchemaNameToken.AsText;
                        if (attr.ObjectNameToken != null) tableName = attr.ObjectNameToken.AsText;
                        // The NVL can be dropped outright only when its first argument is a column
                        // for which CheckIsColumnNullTestFunction reports true.
                        canDropNvl = CheckIsColumnNullTestFunction(owner, tableName, attr.ColumnNameToken.AsText);
                    }
                }
            }

            if (canDropNvl)
            {
                LcNvlExpr.AsText = fc.ArgAsTextByIndex(0);
                pSelect.RawSqlText = pSelect.AsText;
                result = true;
            }
            else
            {
                // The NVL node is set to each argument in turn and the comparison text captured,
                // so notNullSql and nullSql hold the comparison with the first and the second
                // argument.
                LcNvlExpr.AsText = fc.ArgAsTextByIndex(0);
                notNullSql = pExpr.AsText;
                LcNvlExpr.AsText = fc.ArgAsTextByIndex(1);
                nullSql = pExpr.AsText;

                pExpr.AsText = notNullSql + " and " + fc.ArgAsTextByIndex(0) + " is not null";
                sqls.Add(pSelect.AsText);
                pExpr.AsText = nullSql + " and " + fc.ArgAsTextByIndex(0) + " is null";
                sqls.Add(pSelect.AsText);

                // notNullSql is reused to hold the joined branches.
                notNullSql = "";
                for (int i = 0; i < sqls.Count; i++)
                {
                    notNullSql += sqls[i];
                    if (i != sqls.Count - 1) notNullSql += " union all ";
                }
                if (sortClause.Length > 0) notNullSql = notNullSql + " order by " + sortClause;
                pSelect.RawSqlText = notNullSql;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// True for one fixed column name, ignoring case; owner and table name are not consulted.
        /// </summary>
        private bool CheckIsColumnNullTestFunction(string p_owner, string p_table_name, string p_column_name)
        {
            return "segment1".Equals(p_column_name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rule 6's visitor records the parent of a two-argument NVL whose arguments mention a
        /// column outside GROUP BY. It tags the call with DummyTag 3 so doRewriteSqlByRule6 can
        /// tell which side holds it. Function calls and ORs are not entered, so an NVL inside
        /// another function or below an OR is never a candidate.
        /// </summary>
        private bool findNvlVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool breturn = true;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloFunc)
                {
                    pExpr.IsVisitSubTree = false;
                    gudusoft.gsqlparser.TLz_FuncCall fc = pExpr.lexpr as gudusoft.gsqlparser.TLz_FuncCall;
                    if ("nvl".Equals(fc.FunctionName, StringComparison.OrdinalIgnoreCase))
                    {
                        bool isColumn1 = false;
                        bool isColumn2 = false;
                        if (fc.args.Count() != 2) return breturn;
                        if (fc.args.get_Items(0) is gudusoft.gsqlparser.TLzCustomExpression)
                        {
                            gudusoft.gsqlparser.TLzCustomExpression arg0 = fc.args.get_Items(0) as gudusoft.gsqlparser.TLzCustomExpression;
                            isColumn1 = isColumnInExpr(arg0);
                        }
                        if (fc.args.get_Items(1) is gudusoft.gsqlparser.TLzCustomExpression)
                        {
                            gudusoft.gsqlparser.TLzCustomExpression arg1 = fc.args.get_Items(1) as gudusoft.gsqlparser.TLzCustomExpression;
                            isColumn2 = isColumnInExpr(arg1);
                        }
                        if (isColumn1 || isColumn2)
                        {
                            if (pExpr.parentNode != null)
                            {
                                pExpr.DummyTag = 3;
                                NodesToBeRewrited.Add(pExpr.parentNode);
                            }
                        }
                    }
                }
                else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                {
                    pExpr.IsVisitSubTree = false;
                }
            }
            return breturn;
        }

        /// <summary>
        /// Works like isColumnInExpr7, but a field token also found in gCurrentSql's GROUP BY does
        /// not count; the first field token outside GROUP BY makes the result true. gCurrentSql
        /// must be a SELECT.
        /// </summary>
        private bool isColumnInExpr(gudusoft.gsqlparser.TLzCustomExpression ppExpr)
        {
            bool breturn = false;
            gudusoft.gsqlparser.TSourceToken startToken = ppExpr.StartToken;
            gudusoft.gsqlparser.TSourceToken endToken = ppExpr.EndToken;
            gudusoft.gsqlparser.TSourceTokenList tokens = startToken.Container;

            if ((startToken == null) || (endToken == null)) return breturn;
            if (tokens == null) return breturn;

            for (int i = startToken.posinlist; i <= endToken.posinlist; i++)
            {
                gudusoft.gsqlparser.TSourceToken token = tokens.get_SourceTokens(i);
                breturn = (token.DBObjType == gudusoft.gsqlparser.TDBObjType.ttObjField);
                if (breturn)
                {
                    breturn = !isColumnInGroupBy(token.AsText, ((gudusoft.gsqlparser.TSelectSqlStatement)gCurrentSql).GroupbyClause);
                    if (breturn) break;
                }
            }
            return breturn;
        }

        /// <summary>
        /// Replaces the OR candidate with each operand collected in NodesToBeRewrited2 and captures
        /// the leaf each time. Example: x = 1 and (a = 1 or b = 2) order by c gives the query with
        /// x = 1 and a = 1, then union all, then the query with x = 1 and b = 2, then order by c.
        /// </summary>
        private bool doRewriteSqlByRule5(gudusoft.gsqlparser.TSelectSqlStatement pSelect, gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            string sortClause = "";
            string unionSql;
            List<string> sqls = new List<string>();

            // ORDER BY is moved from each branch to the end, as in rule 6.
            if (pSelect.SortClauseText.Length > 0)
            {
                sortClause = pSelect.SortClauseText;
                pSelect.SortClauseText = " ";
            }

            for (int i = 0; i < NodesToBeRewrited2.Count; i++)
            {
                pExpr.IsParseAfterSetValue = false;
                pExpr.AsText = NodesToBeRewrited2[i].AsText;
                sqls.Add(pSelect.AsText);
            }

            unionSql = "";
            for (int i = 0; i < sqls.Count; i++)
            {
                unionSql += sqls[i];
                if (i != sqls.Count - 1) unionSql += " union all ";
            }
            if (sortClause.Length > 0) unionSql = unionSql + " order by " + sortClause;
            pSelect.RawSqlText = unionSql;
            return true;
        }

        /// <summary>
        /// Example: where a.x in (1,2,3) order by a.y becomes three copies with a.x = 1, a.x = 2
        /// and a.x = 3 joined by union all, followed by order by a.y. The whole IN predicate is
        /// replaced in each copy.
        /// </summary>
        private bool doRewriteSqlByRule4(gudusoft.gsqlparser.TSelectSqlStatement pSelect, gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            string sortClause = "";
            string exprText;
            List<string> sqls = new List<string>();

            if (pSelect.SortClauseText.Length > 0)
            {
                sortClause = pSelect.SortClauseText;
                pSelect.SortClauseText = " ";
            }

            gudusoft.gsqlparser.TLz_List valueList = new gudusoft.gsqlparser.TLz_List(null);
            // The right operand is a parenthesis whose lexpr is the comma list that
            // findInExprVisitor already checked.
            CommaExprToList(((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).lexpr as gudusoft.gsqlparser.TLzCustomExpression, valueList);
            exprText = pExpr.lexpr.AsText;
            for (int i = 0; i < valueList.Count(); i++)
            {
                pExpr.AsText = exprText + " = " + (valueList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression).AsText;
                sqls.Add(pSelect.AsText);
            }

            exprText = "";
            for (int i = 0; i < sqls.Count; i++)
            {
                exprText += sqls[i];
                if (i != sqls.Count - 1) exprText += " union all ";
            }
            if (sortClause.Length > 0) exprText = exprText + " order by " + sortClause;
            pSelect.RawSqlText = exprText;
            return true;
        }

        /// <summary>
        /// Rule 4's visitor keeps an IN whose right side is a parenthesised comma list of 2 to
        /// Case4_MaxListValue values, unless gCurrentSql has a GROUP BY naming the tested column.
        /// IN predicates and ORs are not entered, so an IN below an OR is never reached.
        /// </summary>
        private bool findInExprVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloIn)
                {
                    if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloParen)
                    {
                        gudusoft.gsqlparser.TLz_List valueList = new gudusoft.gsqlparser.TLz_List(null);
                        gudusoft.gsqlparser.TLzCustomExpression listExpr = ((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).lexpr as gudusoft.gsqlparser.TLzCustomExpression;
                        if (listExpr.oper == gudusoft.gsqlparser.TLzOpType.tloCommaList)
                        {
                            CommaExprToList(listExpr, valueList);
                            if ((valueList.Count() > 1) && (valueList.Count() <= Case4_MaxListValue))
                            {
                                if ((gCurrentSql is gudusoft.gsqlparser.TSelectSqlStatement) && (((gudusoft.gsqlparser.TSelectSqlStatement)gCurrentSql).GroupbyClause != null))
                                {
                                    if (!isColumnInGroupBy(pExpr.lexpr.AsText, ((gudusoft.gsqlparser.TSelectSqlStatement)gCurrentSql).GroupbyClause))
                                        NodesToBeRewrited.Add(pExpr);
                                }
                                else NodesToBeRewrited.Add(pExpr);
                            }
                        }
                    }
                    pExpr.IsVisitSubTree = false;
                }
                else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                {
                    pExpr.IsVisitSubTree = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the operands of an OR chain. ORs are descended, and every other expression is
        /// recorded whole and not entered. Example: a=1 or (b=2 and c=3) gives a=1 and (b=2 and
        /// c=3).
        /// </summary>
        private bool findSubExprInOrExprVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool breturn = true;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                {
                    pExpr.IsVisitSubTree = true;
                }
                else
                {
                    NodesToBeRewrited2.Add(pExpr);
                    pExpr.IsVisitSubTree = false;
                }
            }
            return breturn;
        }

        /// <summary>
        /// Rule 5's visitor descends through AND and through parentheses that do not directly wrap
        /// an OR. A parenthesised OR or a bare OR is recorded and not entered, and any other
        /// expression stops the descent.
        /// </summary>
        private bool findOrExprVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool breturn = true;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloAnd)
                {
                    pExpr.IsVisitSubTree = true;
                }
                else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloParen)
                {
                    if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                    {
                        NodesToBeRewrited.Add(pExpr);
                        pExpr.IsVisitSubTree = false;
                    }
                    else pExpr.IsVisitSubTree = true;
                }
                else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                {
                    NodesToBeRewrited.Add(pExpr);
                    pExpr.IsVisitSubTree = false;
                }
                else
                {
                    breturn = true;
                    pExpr.IsVisitSubTree = false;
                }
            }
            return breturn;
        }

        /// <summary>
        /// Exact, case-sensitive match of pColumnName against field tokens between the GROUP BY's
        /// first and last token; a null GROUP BY gives false.
        /// </summary>
        private bool isColumnInGroupBy(string pColumnName, gudusoft.gsqlparser.TLzGroupBy pGroupBy)
        {
            bool breturn = false;
            if (pGroupBy == null) return breturn;

            gudusoft.gsqlparser.TSourceToken startToken = pGroupBy.StartToken;
            gudusoft.gsqlparser.TSourceToken endToken = pGroupBy.EndToken;
            gudusoft.gsqlparser.TSourceTokenList tokens = startToken.Container;
            if (tokens == null) return breturn;

            for (int i = startToken.posinlist; i <= endToken.posinlist; i++)
            {
                gudusoft.gsqlparser.TSourceToken token = tokens.get_SourceTokens(i);
                if ((token.DBObjType == gudusoft.gsqlparser.TDBObjType.ttObjField) && pColumnName.Equals(token.AsText))
                {
                    breturn = true;
                    break;
                }
            }
            return breturn;
        }

        /// <summary>
        /// Scans the expression's tokens for an identifier spelled rownum in any case; a null
        /// expression gives false.
        /// </summary>
        private bool IsRowNumInExpr(gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            bool breturn = false;
            if (pExpr == null) return breturn;

            gudusoft.gsqlparser.TSourceToken startToken = pExpr.StartToken;
            gudusoft.gsqlparser.TSourceToken endToken = pExpr.EndToken;
            gudusoft.gsqlparser.TSourceTokenList tokens = startToken.Container;
            if ((startToken == null) || (endToken == null)) return breturn;
            if (tokens == null) return breturn;

            for (int i = startToken.posinlist; i <= endToken.posinlist; i++)
            {
                gudusoft.gsqlparser.TSourceToken token = tokens.get_SourceTokens(i);
                if (token.TokenType == gudusoft.gsqlparser.TTokenType.ttIdentifier)
                {
                    breturn = "rownum".Equals(token.AsText, StringComparison.OrdinalIgnoreCase);
                    if (breturn) break;
                }
            }
            return breturn;
        }

        /// <summary>
        /// Splits an outer join to an inline view into two UNION ALL branches. The first is the
        /// query with (+) removed, an inner join. The second covers the remaining tables, with the
        /// view's columns as NULL, kept where NOT EXISTS finds no matching view row. Example:
        /// select a.x, v.y from a, (select t.k, u.y from t, u where t.id = u.id) v where a.k =
        /// v.k(+) gives the inner join union all select a.x,null y from a where not exists (select
        /// 1 from t, u where t.id = u.id and a.k = t.k).
        /// </summary>
        private bool doRewriteSqlByRule3(gudusoft.gsqlparser.TSelectSqlStatement pSelect, TLzInlineViewOuterJoin pInlineViewOuterJoin)
        {
            gudusoft.gsqlparser.TSelectSqlStatement LcStmt, LcSubQuery;
            string sortClause;
            gudusoft.gsqlparser.TLzTable LcInlineView, LcTable;
            gudusoft.gsqlparser.TLzField LcField;
            string originalSql = "";
            string newSql = "";
            sortClause = "";
            string fieldText, subQueryText, joinCondition;
            string fieldList = "";
            string fromList = "";
            string whereText = "";

            LcInlineView = pInlineViewOuterJoin.InlineView;
            gAliasOfInlineView = LcInlineView.AliasClause.aliastext;
            NodesToBeRewrited3.Clear();
            // Removes the (+) of each outer join on this view, keeping it in PrevSourceCode, so
            // originalSql below is the inner-join form.
            pSelect.WhereClause.PreOrderTraverse(modifyOuterJoinExpr1Visitor);

            if (pSelect.SortClause != null)
            {
                sortClause = pSelect.SortClauseText;
                pSelect.SortClauseText = " ";
            }
            // Captured after ORDER BY was blanked, since the sort is reattached after the whole
            // UNION ALL.
            originalSql = pSelect.AsText;

            for (int i = 0; i < NodesToBeRewrited3.Count; i++)
            {
                gudusoft.gsqlparser.TLzCustomExpression outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited3[i];
                outerJoinExpr.opname.AsText = outerJoinExpr.opname.PrevSourceCode;
            }

            for (int i = 0; i < pSelect.Fields.Count(); i++)
            {
                fieldText = "";
                LcField = pSelect.Fields.get_Fields(i);
                if (LcField.FieldType == gudusoft.gsqlparser.TLzFieldType.tlfAttr)
                {
                    if (LcField.FieldAttr.ObjectNameToken != null)
                    {
                        if (LcField.FieldAttr.ObjectNameToken.AsText.Equals(LcInlineView.AliasClause.aliastext))
                        {
                            if (LcField.aliasclause != null) fieldText = "null " + LcField.aliasclause.aliastext;
                            else fieldText = "null " + LcField.FieldAttr.ColumnNameToken.AsText;
                        }
                    }
                }
                if (fieldText.Length == 0) fieldText = LcField.AsText;
                fieldList += fieldText;
                if (i != pSelect.Fields.Count() - 1) fieldList += ",";
            }
            newSql = "select " + fieldList;

            for (int i = 0; i < pSelect.JoinTables.Count(); i++)
            {
                string joinText = "";
                if (pSelect.JoinTables.get_Items(i).JoinTable != null)
                {
                    if (pSelect.JoinTables.get_Items(i).JoinTable == LcInlineView) continue;
                    joinText = pSelect.JoinTables.get_Items(i).AsText;
                }
                if (fromList.Length > 0) fromList += ",";
                fromList += joinText;
            }
            newSql = newSql + " from " + fromList;

            NodesToBeRewrited3.Clear();
            pSelect.WhereClause.PreOrderTraverse(modifyOuterJoinExpr2Visitor);
            whereText = pSelect.WhereClause.AsText;
            for (int i = 0; i < NodesToBeRewrited3.Count; i++)
            {
                ((gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited3[i]).IsParseAfterSetValue = false;
                NodesToBeRewrited3[i].AsText = "";
            }
            if (whereText.Trim().Length > 0) whereText += " and ";

            aliasList.Clear();
            for (int i = 0; i < pInlineViewOuterJoin.OuterJoinExprs.Count; i++)
            {
                if (((gudusoft.gsqlparser.TLzCustomExpression)pInlineViewOuterJoin.OuterJoinExprs[i].lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin)
                    ((gudusoft.gsqlparser.TLzCustomExpression)pInlineViewOuterJoin.OuterJoinExprs[i].rexpr).PreOrderTraverse(FindAliasVisitor);
                else
                    ((gudusoft.gsqlparser.TLzCustomExpression)pInlineViewOuterJoin.OuterJoinExprs[i].lexpr).PreOrderTraverse(FindAliasVisitor);
            }

            LcSubQuery = pInlineViewOuterJoin.InlineView.SubQuery as gudusoft.gsqlparser.TSelectSqlStatement;
            gTempStmts.Clear();
            findallstmts(LcSubQuery, true);
            for (int s = 0; s < gTempStmts.Count; s++)
            {
                LcStmt = gTempStmts[s] as gudusoft.gsqlparser.TSelectSqlStatement;
                for (int r = 0; r < aliasList.Count; r++)
                {
                    LcTable = GetTableInListByNameOrAlias(aliasList[r], LcStmt.Tables);
                    if (LcTable != null)
                    {
                        renameTableAliasByTable(LcStmt, LcTable, GenerateUniqueAlias(AliasPrefix, pSelect), false);
                    }
                }
                LcStmt.SelectClauseText = "1";
                if (LcStmt.GroupbyClause != null) LcStmt.GroupbyClauseText = " ";

                joinCondition = "";
                gTableList = LcStmt.Tables;
                gFieldList = LcStmt.Fields;
                for (int r = 0; r < pInlineViewOuterJoin.OuterJoinExprs.Count; r++)
                {
                    NodesToBeRewrited3.Clear();
                    gAliasOfInlineView = pInlineViewOuterJoin.InlineView.AliasClause.aliastext;
                    pInlineViewOuterJoin.OuterJoinExprs[r].PreOrderTraverse(modifyOuterJoinExpr3Visitor);
                    if (joinCondition.Trim().Length > 0) joinCondition += " and ";
                    joinCondition += pInlineViewOuterJoin.OuterJoinExprs[r].AsText;
                    for (int t = 0; t < NodesToBeRewrited3.Count; t++)
                    {
                        gudusoft.gsqlparser.TLz_Attr attr = (gudusoft.gsqlparser.TLz_Attr)NodesToBeRewrited3[t];
                        attr.relname.AsText = attr.relname.PrevSourceCode;
                    }
                }
                // An OR is bracketed, so the join condition holds for each of its operands.
                if ((LcStmt.WhereClause != null) && (LcStmt.WhereClause.oper == gudusoft.gsqlparser.TLzOpType.tloOr)) LcStmt.WhereClauseText = "(" + LcStmt.WhereClauseText + ")";
                if (LcStmt.WhereClauseText.Length > 0) LcStmt.WhereClauseText = LcStmt.WhereClauseText + " and ";
                LcStmt.WhereClauseText = LcStmt.WhereClauseText + joinCondition;
            }

            subQueryText = LcSubQuery.AsText;
            newSql = newSql + " where " + whereText + " not exists " + subQueryText;
            pSelect.RawSqlText = originalSql + " union all " + newSql;
            if (sortClause.Length > 0) pSelect.RawSqlText = pSelect.RawSqlText + " order by " + sortClause;
            return true;
        }

        private bool modifyOuterJoinExpr3Visitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            gudusoft.gsqlparser.TLzCustomExpression outerJoinExpr = null;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                bool isLeft = false;
                if ((pExpr.opname != null) && pExpr.opname.AsText.Equals("="))
                {
                    if ((pExpr.lexpr is gudusoft.gsqlparser.TLzCustomExpression) && (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin))
                    {
                        isLeft = true;
                        outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr;
                    }
                    if (!isLeft && (pExpr.rexpr is gudusoft.gsqlparser.TLzCustomExpression))
                    {
                        if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin)
                            outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr;
                    }
                    if (outerJoinExpr != null)
                    {
                        if (((gudusoft.gsqlparser.TLzCustomExpression)outerJoinExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
                        {
                            gudusoft.gsqlparser.TLz_Attr attr = ((gudusoft.gsqlparser.TLzCustomExpression)outerJoinExpr.lexpr).lexpr as gudusoft.gsqlparser.TLz_Attr;
                            if (gAliasOfInlineView.Equals(attr.Prefix))
                            {
                                attr.relname.PrevSourceCode = attr.relname.AsText;
                                NodesToBeRewrited3.Add(attr);
                                attr.relname.AsText = FindPrefixOfThisColumnName(findColumnPrefix(attr.lastname), attr.lastname, gTableList);
                                outerJoinExpr.opname.AsText = "";
                            }
                        }
                    }
                    pExpr.IsVisitSubTree = false;
                }
            }
            return true;
        }

        private string FindPrefixOfThisColumnName(string pColumnPrefix, string pColumnName, gudusoft.gsqlparser.TLzTableList pTableList)
        {
            string result = "";
            gudusoft.gsqlparser.TLzTable LcTable = TableListIncludeThisColumn(pColumnPrefix, pColumnName, pTableList);
            if (LcTable == null) return result;
            if (LcTable.AliasClause != null) result = LcTable.AliasClause.aliastext;
            else result = LcTable.TableName;
            return result;
        }

        private string findColumnPrefix(string pColumnName)
        {
            string result = "";
            for (int i = 0; i < gFieldList.Count(); i++)
            {
                gudusoft.gsqlparser.TLzField LcField = gFieldList.get_Fields(i);
                if (LcField.FieldType == gudusoft.gsqlparser.TLzFieldType.tlfAttr)
                {
                    gudusoft.gsqlparser.TLz_Attr attr = LcField.FieldAttr;
                    if ((attr.ObjectNameToken != null) && pColumnName.Equals(attr.ColumnNameToken.AsText))
                    {
                        result = attr.ObjectNameToken.AsText;
                        break;
                    }
                }
            }
            return result;
        }

        private gudusoft.gsqlparser.TLzTable GetTableInListByNameOrAlias(string pName, gudusoft.gsqlparser.TLzTableList pTableList)
        {
            gudusoft.gsqlparser.TLzTable result = null;
            for (int i = 0; i < pTableList.Count(); i++)
            {
                gudusoft.gsqlparser.TLzTable LcTable = pTableList.get_Tables(i);
                if ((LcTable.AliasClause != null) && LcTable.AliasClause.aliastext.Equals(pName, StringComparison.OrdinalIgnoreCase))
                {
                    result = LcTable;
                    break;
                }
                if (LcTable.TableName.Equals(pName, StringComparison.OrdinalIgnoreCase))
                {
                    result = LcTable;
                    break;
                }
            }
            return result;
        }

        private bool FindAliasVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
                {
                    gudusoft.gsqlparser.TLz_Attr attr = pExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                    if (attr.ObjectNameToken != null)
                    {
                        if (aliasList.IndexOf(attr.ObjectNameToken.AsText) == -1) aliasList.Add(attr.ObjectNameToken.AsText);
                    }
                }
            }
            return true;
        }

        private bool modifyOuterJoinExpr2Visitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            gudusoft.gsqlparser.TLzCustomExpression outerJoinExpr = null;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                bool isLeft = false;
                if ((pExpr.opname != null) && pExpr.opname.AsText.Equals("="))
                {
                    if ((pExpr.lexpr is gudusoft.gsqlparser.TLzCustomExpression) && (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin))
                    {
                        isLeft = true;
                        outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr;
                    }
                    if (!isLeft && (pExpr.rexpr is gudusoft.gsqlparser.TLzCustomExpression))
                    {
                        if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin)
                            outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr;
                    }
                    if (outerJoinExpr != null)
                    {
                        if (((gudusoft.gsqlparser.TLzCustomExpression)outerJoinExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
                        {
                            gudusoft.gsqlparser.TLz_Attr attr = ((gudusoft.gsqlparser.TLzCustomExpression)outerJoinExpr.lexpr).lexpr as gudusoft.gsqlparser.TLz_Attr;
                            if (gAliasOfInlineView.Equals(attr.Prefix, StringComparison.OrdinalIgnoreCase))
                            {
                                NodesToBeRewrited3.Add(pExpr);
                                pExpr.OrigText = pExpr.AsText;
                                pExpr.AsText = " ";
                            }
                        }
                    }
                    pExpr.IsVisitSubTree = false;
                }
            }
            return true;
        }

        private bool modifyOuterJoinExpr1Visitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            gudusoft.gsqlparser.TLzCustomExpression outerJoinExpr = null;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                bool isLeft = false;
                if ((pExpr.opname != null) && pExpr.opname.AsText.Equals("="))
                {
                    if ((pExpr.lexpr is gudusoft.gsqlparser.TLzCustomExpression) && (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin))
                    {
                        isLeft = true;
                        outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr;
                    }
                    if (!isLeft && (pExpr.rexpr is gudusoft.gsqlparser.TLzCustomExpression))
                    {
                        if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin)
                            outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr;
                    }
                    if (outerJoinExpr != null)
                    {
                        if (((gudusoft.gsqlparser.TLzCustomExpression)outerJoinExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
                        {
                            gudusoft.gsqlparser.TLz_Attr attr = ((gudusoft.gsqlparser.TLzCustomExpression)outerJoinExpr.lexpr).lexpr as gudusoft.gsqlparser.TLz_Attr;
                            if (gAliasOfInlineView.Equals(attr.Prefix))
                            {
                                NodesToBeRewrited3.Add(outerJoinExpr);
                                outerJoinExpr.opname.PrevSourceCode = outerJoinExpr.opname.AsText;
                                outerJoinExpr.opname.AsText = "";
                            }
                        }
                    }
                    pExpr.IsVisitSubTree = false;
                }
            }
            return true;
        }

        private bool IsOuterJoinExprOfSubQuery(gudusoft.gsqlparser.TLzCustomExpression pExpr, gudusoft.gsqlparser.TLzTable pTable)
        {
            bool breturn = false;
            if (pTable.AliasClause == null) return breturn;

            gudusoft.gsqlparser.TLzCustomExpression outerJoinExpr = null;
            if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin) outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr;
            if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin) outerJoinExpr = (gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr;
            if (outerJoinExpr == null) return breturn;

            gudusoft.gsqlparser.TLzCustomExpression attrExpr = outerJoinExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
            if (attrExpr.oper != gudusoft.gsqlparser.TLzOpType.tloAttr) return breturn;

            gudusoft.gsqlparser.TLz_Attr attr = attrExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
            if (attr.ObjectNameToken != null)
            {
                if (attr.ObjectNameToken.AsText.Equals(pTable.AliasClause.aliastext, StringComparison.OrdinalIgnoreCase)) breturn = true;
            }
            return breturn;
        }

        private bool findOuterJoinExprVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                bool isAdded = false;
                if ((pExpr.opname != null) && pExpr.opname.AsText.Equals("="))
                {
                    if ((pExpr.lexpr is gudusoft.gsqlparser.TLzCustomExpression) && (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.lexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin))
                    {
                        isAdded = true;
                        NodesToBeRewrited2.Add(pExpr);
                    }
                    if (!isAdded && (pExpr.rexpr is gudusoft.gsqlparser.TLzCustomExpression))
                    {
                        if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloOuterJoin)
                        {
                            NodesToBeRewrited2.Add(pExpr);
                        }
                    }
                    pExpr.IsVisitSubTree = false;
                }
            }
            return true;
        }

        private bool doRewriteSqlByRule2(gudusoft.gsqlparser.TCustomSqlStatement pSelect, gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            bool result = false;
            if (pExpr.oper != gudusoft.gsqlparser.TLzOpType.tloExists) return result;
            gudusoft.gsqlparser.TSelectSqlStatement LcSubQuery = pExpr.rexpr as gudusoft.gsqlparser.TSelectSqlStatement;
            if (LcSubQuery.WhereClause == null) return result;
            NodesToBeRewrited2.Clear();
            LcSubQuery.WhereClause.PreOrderTraverse(findEqualExprVisitor);
            if (NodesToBeRewrited2.Count == 0) return result;

            gudusoft.gsqlparser.TLzCustomExpression lexpr, rexpr, expr;
            gudusoft.gsqlparser.TLz_Attr lattr, rattr;
            int index = 0;
            string columnlist = "", selectcolumnlist = "";
            string leftColumnName, rightColumnName;
            bool isNotExists;
            // Under NOT each correlation is left as an IS NOT NULL filter, as in rule 9, since NOT
            // IN returns no rows once the subquery gives a NULL.
            isNotExists = (pExpr.parentNode != null) && ((pExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression).oper == gudusoft.gsqlparser.TLzOpType.tloNot);

            for (int i = 0; i < NodesToBeRewrited2.Count; i++)
            {
                lexpr = ((gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited2[i]).lexpr as gudusoft.gsqlparser.TLzCustomExpression;
                rexpr = ((gudusoft.gsqlparser.TLzCustomExpression)NodesToBeRewrited2[i]).rexpr as gudusoft.gsqlparser.TLzCustomExpression;
                if ((lexpr == null) || (rexpr == null)) continue;
                if ((lexpr.oper != gudusoft.gsqlparser.TLzOpType.tloAttr) || (rexpr.oper != gudusoft.gsqlparser.TLzOpType.tloAttr)) continue;
                lattr = lexpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                rattr = rexpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                leftColumnName = "";
                rightColumnName = "";
                if (lattr.ObjectNameToken != null) leftColumnName = lattr.ObjectNameToken.AsText;
                if (rattr.ObjectNameToken != null) rightColumnName = rattr.ObjectNameToken.AsText;

                if ((leftColumnName.Length == 0) && (rightColumnName.Length == 0)) continue;

                // As in rule 9, one side must name an outer table and the other a subquery table.
                if ((FindTableNameOrAlias(leftColumnName, pSelect.Tables) != 0) && (FindTableNameOrAlias(rightColumnName, LcSubQuery.Tables) != 0))
                {
                    if (index > 0) columnlist += ",";
                    columnlist += lattr.AsText;
                    if (index > 0) selectcolumnlist += ",";
                    selectcolumnlist += rattr.AsText;
                    index++;
                    // The matched predicate is blanked in the subquery WHERE, or made its filter.
                    NodesToBeRewrited2[i].AsText = isNotExists ? rattr.AsText + " is not null" : " ";
                }
                else if ((FindTableNameOrAlias(rightColumnName, pSelect.Tables) != 0) && (FindTableNameOrAlias(leftColumnName, LcSubQuery.Tables) != 0))
                {
                    if (index > 0) columnlist += ",";
                    columnlist += rattr.AsText;
                    if (index > 0) selectcolumnlist += ",";
                    selectcolumnlist += lattr.AsText;
                    index++;
                    NodesToBeRewrited2[i].AsText = isNotExists ? lattr.AsText + " is not null" : " ";
                }
            }

            if (index > 0)
            {
                if (index > 1) columnlist = "(" + columnlist + ")";
                LcSubQuery.SelectClauseText = selectcolumnlist;

                isNotExists = false;
                if (pExpr.parentNode != null)
                {
                    expr = pExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;
                    if (expr.oper == gudusoft.gsqlparser.TLzOpType.tloNot)
                    {
                        expr.AsText = columnlist + " not in " + LcSubQuery.AsText;
                        isNotExists = true;
                    }
                }
                if (!isNotExists)
                {
                    pExpr.AsText = columnlist + " in " + LcSubQuery.AsText;
                }
                result = true;
            }
            return result;
        }

        private bool findEqualExprVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                if ((pExpr.opname != null) && pExpr.opname.AsText.Equals("="))
                {
                    NodesToBeRewrited2.Add(pExpr);
                    pExpr.IsVisitSubTree = false;
                }
            }
            return true;
        }

        private bool findExistsSubQueryVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool isSkipped;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression nExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;
                switch (nExpr.oper)
                {
                    case gudusoft.gsqlparser.TLzOpType.tloSubquery:
                        nExpr.IsVisitSubTree = false;
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloExists:
                        isSkipped = false;
                        gudusoft.gsqlparser.TLzCustomExpression parentExpr = null;
                        if (nExpr.parentNode != null)
                        {
                            parentExpr = nExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;
                            if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                            {
                                isSkipped = true;
                            }
                            else if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloNot)
                            {
                                if (parentExpr.parentNode != null)
                                {
                                    gudusoft.gsqlparser.TLzCustomExpression grandExpr = parentExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;
                                    if (grandExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                                    {
                                        isSkipped = true;
                                    }
                                }
                            }
                        }
                        if (!isSkipped)
                        {
                            gudusoft.gsqlparser.TSelectSqlStatement subQuery = nExpr.rexpr as gudusoft.gsqlparser.TSelectSqlStatement;
                            if ((subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stExcept) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stExceptAll) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stIntersect) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stMinus) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stUnion))
                                isSkipped = true;
                        }

                        if (!isSkipped)
                        {
                            if (parentExpr != null)
                            {
                                if (parentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloNot)
                                {
                                    inquerys.Add(parentExpr);
                                }
                            }
                            NodesToBeRewrited.Add(nExpr);
                        }
                        nExpr.IsVisitSubTree = false;
                        break;
                }
            }
            return true;
        }

        private string format(string sql, gudusoft.gsqlparser.TDbVendor vendor)
        {
            gudusoft.gsqlparser.TGSqlParser sqlparser = new gudusoft.gsqlparser.TGSqlParser(vendor);
            sqlparser.SqlText.Text = sql;
            if (sqlparser.PrettyPrint() == 0)
            {
                return sqlparser.FormattedSqlText.Text;
            }
            else
            {
                return sql;
            }
        }

        private bool doRewriteSqlByRule1(gudusoft.gsqlparser.TCustomSqlStatement pSql, gudusoft.gsqlparser.TLzCustomExpression pExpr)
        {
            bool result = false;
            if ((pExpr.oper != gudusoft.gsqlparser.TLzOpType.tloIn) && (pExpr.oper != gudusoft.gsqlparser.TLzOpType.tloNotIn) && (pExpr.oper != gudusoft.gsqlparser.TLzOpType.tloComparison)) return result;

            gudusoft.gsqlparser.TLzCustomExpression lexpr = pExpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression;
            gudusoft.gsqlparser.TSelectSqlStatement LcSubQuery = ((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).lexpr as gudusoft.gsqlparser.TSelectSqlStatement;
            string condition = "";
            string subCondition;

            if (lexpr.oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
            {
                if (!generateCondition(pSql, LcSubQuery, lexpr, LcSubQuery.Fields.get_Fields(0), out condition)) return result;
            }
            else if (lexpr.oper == gudusoft.gsqlparser.TLzOpType.tloList)
            {
                if (!generateCondition(pSql, LcSubQuery, lexpr, LcSubQuery.Fields.get_Fields(0), out condition)) return result;
            }
            else if (lexpr.oper == gudusoft.gsqlparser.TLzOpType.tloParen)
            {
                gudusoft.gsqlparser.TLz_List columnList = new gudusoft.gsqlparser.TLz_List(null);
                CommaExprToList(lexpr.lexpr as gudusoft.gsqlparser.TLzCustomExpression, columnList);
                for (int i = 0; i < columnList.Count(); i++)
                {
                    if (i == 0)
                    {
                        if (!generateCondition(pSql, LcSubQuery, columnList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression, LcSubQuery.Fields.get_Fields(i), out condition)) return result;
                    }
                    else
                    {
                        if (generateCondition(pSql, LcSubQuery, columnList.get_Items(i) as gudusoft.gsqlparser.TLzCustomExpression, LcSubQuery.Fields.get_Fields(i), out subCondition))
                            condition = condition + " and " + subCondition;
                        else
                            return result;
                    }
                }
            }

            LcSubQuery.SelectClauseText = "1";
            if (LcSubQuery.WhereClause != null)
            {
                // An OR is bracketed, so the correlation holds for each of its operands.
                if (LcSubQuery.WhereClause.oper == gudusoft.gsqlparser.TLzOpType.tloOr) LcSubQuery.WhereClauseText = "(" + LcSubQuery.WhereClauseText + ")";
                LcSubQuery.WhereClauseText = LcSubQuery.WhereClauseText + " and ";
            }
            LcSubQuery.WhereClauseText = LcSubQuery.WhereClauseText + condition;

            if ((pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloIn) || (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloComparison))
            {
                pExpr.AsText = " exists " + LcSubQuery.AsText;
            }
            else if (pExpr.oper == gudusoft.gsqlparser.TLzOpType.tloNotIn)
            {
                pExpr.AsText = " not exists " + LcSubQuery.AsText;
            }
            result = true;
            return result;
        }

        private void CommaExprToList(gudusoft.gsqlparser.TLzCustomExpression pCommaExpr, gudusoft.gsqlparser.TLz_List pList)
        {
            if (pCommaExpr.oper != gudusoft.gsqlparser.TLzOpType.tloCommaList) return;
            pList.Add(pCommaExpr.lexpr);
            if (pCommaExpr.rexpr is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression LcExpr = pCommaExpr.rexpr as gudusoft.gsqlparser.TLzCustomExpression;
                while (LcExpr.oper == gudusoft.gsqlparser.TLzOpType.tloCommaList)
                {
                    pList.Add(LcExpr.lexpr);
                    if (LcExpr.rexpr is gudusoft.gsqlparser.TLzCustomExpression) LcExpr = LcExpr.rexpr as gudusoft.gsqlparser.TLzCustomExpression;
                }
                if (LcExpr.oper != gudusoft.gsqlparser.TLzOpType.tloCommaList) pList.Add(LcExpr);
            }
        }

        private bool generateCondition(gudusoft.gsqlparser.TCustomSqlStatement pSql, gudusoft.gsqlparser.TSelectSqlStatement lcSubQuery, gudusoft.gsqlparser.TLzCustomExpression ppExpr, gudusoft.gsqlparser.TLzField ppField, out string pConditionStr)
        {
            bool result = false;
            pConditionStr = "";
            gudusoft.gsqlparser.TLzTable LcTable;

            if ((ppExpr.oper != gudusoft.gsqlparser.TLzOpType.tloAttr) && (ppExpr.oper != gudusoft.gsqlparser.TLzOpType.tloList)) return result;
            if (ppField.FieldType != gudusoft.gsqlparser.TLzFieldType.tlfAttr) return result;

            string leftText = "";
            if (ppExpr.oper == gudusoft.gsqlparser.TLzOpType.tloAttr)
            {
                gudusoft.gsqlparser.TLz_Attr attr = ppExpr.lexpr as gudusoft.gsqlparser.TLz_Attr;
                string tableAlias = "";
                LcTable = null;
                if (attr.ObjectNameToken == null)
                {
                    LcTable = TableListIncludeThisColumn("", attr.ColumnNameToken.AsText, pSql.Tables);
                    if (LcTable.AliasClause != null)
                    {
                        tableAlias = LcTable.AliasClause.aliastext;
                    }
                    else
                    {
                        tableAlias = LcTable.TableName;
                    }
                }
                else
                {
                    LcTable = TableListIncludeThisColumn(attr.ObjectNameToken.AsText, attr.ColumnNameToken.AsText, pSql.Tables);
                    tableAlias = attr.ObjectNameToken.AsText;
                }

                if (IsTableNameOrAliasInTableList(tableAlias, lcSubQuery.Tables))
                {
                    tableAlias = GenerateUniqueAlias(AliasPrefix, pSql);
                    renameTableAliasByTable(pSql, LcTable, tableAlias, false);
                }

                if (attr.ObjectNameToken != null)
                {
                    leftText = attr.AsText;
                }
                else
                {
                    leftText = tableAlias + "." + attr.AsText;
                }
            }
            else if (ppExpr.oper == gudusoft.gsqlparser.TLzOpType.tloList)
            {
                leftText = ppExpr.AsText;
            }

            string fieldPrefix = "";
            if (ppField.FieldType == gudusoft.gsqlparser.TLzFieldType.tlfAttr)
            {
                gudusoft.gsqlparser.TLz_Attr fieldAttr = ppField.FieldAttr;
                if (fieldAttr.ObjectNameToken == null)
                {
                    LcTable = TableListIncludeThisColumn("", fieldAttr.ColumnNameToken.AsText, lcSubQuery.Tables);
                    if (LcTable.AliasClause != null)
                    {
                        fieldPrefix = LcTable.AliasClause.aliastext;
                    }
                    else if (LcTable.TableType == gudusoft.gsqlparser.TLzTableType.tltObject)
                    {
                        fieldPrefix = LcTable.AsText;
                    }
                    else if (LcTable.TableType == gudusoft.gsqlparser.TLzTableType.tltSubQuery)
                    {
                        fieldPrefix = GenerateUniqueAlias(AliasPrefix, pSql);
                        LcTable.TableAlias = fieldPrefix;
                    }
                }
            }

            string rightText = "";
            if (fieldPrefix.Length > 0)
            {
                rightText = fieldPrefix + "." + ppField.AsText;
            }
            else
            {
                rightText = ppField.AsText;
            }
            pConditionStr = leftText + " = " + rightText;
            result = true;
            return result;
        }

        private void renameTableAliasByTable(gudusoft.gsqlparser.TCustomSqlStatement pSql, gudusoft.gsqlparser.TLzTable pTable, string pNewAlias, bool pIsPrefixAliasIfNotAlready)
        {
            renameTableAliasByName(pSql, pTable.TableName, pTable.TableAlias, pNewAlias, pIsPrefixAliasIfNotAlready);
        }

        private void DoRenameTableAlias(gudusoft.gsqlparser.TCustomSqlStatement pTopSql, gudusoft.gsqlparser.TCustomSqlStatement pCurrentSql, string pTableName, string pOldAlias, string pNewAlias, bool pIsPrefixAliasIfNotAlready)
        {
            TLzRenameTableAliasVisitor visitor = new TLzRenameTableAliasVisitor(pCurrentSql);
            visitor.CurrentSql = pCurrentSql;
            visitor.TopSql = pTopSql;
            visitor.TableName = pTableName;
            visitor.OldAlias = pOldAlias;
            visitor.NewAlias = pNewAlias;
            visitor.IsPrefixAliasIfNotAlready = pIsPrefixAliasIfNotAlready;
            visitor.go();

            for (int i = 0; i < pCurrentSql.ChildNodes.Count(); i++)
            {
                if (pCurrentSql.ChildNodes.get_Items(i) is gudusoft.gsqlparser.TSelectSqlStatement)
                {
                    DoRenameTableAlias(pTopSql, pCurrentSql.ChildNodes.get_Items(i) as gudusoft.gsqlparser.TSelectSqlStatement, pTableName, pOldAlias, pNewAlias, pIsPrefixAliasIfNotAlready);
                }
            }
        }

        private void renameTableAliasByName(gudusoft.gsqlparser.TCustomSqlStatement pSql, string pTableName, string pOldAlias, string pNewAlias, bool pIsPrefixAliasIfNotAlready)
        {
            gudusoft.gsqlparser.TLzTable LcTable = null;
            for (int i = 0; i < pSql.Tables.Count(); i++)
            {
                if (pTableName.Equals(pSql.Tables.get_Tables(i).TableName))
                {
                    if (pOldAlias.Length == 0)
                    {
                        LcTable = pSql.Tables.get_Tables(i);
                        break;
                    }
                    if (pSql.Tables.get_Tables(i).AliasClause == null) continue;
                    if (pSql.Tables.get_Tables(i).AliasClause.aliastext.Equals(pOldAlias))
                    {
                        LcTable = pSql.Tables.get_Tables(i);
                        break;
                    }
                }
            }

            if (LcTable == null) return;
            DoRenameTableAlias(pSql, pSql, pTableName, pOldAlias, pNewAlias, pIsPrefixAliasIfNotAlready);
            if (LcTable.AliasClause != null) LcTable.AliasClause.AliasToken.AsText = pNewAlias;
            LcTable.TableAlias = pNewAlias;
        }

        private string GenerateUniqueAlias(string pOldAlias, gudusoft.gsqlparser.TCustomSqlStatement pSql)
        {
            string result = "";
            for (int i = 1; i < 1000; i++)
            {
                result = pOldAlias + string.Format("{0:D3}", i);
                if (IsUniqueTableAlias(result, pSql)) break;
            }
            return result;
        }

        private bool IsUniqueTableAlias(string ppAlias, gudusoft.gsqlparser.TCustomSqlStatement ppSql)
        {
            gudusoft.gsqlparser.TLzTableList tables = ppSql.Tables;
            bool found = false;
            for (int i = 0; i < tables.Count(); i++)
            {
                found = ppAlias.Equals(tables.get_Tables(i).TableName, StringComparison.OrdinalIgnoreCase);
                if (!found && (tables.get_Tables(i).AliasClause != null))
                {
                    found = ppAlias.Equals(tables.get_Tables(i).AliasClause.aliastext, StringComparison.OrdinalIgnoreCase);
                }
                if (found) break;
            }

            if (!found)
            {
                for (int i = 0; i < ppSql.ChildNodes.Count(); i++)
                {
                    if (ppSql.ChildNodes.get_Items(i) is gudusoft.gsqlparser.TSelectSqlStatement)
                    {
                        found = !IsUniqueTableAlias(ppAlias, ppSql.ChildNodes.get_Items(i) as gudusoft.gsqlparser.TSelectSqlStatement);
                    }
                    if (found) break;
                }
            }
            return !found;
        }

        public static bool IsTableNameOrAliasInTableList(string pName, gudusoft.gsqlparser.TLzTableList pTables)
        {
            return !(FindTableNameOrAlias(pName, pTables) == 0);
        }

        public static int FindTableNameOrAlias(string pName, gudusoft.gsqlparser.TLzTableList pTableList)
        {
            int result = 0;
            for (int i = 0; i < pTableList.Count(); i++)
            {
                gudusoft.gsqlparser.TLzTable LcTable = pTableList.get_Tables(i);
                if ((LcTable.AliasClause != null) && LcTable.AliasClause.aliastext.Equals(pName, StringComparison.OrdinalIgnoreCase))
                {
                    result = 1;
                    break;
                }
                if (LcTable.TableName.Equals(pName, StringComparison.OrdinalIgnoreCase))
                {
                    result = 2;
                    break;
                }
            }
            return result;
        }

        private gudusoft.gsqlparser.TLzTable TableListIncludeThisColumn(string pColumnPrefix, string pColumnText, gudusoft.gsqlparser.TLzTableList pTableList)
        {
            gudusoft.gsqlparser.TLzTable result = null;
            for (int i = 0; i < pTableList.Count(); i++)
            {
                result = TableIncludeThisColumn(pColumnPrefix, pColumnText, pTableList.get_Tables(i));
                if (result != null) break;
            }
            return result;
        }

        /// <summary>
        /// An alias match is tried first. Otherwise IsColumnOfTable decides, which accepts any
        /// table when the prefix is empty.
        /// </summary>
        private gudusoft.gsqlparser.TLzTable TableIncludeThisColumn(string pColumnPrefix, string pColumnText, gudusoft.gsqlparser.TLzTable pTable)
        {
            gudusoft.gsqlparser.TLzTable result = null;
            if (pTable.AliasClause != null)
            {
                if (pColumnPrefix.Equals(pTable.AliasClause.aliastext, StringComparison.OrdinalIgnoreCase))
                {
                    result = pTable;
                }
                if (result == null)
                {
                    if (IsColumnOfTable(pColumnPrefix, pTable.TableOwner, pTable.TableName, pColumnText))
                    {
                        result = pTable;
                    }
                }
            }
            else
            {
                if (IsColumnOfTable(pColumnPrefix, pTable.TableOwner, pTable.TableName, pColumnText))
                {
                    result = pTable;
                }
            }
            return result;
        }

        /// <summary>
        /// Collects "=", IN and NOT IN predicates against subqueries. It skips those ORed with an
        /// IS [NOT] NULL and subqueries built from set operators.
        /// </summary>
        private bool findInSubQueryVisitor(gudusoft.gsqlparser.TLz_Node pnode, bool pIsLeafNode)
        {
            bool breturn = true;
            if (pnode is gudusoft.gsqlparser.TLzCustomExpression)
            {
                gudusoft.gsqlparser.TLzCustomExpression pExpr = pnode as gudusoft.gsqlparser.TLzCustomExpression;

                switch (pExpr.oper)
                {
                    case gudusoft.gsqlparser.TLzOpType.tloSubquery:
                        pExpr.IsVisitSubTree = false;
                        break;
                    case gudusoft.gsqlparser.TLzOpType.tloComparison:
                    case gudusoft.gsqlparser.TLzOpType.tloIn:
                    case gudusoft.gsqlparser.TLzOpType.tloNotIn:
                        if (((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).oper == gudusoft.gsqlparser.TLzOpType.tloSubquery
                            && ((pExpr.oper != gudusoft.gsqlparser.TLzOpType.tloComparison) || pExpr.opname.AsText.Equals("=")))
                        {
                            bool isSkipped = false;
                            if (pExpr.parentNode != null)
                            {
                                gudusoft.gsqlparser.TLzCustomExpression nParentExpr = pExpr.parentNode as gudusoft.gsqlparser.TLzCustomExpression;

                                if (nParentExpr.oper == gudusoft.gsqlparser.TLzOpType.tloOr)
                                {
                                    gudusoft.gsqlparser.TLzCustomExpression lexpr = (gudusoft.gsqlparser.TLzCustomExpression)nParentExpr.lexpr;
                                    gudusoft.gsqlparser.TLzCustomExpression rexpr = (gudusoft.gsqlparser.TLzCustomExpression)nParentExpr.rexpr;
                                    if ((lexpr.oper == gudusoft.gsqlparser.TLzOpType.tloIsNull) || (lexpr.oper == gudusoft.gsqlparser.TLzOpType.tloIsNotNull) || (rexpr.oper == gudusoft.gsqlparser.TLzOpType.tloIsNull) || (rexpr.oper == gudusoft.gsqlparser.TLzOpType.tloIsNotNull))
                                    {
                                        isSkipped = true;
                                    }
                                }
                            }
                            if (!isSkipped)
                            {
                                gudusoft.gsqlparser.TSelectSqlStatement subQuery = ((gudusoft.gsqlparser.TLzCustomExpression)pExpr.rexpr).lexpr as gudusoft.gsqlparser.TSelectSqlStatement;
                                if ((subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stExcept) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stExceptAll) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stIntersect) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stMinus) || (subQuery.SelectSetType == gudusoft.gsqlparser.TSelectSetType.stUnion))
                                {
                                    isSkipped = true;
                                }
                            }
                            if (!isSkipped)
                            {
                                NodesToBeRewrited.Add(pExpr);
                            }
                            pExpr.IsVisitSubTree = false;
                        }
                        break;
                }
            }
            return breturn;
        }

        private void findallstmts(gudusoft.gsqlparser.TSelectSqlStatement select, bool isTemp)
        {
            if (select.SelectSetType != gudusoft.gsqlparser.TSelectSetType.stNone)
            {
                findallstmts(select.LeftStmt, isTemp);
                findallstmts(select.RightStmt, isTemp);
            }
            else
            {
                if (isTemp)
                {
                    gTempStmts.Add(select);
                }
                else
                {
                    gStmts.Add(select);
                }
            }
        }
        #endregion       
        void resetResult()
        {
            results.Clear();
            hintMessage = null;
            gStmts.Clear();
            gTempStmts.Clear();
        }
    }
}
