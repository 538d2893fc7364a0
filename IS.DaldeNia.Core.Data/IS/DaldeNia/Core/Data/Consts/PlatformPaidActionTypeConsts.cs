namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of the fee types (PaidActionTypeSet) of the checkup categories.
    /// </summary>
    public static class PlatformPaidActionTypeConsts
    {
        public const long CheckupAI = 1;
        public const long CheckupAII = 2;
        public const long CheckupAIII = 3;
        public const long CheckupAIV = 4;
        public const long CheckupB = 5;
        public const long CheckupC = 6;
        public const long CheckupD = 7;
        public const long CheckupE = 8;
        public const long CheckupF = 9;
        public const long CheckupTrailer = 10;
    }
}
