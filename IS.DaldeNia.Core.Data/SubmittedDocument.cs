namespace IS.DaldeNia.Platform.Core.Data
{
    public class SubmittedDocument : DomainObject
    {
    }
}
