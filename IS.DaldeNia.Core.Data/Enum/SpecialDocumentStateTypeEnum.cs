namespace IS.DaldeNia.Platform.Core.Data.Enum
{
    /// <summary>
    /// Ids of the form state types (SpecialDocumentStateTypeSet); the code also writes 1, 2, 5, 6 and 7 as numbers.
    /// </summary>
    public enum SpecialDocumentStateTypeEnum : long
    {
        Receipt = 1,
        FoundASpecialDocument = 2,
        Issued = 3,
        InInspections = 4,
        Spoiled = 5,
        Canceled = 6
    }
}
