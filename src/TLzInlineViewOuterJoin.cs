using System.Collections.Generic;

using gudusoft.gsqlparser;

namespace SqlRewrite
{
    /// <summary>
    /// Links one inline view to the outer-join expressions made on it.
    /// </summary>
    public class TLzInlineViewOuterJoin
    {
        public TLzTable InlineView;
        /// <summary>
        /// Starts empty, so callers can add expressions without a null check.
        /// </summary>
        public List<TLzCustomExpression> OuterJoinExprs = new List<TLzCustomExpression>();

        public TLzInlineViewOuterJoin()
        {
            ;
        }
    }
}
