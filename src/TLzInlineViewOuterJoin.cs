using System.Collections.Generic;
using SqlRewrite;

namespace SqlRewrite
{
    /// <summary>
    /// An inline view together with the (+) predicates that outer-join it.
    /// </summary>
    public class TLzInlineViewOuterJoin
    {
        public gudusoft.gsqlparser.TLzTable InlineView;

        public List<gudusoft.gsqlparser.TLzCustomExpression> OuterJoinExprs = new List<gudusoft.gsqlparser.TLzCustomExpression>();

    }
    public class TLzInlineViewOuterJoinArray
    {
        public List<TLzInlineViewOuterJoin> InlineViewOuterJoins = new List<TLzInlineViewOuterJoin>();
    }
}
