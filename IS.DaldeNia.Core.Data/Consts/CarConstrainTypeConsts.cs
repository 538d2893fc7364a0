namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Types of restriction on a car and the names the register gives them.
    /// </summary>
    public static class CarConstrainTypeConsts
    {
        public const int Arrest = 1;
        public const int Registration = 2;
        public const int Deregistration = 3;
        public const int Checkup = 4;

        /// <summary>
        /// The name of a restriction type as ConstraintTypeName holds it.
        /// </summary>
        public static string GetConstraintName(int type)
        {
            switch (type)
            {
                case Arrest: return "Арест";
                case Registration: return "Запрет на регистрационные действия";
                case Deregistration: return "Запрет на снятие с учета";
                case Checkup: return "Запрет на прохождение технического осмотра";
                default: return null;
            }
        }
    }
}
