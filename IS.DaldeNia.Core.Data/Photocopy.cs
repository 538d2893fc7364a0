namespace IS.DaldeNia.Platform.Core.Data
{
    public class Photocopy : DomainObject
    {
    }
}
