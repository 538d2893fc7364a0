namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Kinds of a table column filter, as the client names them in searchType.
    /// </summary>
    public static class TypeTableFilterConsts
    {
        public const string CONTAINS = "contains";
        public const string EQUALS = "equals";
        public const string OVER = "over";
        public const string OVER_OR_EQUALS = "overOrEquals";
        public const string LESS = "less";
        public const string LESS_OR_EQUALS = "lessOrEquals";
        public const string EMPTY = "empty";
        public const string NOT_EMPTY = "notEmpty";
    }
}
