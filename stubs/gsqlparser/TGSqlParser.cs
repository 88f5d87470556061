// Stand-in for the SQL parser library that the program uses (namespace gudusoft.gsqlparser),
// written from the program's calls: the parser of the Oracle SQL that the program rewrites.
using System;
using System.Collections.Generic;

namespace gudusoft.gsqlparser
{
    public class TSqlText
    {
        public string Text = "";
    }

    public class TSqlStatementList : TLzItemList<TCustomSqlStatement>
    {
        public TCustomSqlStatement get_Statements(int i) { return items[i]; }
    }

    class TSyntaxError : Exception
    {
        public TSyntaxError(string pMessage) : base(pMessage) { }
    }

    public class TGSqlParser
    {
        public TSqlText SqlText = new TSqlText();
        public TSqlText FormattedSqlText = new TSqlText();
        public TSqlStatementList SqlStatements = new TSqlStatementList();
        public string ErrorMessages = "";
        /// <summary>
        /// The vendor is only copied onto each node's DBVendor in Make, so every vendor gets the
        /// same grammar in this stub, unlike the library, whose parser follows the dialect of the
        /// vendor it is given.
        /// </summary>
        readonly TDbVendor vendor;
        TSourceTokenList tokens;
        List<TSourceToken> sig;
        int cur;
        TCustomSqlStatement curStmt;
        TLzOwnerLocation curLocation;

        public TGSqlParser(TDbVendor pDBVendor)
        {
            vendor = pDBVendor;
        }

        /// <summary>
        /// Parses the statements of SqlText, split by ";". Returns 0, or the number of errors with
        /// ErrorMessages naming the bad token and its place.
        /// </summary>
        public int Parse()
        {
            SqlStatements = new TSqlStatementList();
            ErrorMessages = "";
            tokens = TSourceTokenList.Tokenize(SqlText.Text ?? "");
            sig = new List<TSourceToken>();
            for (int i = 0; i < tokens.Count(); i++)
            {
                if (tokens.get_SourceTokens(i).IsSignificant) sig.Add(tokens.get_SourceTokens(i));
            }
            cur = 0;
            try
            {
                while (cur < sig.Count)
                {
                    if (Accept(";")) continue;
                    curStmt = null;
                    curLocation = TLzOwnerLocation.tloNone;
                    // Only SELECT (or a parenthesised query), INSERT, UPDATE and DELETE are parsed
                    // here; any other statement, such as CREATE TABLE, gives a syntax error in
                    // this stub, while the library parses many more kinds of statement.
                    if (IsKw("select") || IsKw("(")) SqlStatements.Add(ParseQuery());
                    else if (IsKw("insert")) SqlStatements.Add(ParseInsert());
                    else if (IsKw("update")) SqlStatements.Add(ParseUpdate());
                    else if (IsKw("delete")) SqlStatements.Add(ParseDelete());
                    else throw Error();
                    if (cur < sig.Count && !IsKw(";")) throw Error();
                }
            }
            catch (TSyntaxError e)
            {
                ErrorMessages = e.Message;
                return 1;
            }
            return 0;
        }

        public int PrettyPrint()
        {
            int ret = Parse();
            if (ret == 0) FormattedSqlText.Text = tokens.Layout();
            return ret;
        }

        #region tokens
        TSourceToken Peek(int k = 0)
        {
            return cur + k < sig.Count ? sig[cur + k] : null;
        }

        bool IsKw(string pText, int k = 0)
        {
            return Peek(k) != null && Peek(k).Is(pText);
        }

        bool IsIdent(int k = 0)
        {
            return Peek(k) != null && Peek(k).TokenType == TTokenType.ttIdentifier;
        }

        TSourceToken Last
        {
            get { return sig[cur - 1]; }
        }

        bool Accept(string pText)
        {
            if (!IsKw(pText)) return false;
            cur++;
            return true;
        }

        TSourceToken Expect(string pText)
        {
            if (!IsKw(pText)) throw Error();
            return sig[cur++];
        }

        TSourceToken ExpectIdent()
        {
            if (!IsIdent()) throw Error();
            return sig[cur++];
        }

        TSyntaxError Error()
        {
            TSourceToken t = Peek();
            if (t == null) return new TSyntaxError("syntax error: unexpected end of text");
            return new TSyntaxError(string.Format("syntax error near \"{0}\" (line {1}, column {2})", t.AsText, t.LineNo, t.ColumnNo));
        }
        #endregion

        #region nodes
        T Make<T>(T pNode, TSourceToken pStart, TSourceToken pEnd, params TLz_Node[] pParts) where T : TLz_Node
        {
            pNode.StartToken = pStart;
            pNode.EndToken = pEnd;
            pNode.DBVendor = vendor;
            foreach (TLz_Node part in pParts)
            {
                if (part != null) pNode.Parts.Add(part);
            }
            return pNode;
        }

        TLzCustomExpression Expr(TLzOpType pOper, TSourceToken pStart, TSourceToken pEnd, TLz_Node pLeft, TSourceToken pOpName, TLz_Node pRight)
        {
            TLzCustomExpression e = Make(new TLzCustomExpression { oper = pOper, lexpr = pLeft, rexpr = pRight, opname = pOpName }, pStart, pEnd, pLeft, pRight);
            if ((pLeft is TLzCustomExpression) && !(pLeft is TCustomSqlStatement)) pLeft.parentNode = e;
            if ((pRight is TLzCustomExpression) && !(pRight is TCustomSqlStatement)) pRight.parentNode = e;
            return e;
        }

        /// <summary>A list of two or more items nests to the right: a, (b, c).</summary>
        TLzCustomExpression CommaList(List<TLzCustomExpression> pItems)
        {
            TLzCustomExpression e = pItems[pItems.Count - 1];
            for (int i = pItems.Count - 2; i >= 0; i--) e = Expr(TLzOpType.tloCommaList, pItems[i].StartToken, e.EndToken, pItems[i], null, e);
            return e;
        }

        void Adopt(TCustomSqlStatement pOwner, TCustomSqlStatement pChild, TLzOwnerLocation pLocation)
        {
            if (pOwner == null) return;
            pChild.OwnerStmt = pOwner;
            pChild.parentNode = pOwner;
            pChild.Location = pLocation;
            pOwner.ChildNodes.Add(pChild);
        }

        TLzClause Clause(TSourceToken pKeyword, TLz_Node pBody)
        {
            return Make(new TLzClause { Body = pBody }, pKeyword, pBody.EndToken, pBody);
        }

        /// <summary>
        /// Starts statement s at its keyword: its nested statements belong to it, and its hint
        /// slot follows the keyword.
        /// </summary>
        TSourceToken Begin(TCustomSqlStatement s, string pKeyword)
        {
            curStmt = s;
            TSourceToken kw = Expect(pKeyword);
            s.hint = HintSlot(kw);
            return kw;
        }

        TLzHintSlot HintSlot(TSourceToken pKeyword)
        {
            TLzHintSlot slot = new TLzHintSlot { Anchor = pKeyword };
            for (int i = pKeyword.posinlist + 1; i < tokens.Count(); i++)
            {
                TSourceToken t = tokens.get_SourceTokens(i);
                if (t.TokenType == TTokenType.ttWhiteSpace) continue;
                if (t.TokenType == TTokenType.ttComment && t.AsText.StartsWith("/*+")) Make(slot, t, t);
                break;
            }
            return slot;
        }

        TLzClause WhereClause(TCustomSqlStatement s)
        {
            curLocation = TLzOwnerLocation.tloWhere;
            if (!IsKw("where")) return new TLzClause { Keyword = "where", Anchor = Last };
            TSourceToken kw = Expect("where");
            s.WhereClause = ParseExpr();
            return Clause(kw, s.WhereClause);
        }
        #endregion

        #region statements
        TSelectSqlStatement ParseQuery()
        {
            TSelectSqlStatement left = ParseQueryTerm();
            while (IsKw("union") || IsKw("intersect") || IsKw("minus") || IsKw("except"))
            {
                TSourceToken op = sig[cur++];
                bool all = Accept("all");
                TSelectSqlStatement right = ParseQueryTerm();
                TSelectSqlStatement s = Make(new TSelectSqlStatement(), left.StartToken, right.EndToken, left, right);
                s.SelectSetType = op.Is("union") ? (all ? TSelectSetType.stUnionAll : TSelectSetType.stUnion)
                    : op.Is("except") ? (all ? TSelectSetType.stExceptAll : TSelectSetType.stExcept)
                    : op.Is("minus") ? TSelectSetType.stMinus : TSelectSetType.stIntersect;
                s.LeftStmt = left;
                s.RightStmt = right;
                Adopt(s, left, TLzOwnerLocation.tloNone);
                Adopt(s, right, TLzOwnerLocation.tloNone);
                left = s;
            }
            if (IsKw("order"))
            {
                TSourceToken kw = Expect("order");
                Expect("by");
                left.OrderByClause = ParseOrderBy();
                left.orderbyClause = Clause(kw, left.OrderByClause);
                left.Parts.Add(left.orderbyClause);
                left.EndToken = Last;
            }
            return left;
        }

        TSelectSqlStatement ParseQueryTerm()
        {
            if (!IsKw("(")) return ParseSelect();
            TSourceToken open = Expect("(");
            TSelectSqlStatement q = ParseQuery();
            q.EndToken = Expect(")");
            q.StartToken = open;
            return q;
        }

        /// <summary>A subquery in parentheses; its span includes them.</summary>
        TSelectSqlStatement ParseSubquery(TLzOwnerLocation pLocation)
        {
            TSelectSqlStatement q = ParseQueryTerm();
            Adopt(curStmt, q, pLocation);
            return q;
        }

        TSelectSqlStatement ParseSelect()
        {
            TSelectSqlStatement s = new TSelectSqlStatement();
            TCustomSqlStatement saveStmt = curStmt;
            TLzOwnerLocation saveLocation = curLocation;
            TSourceToken kw = Begin(s, "select");
            curLocation = TLzOwnerLocation.tloNone;
            if (!Accept("distinct") && !Accept("unique")) Accept("all");
            List<TLz_Node> fields = new List<TLz_Node>();
            TSourceToken start = Peek();
            do
            {
                TLzField f = ParseField();
                s.Fields.Add(f);
                fields.Add(f);
            } while (Accept(","));
            s.selectList = Make(new TLz_Node(), start, Last, fields.ToArray());
            if (IsKw("from"))
            {
                TSourceToken from = Expect("from");
                curLocation = TLzOwnerLocation.tloTable;
                s.fromClause = Clause(from, ParseFromList(s));
            }
            s.whereClause = WhereClause(s);
            curLocation = TLzOwnerLocation.tloNone;
            TLzClause having = null;
            if (IsKw("group"))
            {
                TSourceToken group = Expect("group");
                Expect("by");
                s.GroupbyClause = ParseGroupBy();
                s.groupbyClause = Clause(group, s.GroupbyClause);
            }
            if (IsKw("having"))
            {
                TSourceToken kwHaving = Expect("having");
                having = Clause(kwHaving, ParseExpr());
            }
            Make(s, kw, Last, s.hint, s.selectList, s.fromClause, s.whereClause, s.groupbyClause, having);
            curStmt = saveStmt;
            curLocation = saveLocation;
            return s;
        }

        TLzField ParseField()
        {
            TSourceToken start = Peek();
            if (IsKw("*") || (IsIdent() && IsKw(".", 1) && (IsKw("*", 2) || (IsIdent(2) && IsKw(".", 3) && IsKw("*", 4)))))
            {
                while (!Accept("*")) cur++;
                return Make(new TLzField { FieldType = TLzFieldType.tlfStar }, start, Last);
            }
            TLzCustomExpression e = ParseExpr();
            TLzField f = new TLzField { FieldExpr = e, FieldType = e.oper == TLzOpType.tloAttr ? TLzFieldType.tlfAttr : TLzFieldType.tlfExpr };
            f.FieldAttr = e.lexpr as TLz_Attr;
            f.aliasclause = ParseAlias();
            return Make(f, start, Last, e);
        }

        TLzAliasClause ParseAlias()
        {
            if (Accept("as")) return new TLzAliasClause { AliasToken = ExpectIdent() };
            if (IsIdent()) return new TLzAliasClause { AliasToken = ExpectIdent() };
            return null;
        }

        TLz_Node ParseFromList(TCustomSqlStatement s)
        {
            List<TLz_Node> items = new List<TLz_Node>();
            TSourceToken start = Peek();
            do
            {
                TLzJoin j = new TLzJoin();
                TSourceToken joinStart = Peek();
                j.JoinTable = ParseTable(s);
                List<TLz_Node> parts = new List<TLz_Node> { j.JoinTable };
                while (IsKw("join") || IsKw("inner") || IsKw("left") || IsKw("right") || IsKw("full") || IsKw("cross"))
                {
                    while (Accept("inner") || Accept("left") || Accept("right") || Accept("full") || Accept("outer") || Accept("cross")) { }
                    Expect("join");
                    TLzJoinItem item = new TLzJoinItem { JoinTable = ParseTable(s) };
                    parts.Add(item.JoinTable);
                    if (Accept("on"))
                    {
                        curLocation = TLzOwnerLocation.tloNone;
                        item.OnCondition = ParseExpr();
                        curLocation = TLzOwnerLocation.tloTable;
                        parts.Add(item.OnCondition);
                    }
                    j.JoinItems.Add(item);
                }
                s.JoinTables.Add(Make(j, joinStart, Last, parts.ToArray()));
                items.Add(j);
            } while (Accept(","));
            return Make(new TLz_Node(), start, Last, items.ToArray());
        }

        TLzTable ParseTable(TCustomSqlStatement s)
        {
            TSourceToken start = Peek();
            TLzTable t = new TLzTable();
            TLz_Node part;
            if (IsKw("("))
            {
                t.TableType = TLzTableType.tltSubQuery;
                t.SubQuery = ParseSubquery(TLzOwnerLocation.tloTable);
                part = t.SubQuery;
            }
            else
            {
                t.TableType = TLzTableType.tltObject;
                TSourceToken name = ExpectIdent();
                while (Accept("."))
                {
                    t.TableOwner = name.AsText;
                    name = ExpectIdent();
                }
                t.TableName = name.AsText;
                t.TableAttr = Make(new TLz_Node(), start, name);
                part = t.TableAttr;
            }
            t.AliasClause = ParseAlias();
            s.Tables.Add(t);
            return Make(t, start, Last, part);
        }

        TLzGroupBy ParseGroupBy()
        {
            TLzGroupBy g = new TLzGroupBy();
            List<TLzCustomExpression> items = new List<TLzCustomExpression>();
            do
            {
                TLzCustomExpression e = ParseExpr();
                items.Add(e);
                g.ChildNodes.Add(Make(new TLzGroupByItem { ItemType = e.oper == TLzOpType.tloAttr ? TLzGroupByItemType.tlbgiAttr : TLzGroupByItemType.tlbgiExpr, attr = e.lexpr as TLz_Attr, content = e }, e.StartToken, e.EndToken));
            } while (Accept(","));
            g.content = CommaList(items);
            return Make(g, items[0].StartToken, Last, g.content);
        }

        TLzOrderBy ParseOrderBy()
        {
            TSourceToken start = Peek();
            List<TLzCustomExpression> items = new List<TLzCustomExpression>();
            do
            {
                items.Add(ParseExpr());
                if (!Accept("asc")) Accept("desc");
            } while (Accept(","));
            TLzOrderBy o = new TLzOrderBy { content = CommaList(items) };
            if (items.Count == 1 && o.content.oper == TLzOpType.tloAttr)
            {
                o.ItemType = TLzOrderByItemType.tlbAttr;
                o.attr = (TLz_Attr)o.content.lexpr;
            }
            else if (items.Count == 1 && o.content.oper == TLzOpType.tloFunc)
            {
                o.ItemType = TLzOrderByItemType.tlbFunction;
                o.funcExpr = (TLz_FuncCall)o.content.lexpr;
            }
            return Make(o, start, Last, o.content);
        }

        TInsertSqlStatement ParseInsert()
        {
            TInsertSqlStatement s = new TInsertSqlStatement();
            TSourceToken kw = Begin(s, "insert");
            Expect("into");
            List<TLz_Node> parts = new List<TLz_Node> { s.hint, ParseTable(s) };
            if (IsKw("(") && !IsKw("select", 1))
            {
                Expect("(");
                do ExpectIdent(); while (Accept(","));
                Expect(")");
            }
            if (Accept("values"))
            {
                Expect("(");
                do parts.Add(ParseExpr()); while (Accept(","));
                Expect(")");
            }
            else
            {
                s.subquery = ParseQuery();
                s.ValueType = TInsertValueType.ivtSelect;
                Adopt(s, s.subquery, TLzOwnerLocation.tloNone);
                parts.Add(s.subquery);
            }
            return Make(s, kw, Last, parts.ToArray());
        }

        TUpdateSqlStatement ParseUpdate()
        {
            TUpdateSqlStatement s = new TUpdateSqlStatement();
            TSourceToken kw = Begin(s, "update");
            List<TLz_Node> parts = new List<TLz_Node> { s.hint, ParseTable(s) };
            Expect("set");
            do parts.Add(ParseExpr()); while (Accept(","));
            s.whereClause = WhereClause(s);
            parts.Add(s.whereClause);
            return Make(s, kw, Last, parts.ToArray());
        }

        TDeleteSqlStatement ParseDelete()
        {
            TDeleteSqlStatement s = new TDeleteSqlStatement();
            TSourceToken kw = Begin(s, "delete");
            Accept("from");
            TLzTable t = ParseTable(s);
            s.whereClause = WhereClause(s);
            return Make(s, kw, Last, s.hint, t, s.whereClause);
        }
        #endregion

        #region expressions
        TLzCustomExpression ParseExpr()
        {
            return ParseBinary(ParseAnd, TLzOpType.tloOr, "or");
        }

        TLzCustomExpression ParseAnd()
        {
            return ParseBinary(ParseNot, TLzOpType.tloAnd, "and");
        }

        /// <summary>Left-associative operators of one precedence.</summary>
        TLzCustomExpression ParseBinary(Func<TLzCustomExpression> pOperand, TLzOpType pOper, params string[] pOperators)
        {
            TLzCustomExpression l = pOperand();
            while (Array.Exists(pOperators, o => IsKw(o)))
            {
                TSourceToken op = sig[cur++];
                TLzCustomExpression r = pOperand();
                l = Expr(pOper, l.StartToken, r.EndToken, l, op, r);
            }
            return l;
        }

        TLzCustomExpression ParseNot()
        {
            if (!IsKw("not")) return ParsePredicate();
            TSourceToken op = sig[cur++];
            TLzCustomExpression r = ParseNot();
            return Expr(TLzOpType.tloNot, op, r.EndToken, null, op, r);
        }

        TLzCustomExpression ParsePredicate()
        {
            if (IsKw("exists"))
            {
                TSourceToken kw = sig[cur++];
                TSelectSqlStatement q = ParseSubquery(curLocation);
                return Expr(TLzOpType.tloExists, kw, q.EndToken, null, kw, q);
            }
            TLzCustomExpression l = ParseAdditive();
            TSourceToken op = Peek();
            if (IsKw("=") || IsKw("<>") || IsKw("!=") || IsKw("^=") || IsKw("<") || IsKw(">") || IsKw("<=") || IsKw(">="))
            {
                cur++;
                TLzCustomExpression r = ParseAdditive();
                return Expr(TLzOpType.tloComparison, l.StartToken, r.EndToken, l, op, r);
            }
            bool not = IsKw("not") && (IsKw("in", 1) || IsKw("between", 1) || IsKw("like", 1));
            if (not) cur++;
            if (Accept("in"))
            {
                TLzCustomExpression r = ParseList();
                return Expr(not ? TLzOpType.tloNotIn : TLzOpType.tloIn, l.StartToken, r.EndToken, l, op, r);
            }
            if (Accept("between"))
            {
                TLzCustomExpression low = ParseAdditive();
                TSourceToken and = Expect("and");
                TLzCustomExpression high = ParseAdditive();
                TLzCustomExpression range = Expr(TLzOpType.tloRange, low.StartToken, high.EndToken, low, and, high);
                return Expr(not ? TLzOpType.tloNotBetween : TLzOpType.tloBetween, l.StartToken, high.EndToken, l, op, range);
            }
            if (Accept("like"))
            {
                TLzCustomExpression r = ParseAdditive();
                if (Accept("escape")) ParseAdditive();
                return Expr(not ? TLzOpType.tloNotLike : TLzOpType.tloLike, l.StartToken, Last, l, op, r);
            }
            if (Accept("regexp"))
            {
                TLzCustomExpression r = ParseAdditive();
                return Expr(TLzOpType.tloRegexp, l.StartToken, r.EndToken, l, op, r);
            }
            if (Accept("is"))
            {
                bool isNot = Accept("not");
                Expect("null");
                return Expr(isNot ? TLzOpType.tloIsNotNull : TLzOpType.tloIsNull, l.StartToken, Last, l, op, null);
            }
            return l;
        }

        TLzCustomExpression ParseAdditive()
        {
            return ParseBinary(() => ParseBinary(ParseUnary, TLzOpType.tloArithmetic, "*", "/"), TLzOpType.tloArithmetic, "+", "-", "||");
        }

        TLzCustomExpression ParseUnary()
        {
            if (!IsKw("-") && !IsKw("+")) return ParsePrimary();
            TSourceToken op = sig[cur++];
            TLzCustomExpression r = ParseUnary();
            return Expr(TLzOpType.tloUnary, op, r.EndToken, null, op, r);
        }

        /// <summary>
        /// A parenthesised subquery, or a parenthesised expression or list of them.
        /// </summary>
        TLzCustomExpression ParseList()
        {
            if (IsKw("(") && IsKw("select", 1))
            {
                TSelectSqlStatement q = ParseSubquery(curLocation);
                return Expr(TLzOpType.tloSubquery, q.StartToken, q.EndToken, q, null, null);
            }
            TSourceToken open = Expect("(");
            List<TLzCustomExpression> items = new List<TLzCustomExpression>();
            do items.Add(ParseExpr()); while (Accept(","));
            TSourceToken close = Expect(")");
            return Expr(TLzOpType.tloParen, open, close, CommaList(items), null, null);
        }

        TLzCustomExpression ParsePrimary()
        {
            TSourceToken t = Peek();
            if (t == null) throw Error();
            if (t.TokenType == TTokenType.ttNumber || t.TokenType == TTokenType.ttString || t.Is("null"))
            {
                cur++;
                return Expr(TLzOpType.tloConstant, t, t, null, null, null);
            }
            if (t.TokenType == TTokenType.ttqVariable)
            {
                cur++;
                return Expr(TLzOpType.tloAttr, t, t, Make(new TLz_Attr { ColumnNameToken = t }, t, t), null, null);
            }
            if (t.Is("(")) return ParseList();
            if (t.Is("case")) return ParseCase();
            TSourceToken name = ExpectIdent();
            List<TSourceToken> names = new List<TSourceToken> { name };
            while (IsKw(".") && IsIdent(1))
            {
                cur++;
                names.Add(sig[cur++]);
            }
            if (IsKw("(")) return ParseFunction(names);
            TLz_Attr a = new TLz_Attr { ColumnNameToken = names[names.Count - 1] };
            if (names.Count > 1) a.ObjectNameToken = names[names.Count - 2];
            if (names.Count > 2) a.SchemaNameToken = names[names.Count - 3];
            a.ColumnNameToken.DBObjType = TDBObjType.ttObjField;
            TLzCustomExpression e = Expr(TLzOpType.tloAttr, t, Last, Make(a, t, Last), null, null);
            if (Peek() == null || Peek().TokenType != TTokenType.ttSymbol || !Peek().AsText.StartsWith("(") || Peek().AsText.Length < 2) return e;
            TSourceToken marker = sig[cur++];
            return Expr(TLzOpType.tloOuterJoin, t, marker, e, marker, null);
        }

        TLzCustomExpression ParseFunction(List<TSourceToken> pNames)
        {
            TLz_FuncCall fc = new TLz_FuncCall { FunctionName = string.Join(".", pNames.ConvertAll(n => n.AsText)) };
            Expect("(");
            if (!IsKw(")"))
            {
                if (!Accept("distinct")) Accept("all");
                do
                {
                    if (IsKw("*")) fc.args.Add(Expr(TLzOpType.tloConstant, Peek(), sig[cur++], null, null, null));
                    else fc.args.Add(ParseExpr());
                } while (Accept(","));
            }
            Expect(")");
            TLz_Node[] args = new TLz_Node[fc.args.Count()];
            for (int i = 0; i < args.Length; i++) args[i] = fc.args.get_Items(i);
            TLzCustomExpression e = Expr(TLzOpType.tloFunc, pNames[0], Last, Make(fc, pNames[0], Last, args), null, null);
            foreach (TLz_Node arg in args) arg.parentNode = e;
            return e;
        }

        TLzCustomExpression ParseCase()
        {
            TSourceToken kw = Expect("case");
            List<TLz_Node> parts = new List<TLz_Node>();
            if (!IsKw("when")) parts.Add(ParseExpr());
            while (Accept("when"))
            {
                parts.Add(ParseExpr());
                Expect("then");
                parts.Add(ParseExpr());
            }
            if (Accept("else")) parts.Add(ParseExpr());
            TLzCustomExpression e = Make(new TLzCustomExpression { oper = TLzOpType.tloCase }, kw, Expect("end"), parts.ToArray());
            foreach (TLz_Node part in parts) part.parentNode = e;
            return e;
        }
        #endregion
    }
}
