/*
 * Runs each rewrite rule of sqlrewrite on sample Oracle SQL and compares the alternatives it
 * returns, in order, with the expected statements. Rewrite maps a rule number to its method and
 * supplies fixed extra arguments to rules 10 and 11. AssertVariants strips white space and case
 * from both sides and also requires an empty HintMessage. One test calls the alias-renaming
 * visitor directly. The last theory checks every rule on empty input and on input the parser
 * rejects.
 */
using System.Linq;
using System.Text.RegularExpressions;
using gudusoft.gsqlparser;
using SqlRewrite;
using Xunit;

// Windows Forms under Mono crashes when forms are used from parallel test threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SqlRewrite.Tests
{
    /// <summary>
    /// Each rule on the examples of its summary; variants are compared with white space removed
    /// and case ignored, since format lays them out.
    /// </summary>
    public class RuleTests
    {
        const TDbVendor Oracle = TDbVendor.DbvOracle;

        /// <summary>
        /// Removes every white-space character, including any inside string literals, then
        /// lower-cases the result. For example, "select a.x\n from t" becomes "selecta.xfromt".
        /// </summary>
        static string Plain(string sql)
        {
            return Regex.Replace(sql, @"\s", "").ToLowerInvariant();
        }

        /// <summary>
        /// The two lists are compared as sequences, so the count and the order of the alternatives
        /// must both match. An empty expected array means the rule must produce no alternative.
        /// HintMessage must be null even when the variants match.
        /// </summary>
        static void AssertVariants(sqlrewrite rewrite, string[] expected)
        {
            Assert.Null(rewrite.HintMessage);
            Assert.Equal(expected.Select(Plain), rewrite.AlterSqls.Select(Plain));
        }

        /// <summary>
        /// Any number outside 1 to 11 falls through to rule 12. Rule 10 is always given the table
        /// "dept". Rule 11 is given empty table and index lists with the FIRST_ROWS hint; its own
        /// test instead calls the method with varied arguments.
        /// </summary>
        static sqlrewrite Rewrite(int rule, string sql)
        {
            sqlrewrite r = new sqlrewrite();
            switch (rule)
            {
                case 1: r.rewriteSqlByRule1(sql, Oracle); break;
                case 2: r.rewriteSqlByRule2(sql, Oracle); break;
                case 3: r.rewriteSqlByRule3(sql, Oracle); break;
                case 4: r.rewriteSqlByRule4(sql, Oracle); break;
                case 5: r.rewriteSqlByRule5(sql, Oracle); break;
                case 6: r.rewriteSqlByRule6(sql, Oracle); break;
                case 7: r.rewriteSqlByRule7(sql, Oracle); break;
                case 8: r.rewriteSqlByRule8(sql, Oracle); break;
                case 9: r.rewriteSqlByRule9(sql, Oracle); break;
                case 10: r.rewriteSqlByRule10(sql, "dept", Oracle); break;
                case 11: r.rewriteSqlByRule11(sql, "", "FIRST_ROWS", "", Oracle); break;
                default: r.rewriteSqlByRule12(sql, Oracle); break;
            }
            return r;
        }

        /// <summary>
        /// Rule 1 gives one alternative for each IN or NOT IN subquery it can rewrite. In the third
        /// case there are two subqueries, so two variants are expected, and each variant rewrites
        /// one subquery while leaving the other as written. When the subquery reuses the outer
        /// alias or the outer table name (cases 4, 5 and the last), the outer table is renamed
        /// epi001 everywhere it appears, including the select list, join condition, function
        /// arguments and group by. A scalar "&gt;" subquery gives no variant. An OR inside the
        /// subquery is wrapped in parentheses before the correlation is joined with AND.
        /// </summary>
        [Theory]
        [InlineData("select * from emp a where a.dept_no in (select dept_no from dept where loc = 'NY')",
            new[] { "select * from emp a where exists (select 1 from dept where loc = 'NY' and a.dept_no = dept.dept_no)" })]
        [InlineData("select * from emp a where a.dept_no not in (select d.dept_no from dept d)",
            new[] { "select * from emp a where not exists (select 1 from dept d where a.dept_no = d.dept_no)" })]
        [InlineData("select * from emp a where a.dept_no in (select d.dept_no from dept d) and a.job_id not in (select j.job_id from job j)",
            new[] { "select * from emp a where exists (select 1 from dept d where a.dept_no = d.dept_no) and a.job_id not in (select j.job_id from job j)",
                    "select * from emp a where a.dept_no in (select d.dept_no from dept d) and not exists (select 1 from job j where a.job_id = j.job_id)" })]
        [InlineData("select * from emp a where a.dept_no in (select a.dept_no from dept a where a.loc = 'NY')",
            new[] { "select * from emp epi001 where exists (select 1 from dept a where a.loc = 'NY' and epi001.dept_no = a.dept_no)" })]
        [InlineData("select * from emp where emp.dept_no in (select dept_no from emp where sal > 10)",
            new[] { "select * from emp epi001 where exists (select 1 from emp where sal > 10 and epi001.dept_no = emp.dept_no)" })]
        [InlineData("select * from emp a where a.sal > (select s.sal from emp s where s.emp_no = 7)", new string[0])]
        [InlineData("select * from emp a where a.dept_no in (select dept_no from dept where loc = 'NY' or loc = 'LA')",
            new[] { "select * from emp a where exists (select 1 from dept where (loc = 'NY' or loc = 'LA') and a.dept_no = dept.dept_no)" })]
        [InlineData("select a.sal + 1 from emp a join job j on a.job_id = j.job_id where nvl(a.x, 0) = 1 and a.dept_no in (select a.dept_no from dept a) group by a.sal + 1",
            new[] { "select epi001.sal + 1 from emp epi001 join job j on epi001.job_id = j.job_id where nvl(epi001.x, 0) = 1 and exists (select 1 from dept a where epi001.dept_no = a.dept_no) group by epi001.sal + 1" })]
        public void Rule1_turns_in_not_in_and_equals_subqueries_into_exists(string sql, string[] expected)
        {
            AssertVariants(Rewrite(1, sql), expected);
        }

        /// <summary>
        /// The correlation equality leaves the subquery's where clause, and its inner column
        /// becomes the select list of an IN subquery on the outer column. For NOT EXISTS, "is not
        /// null" is added on the inner column, since NOT IN returns no rows once the list holds a
        /// null. The third case removes the correlation from the middle of an AND chain and keeps
        /// the other conditions.
        /// </summary>
        [Theory]
        [InlineData("select * from emp a where exists (select 1 from dept d where d.dept_no = a.dept_no and d.loc = 'NY')",
            "select * from emp a where a.dept_no in (select d.dept_no from dept d where d.loc = 'NY')")]
        [InlineData("select * from emp a where not exists (select 1 from dept d where d.dept_no = a.dept_no)",
            "select * from emp a where a.dept_no not in (select d.dept_no from dept d where d.dept_no is not null)")]
        [InlineData("select * from emp a where exists (select 1 from dept d, loc l where d.loc_id = l.id and d.dept_no = a.dept_no and l.city = 'NY')",
            "select * from emp a where a.dept_no in (select d.dept_no from dept d, loc l where d.loc_id = l.id and l.city = 'NY')")]
        public void Rule2_turns_exists_into_in(string sql, string expected)
        {
            AssertVariants(Rewrite(2, sql), new[] { expected });
        }

        /// <summary>
        /// Three variants are expected, in this order: a NO_MERGE and USE_HASH hint on the view, a
        /// PUSH_PRED hint, and a UNION ALL split. The split's first branch drops the (+) marker.
        /// Its second branch keeps only the outer table, puts null in place of the view's column,
        /// and adds NOT EXISTS on the view's query. Other outer conditions, such as a.sal &gt; 100,
        /// are kept in both branches, and an OR in the view's where clause is wrapped in
        /// parentheses. The double space inside the hint disappears under Plain.
        /// </summary>
        [Theory]
        [InlineData("select a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id) v where a.dept_no = v.dept_no(+) and a.sal > 100",
            "select /*+ NO_MERGE(v)  USE_HASH(v) */ a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id) v where a.dept_no = v.dept_no(+) and a.sal > 100",
            "select /*+ PUSH_PRED(v) */ a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id) v where a.dept_no = v.dept_no(+) and a.sal > 100",
            "select a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id) v where a.dept_no = v.dept_no and a.sal > 100 union all select a.emp_no,null dept_name from emp a where a.sal > 100 and not exists (select 1 from dept d, loc l where d.loc_id = l.loc_id and a.dept_no = d.dept_no)")]
        [InlineData("select a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id or l.city = 'B') v where a.dept_no = v.dept_no(+)",
            "select /*+ NO_MERGE(v)  USE_HASH(v) */ a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id or l.city = 'B') v where a.dept_no = v.dept_no(+)",
            "select /*+ PUSH_PRED(v) */ a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id or l.city = 'B') v where a.dept_no = v.dept_no(+)",
            "select a.emp_no, v.dept_name from emp a, (select d.dept_no, d.dept_name from dept d, loc l where d.loc_id = l.loc_id or l.city = 'B') v where a.dept_no = v.dept_no union all select a.emp_no,null dept_name from emp a where not exists (select 1 from dept d, loc l where (d.loc_id = l.loc_id or l.city = 'B') and a.dept_no = d.dept_no)")]
        public void Rule3_splits_an_outer_join_to_an_inline_view(string sql, params string[] expected)
        {
            AssertVariants(Rewrite(3, sql), expected);
        }

        [Fact]
        public void Rule4_splits_an_in_list_into_union_all()
        {
            // The list (10, 20) becomes two branches joined by UNION ALL, each with one equality
            // and the rest of the where clause. The ORDER BY appears only once, at the end of the
            // whole statement.
            AssertVariants(Rewrite(4, "select * from emp a where a.dept_no in (10, 20) and a.sal > 1000 order by a.emp_no"), new[] {
                "select * from emp a where a.dept_no = 10 and a.sal > 1000 union all select * from emp a where a.dept_no = 20 and a.sal > 1000 order by a.emp_no" });
        }

        /// <summary>
        /// A parenthesized OR joined with AND splits into one branch for each OR operand, and each
        /// branch keeps the AND condition. In a compound query, only the branch that holds the OR
        /// is split; the first branch stays as written.
        /// </summary>
        [Theory]
        [InlineData("select * from emp where (dept_no = 10 or dept_no = 20) and sal > 1000",
            "select * from emp where dept_no = 10 and sal > 1000 union all select * from emp where dept_no = 20 and sal > 1000")]
        [InlineData("select * from emp where sal > 1 union all select * from dept where loc = 'A' or loc = 'B'",
            "select * from emp where sal > 1 union all select * from dept where loc = 'A' union all select * from dept where loc = 'B'")]
        public void Rule5_splits_or_into_union_all(string sql, string expected)
        {
            AssertVariants(Rewrite(5, sql), new[] { expected });
        }

        /// <summary>
        /// In the first case, nvl(comm, 0) &gt; 100 splits into a branch that compares the column
        /// where it is not null, and a branch that compares the default 0 where it is null. The
        /// second case, an equality with a string default, expects a single statement with the nvl
        /// removed.
        /// </summary>
        [Theory]
        [InlineData("select * from emp where nvl(comm, 0) > 100",
            "select * from emp where comm > 100 and comm is not null union all select * from emp where 0 > 100 and comm is null")]
        [InlineData("select * from emp where nvl(segment1, 'x') = 'A'", "select * from emp where segment1 = 'A'")]
        public void Rule6_removes_nvl(string sql, string expected)
        {
            AssertVariants(Rewrite(6, sql), new[] { expected });
        }

        /// <summary>
        /// Cases with no expected string pass an empty params array, so the rule must produce no
        /// alternative. Such cases include a to_date call used with BETWEEN, a "&gt;" comparison
        /// against to_char or substr, and a two-character constant compared with a three-character
        /// substr. An equality against to_char(…, 'yyyymm') becomes a date range running from
        /// to_date of the value up to last_day of it plus 1. An equality against substr(…, 1, 3)
        /// becomes a LIKE prefix match.
        /// </summary>
        [Theory]
        [InlineData("select * from emp where to_char(hire_date, 'yyyymm') = '201101'",
            "select * from emp where hire_date>= to_date('201101','yyyymm') and hire_date< last_day(to_date('201101','yyyymm'))+1")]
        [InlineData("select * from emp where substr(ename, 1, 3) = 'SMI'", "select * from emp where ename like 'SMI' || '%'")]
        [InlineData("select * from emp where to_date(hire_str, 'yyyymmdd') between sysdate - 1 and sysdate")]
        [InlineData("select * from emp where to_char(hire_date, 'yyyymm') > '201101'")]
        [InlineData("select * from emp where substr(ename, 1, 3) > 'SMI'")]
        [InlineData("select * from emp where substr(ename, 1, 3) = 'SM'")]
        public void Rule7_frees_the_column_from_its_function(string sql, params string[] expected)
        {
            AssertVariants(Rewrite(7, sql), expected);
        }

        [Fact]
        public void Rule8_expands_a_view_into_an_inline_view()
        {
            // The view name is replaced by its defining query in parentheses, and the alias p is
            // kept. The tabs and runs of spaces in the expected text vanish under Plain.
            AssertVariants(Rewrite(8, "select p.pallet_id from xxopsm_delivery_pack_v p where p.plan_batch_id = 1"), new[] {
                "select p.pallet_id from \t(\t SELECT xdh.organization_id            AS organization_id, \t        xdpp.plan_batch_id             AS plan_batch_id, \t        'PALLET'                     AS packing_div, \t        xdpp.pallet_id                 AS pallet_id, \t        NULL                           AS box_id, \t        1                              AS packing_qty, \t        xdpp.packing_pallet_net_weight AS packing_nw, \t        xdpp.total_weight              AS packing_gw, \t        xdpp.pallet_qty                AS pallet_qty, \t        xdpp.attribute1                AS part_no, \t        xdpp.attribute2                AS part_cnt \t FROM   xxopsm_delivery_headers xdh, \t        xxopsm_dv_plt_packings xdpp \t WHERE  xdh.plan_batch_id = xdpp.plan_batch_id \t UNION  \t SELECT xdh.organization_id        AS organization_id, \t        xdb.plan_batch_id          AS plan_batch_id, \t        'BOX'                    AS packing_div, \t        NULL                       AS pallet_id, \t        xdb.to_box_no              AS box_id, \t        1                          AS packing_qty, \t        xdb.packing_box_net_weight AS packing_nw, \t        xdb.total_weight           AS packing_gw, \t        xdb.box_packing_qty        AS pallet_qty, \t        xdb.attribute1             AS part_no, \t        xdb.attribute2             AS part_cnt \t FROM   xxopsm_delivery_headers xdh, \t        xxopsm_delivery_boxes xdb \t WHERE  xdh.plan_batch_id = xdb.plan_batch_id \t        AND NOT EXISTS (SELECT 'x' \t                        FROM   xxopsm_delivery_headers xdh, \t                               xxopsm_dv_plt_packings xdpp \t                        WHERE  xdh.plan_batch_id = xdpp.plan_batch_id \t                               AND xdpp.plan_batch_id = xdb.plan_batch_id)) p where p.plan_batch_id = 1" });
        }

        /// <summary>
        /// Each NOT EXISTS becomes NOT IN with a HASH_AJ hint, and "is not null" is added on both
        /// the outer and the inner join column. With two NOT EXISTS subqueries, two variants are
        /// expected, and each variant rewrites only one of them.
        /// </summary>
        [Theory]
        [InlineData("select * from emp a where not exists (select 1 from dept d where d.dept_no = a.dept_no)",
            "select * from emp a where a.dept_no is not null and a.dept_no not in (select /*+ HASH_AJ */ d.dept_no from dept d where d.dept_no is not null)")]
        [InlineData("select * from emp a where not exists (select 1 from dept d where d.dept_no = a.dept_no) and not exists (select 1 from job j where j.job_id = a.job_id)",
            "select * from emp a where a.dept_no is not null and a.dept_no not in (select /*+ HASH_AJ */ d.dept_no from dept d where d.dept_no is not null) and not exists (select 1 from job j where j.job_id = a.job_id)",
            "select * from emp a where not exists (select 1 from dept d where d.dept_no = a.dept_no) and a.job_id is not null and a.job_id not in (select /*+ HASH_AJ */ j.job_id from job j where j.job_id is not null)")]
        public void Rule9_turns_not_exists_into_not_in_with_hash_aj(string sql, params string[] expected)
        {
            AssertVariants(Rewrite(9, sql), expected);
        }

        [Fact]
        public void Rule10_suppresses_the_index_on_the_leading_tables_join_column()
        {
            // Only the dept side of the join equality gets "+ 0"; the e.sal condition is
            // unchanged.
            AssertVariants(Rewrite(10, "select * from emp e, dept d where e.dept_no = d.dept_no and e.sal > 1000"), new[] {
                "select * from emp e, dept d where e.dept_no = d.dept_no+ 0 and e.sal > 1000" });
        }

        /// <summary>
        /// Tables and hints are comma-separated lists paired by position: EMP goes with USE_HASH
        /// and SALARY with USE_NL. Each hint names the table's alias, and the table names match
        /// regardless of case. When a hint comment already exists, the new hint is appended inside
        /// it, with the index name after the alias. With an empty table list, FIRST_ROWS is added
        /// on its own.
        /// </summary>
        [Theory]
        [InlineData("select * from emp a, salary b where a.emp_no = b.emp_no", "EMP, SALARY", "USE_HASH, USE_NL", "",
            "select /*+ USE_HASH(a) USE_NL(b) */ * from emp a, salary b where a.emp_no = b.emp_no")]
        [InlineData("select /*+ FIRST_ROWS */ * from emp a where a.x = 1", "emp", "INDEX", "emp_x",
            "select /*+ FIRST_ROWS INDEX(a emp_x)*/ * from emp a where a.x = 1")]
        [InlineData("select * from emp a where a.x = 1", "", "FIRST_ROWS", "", "select /*+ FIRST_ROWS */ * from emp a where a.x = 1")]
        public void Rule11_adds_hints(string sql, string tables, string hints, string indexNames, string expected)
        {
            sqlrewrite r = new sqlrewrite();
            r.rewriteSqlByRule11(sql, tables, hints, indexNames, Oracle);
            AssertVariants(r, new[] { expected });
        }

        /// <summary>
        /// Two variants are expected. The first turns the max comparison into NOT EXISTS of a row
        /// with a higher sal. The second joins the outer table to an inline view epi001 that is
        /// grouped on the correlation column and exposes max_sal. Other conditions in the subquery,
        /// such as s.job = 'X', are kept in both variants.
        /// </summary>
        [Theory]
        [InlineData("select name, sal from emp e where sal = (select max(sal) from emp s where s.dept_no = e.dept_no)",
            "select name, sal from emp e where not exists (select 1 from emp s where s.dept_no = e.dept_no and e.sal<s.sal)",
            "select name, sal from emp e,(select s.dept_no,max(sal) max_sal from emp s group by s.dept_no) epi001 where e.sal = epi001.max_sal and epi001.dept_no = e.dept_no")]
        [InlineData("select name, sal from emp e where sal = (select max(s.sal) from emp s where s.dept_no = e.dept_no and s.job = 'X')",
            "select name, sal from emp e where not exists (select 1 from emp s where s.dept_no = e.dept_no and s.job = 'X' and e.sal<s.sal)",
            "select name, sal from emp e,(select s.dept_no,max(s.sal) max_sal from emp s where s.job = 'X' group by s.dept_no) epi001 where e.sal = epi001.max_sal and epi001.dept_no = e.dept_no")]
        public void Rule12_rewrites_a_correlated_max_subquery(string sql, params string[] expected)
        {
            AssertVariants(Rewrite(12, sql), expected);
        }

        [Fact]
        public void Alias_rename_prefixes_unqualified_columns_when_asked()
        {
            TGSqlParser parser = new TGSqlParser(Oracle);
            parser.SqlText.Text = "select ename from emp where sal > 1";
            parser.Parse();
            // go() edits this statement's tokens in place, and AsText then reflects the change.
            TCustomSqlStatement sql = parser.SqlStatements.get_Statements(0);
            // Because OldAlias is empty and IsPrefixAliasIfNotAlready is set, every unqualified
            // column gets the prefix "e.", while the from clause keeps "emp" with no alias added.
            new TLzRenameTableAliasVisitor(sql) { TopSql = sql, TableName = "emp", OldAlias = "", NewAlias = "e", IsPrefixAliasIfNotAlready = true }.go();
            Assert.Equal("select e.ename from emp where e.sal > 1", sql.AsText);
        }

        [Theory]
        [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
        [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)] [InlineData(12)]
        public void Every_rule_gives_nothing_for_empty_text_and_the_parser_message_for_bad_text(int rule)
        {
            // Empty text must give no alternatives and no message.
            AssertVariants(Rewrite(rule, ""), new string[0]);

            // The text holds comment lines and statements wrapped in double quotes, which the
            // parser rejects. The rule is expected to return no alternatives and to pass on a
            // message containing "syntax error".
            sqlrewrite bad = Rewrite(rule, "-- current sql\r\n\"select 3000*12 from dual;\"\r\n\r\n-- after rewrite\r\n\"select 3000*12 from dual;\"");
            Assert.Empty(bad.AlterSqls);
            Assert.Contains("syntax error", bad.HintMessage);
        }
    }
}
