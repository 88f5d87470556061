/*
 * Pairs a parsed SQL statement with its table hints: the hint list starts empty, and the statement
 * field stays null until a caller sets it.
 */
using System.Collections.Generic;
using gudusoft.gsqlparser;

namespace SqlRewrite
{
    public class TLzTableHintSql
    {
        public TCustomSqlStatement sql;
        public List<TLzTableHint> tableHintItems; // list of TLzTableHint
        public TLzTableHintSql() { 
            tableHintItems = new List<TLzTableHint>(); //list of TLzTableHint
        }
    }
}
