namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// States from which an operation may issue a form: Issued is the form held by the inspector (SpecialDocumentStateTypeEnum.FoundASpecialDocument).
    /// </summary>
    public enum SpecialDocumentStateTypeSpecial : long
    {
        Issued = 2,
        IssuedToInspector = 8
    }
}
