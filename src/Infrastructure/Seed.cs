namespace commerce.Infrastructure
{
    /// <summary>
    /// SQL keywords that DbReadOnlyList.Query puts before each raw fragment.
    /// </summary>
    internal static class Seed
    {
        public const string SelectPrefix = "SELECT ";
        public const string FromPrefix = "FROM ";
        public const string WherePrefix = " WHERE (";
        public const string WhereSuffix = ")";
        public const string OrderByPrefix = "ORDER BY ";
        public const string PredicateArgument = "predExpr";
    }
}
