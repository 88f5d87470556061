/*
 * Holds a list of TLzInlineViewOuterJoin items, created empty so callers can add to it without a
 * null check.
 */
using System.Collections.Generic;

namespace SqlRewrite
{
    public class TLzInlineViewOuterJoinArray
    {
        public List<TLzInlineViewOuterJoin> InlineViewOuterJoins = new List<TLzInlineViewOuterJoin>();

        public TLzInlineViewOuterJoinArray()
        {
            ;
        }
    }
}
