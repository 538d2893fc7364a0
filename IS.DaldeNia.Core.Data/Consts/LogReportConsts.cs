namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Names of the registers under which reading a register is written to the log.
    /// </summary>
    public static class LogReportConsts
    {
        public const string RegisterUSMTCarRestrictionAboutRegistration = "Реестр ограничений регистрации машин ФИС";
        public const string RegisterUSMTUnavailableDocuments = "Реестр недействительных документов ФИС";
        public const string RegisterUSMTWrittenOrStealingSpecialDocument = "Реестр списанных или похищенных бланков ФИС";
    }
}
