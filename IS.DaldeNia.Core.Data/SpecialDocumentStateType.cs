namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A type of form state; Level orders states of one date.
    /// </summary>
    public class SpecialDocumentStateType : DomainObject
    {
        public string Name { get; set; }

        public int Level { get; set; }
    }
}
