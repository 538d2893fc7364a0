namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Results of a technical inspection as the register keeps them.
    /// </summary>
    public enum TaltatorCheckupResult
    {
        Positive = 1,
        StopInspectionFailureMenu = 2,
        StopRegisteredGrzAndGrzOrganizationIsNotAvailable = 3,
        Отказался = 4,
        ИнсекПервичныйОтказ0 = 5,
        ИнсекПервичныйОтказ12 = 6,
        ИнсекПервичныйОтказ13 = 7,
        ИнсекПервичныйОтказ14 = 8
    }
}
