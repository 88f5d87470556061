using gudusoft.gsqlparser;

namespace SqlRewrite
{
    /// <summary>
    /// Records one table hint: the alias it targets, the hint name and an optional index name.
    /// </summary>
    public class TLzTableHint
    {
        // tableName is a case-sensitive alias' name does not have schema prefix, e.g. T, user.T are invalid
        public string tableName;
        public string hintName;
        public string indexName;
        public TLzTableList tables;

        public TLzTableHint()
        {
            // The list is created at construction, so tables is never null after new.
            tables = new TLzTableList(false);
        }
    }
}
