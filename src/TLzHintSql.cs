using System.Collections.Generic;
using SqlRewrite;
using gudusoft.gsqlparser;

namespace SqlRewrite
{
    /// <summary>
    /// A hint to apply: an empty tableName means statement-wide. The tables field holds the matched
    /// table instances.
    /// </summary>
    public class TLzTableHint
    {
        public string tableName, hintName, indexName;
        public TLzTableList tables = new TLzTableList();
    }

    /// <summary>
    /// One hint combination for one statement.
    /// </summary>
    public class TLzTableHintSql
    {
        public List<TLzTableHint> tableHintItems = new List<TLzTableHint>();
        public gudusoft.gsqlparser.TCustomSqlStatement sql;
    }
}
