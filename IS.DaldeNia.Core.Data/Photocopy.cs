namespace IS.DaldeNia.Platform.Core.Data
{
    public class Photocopy : DomainObject
    {
        public long? Object_Id { get; set; }

        public string ObjectType { get; set; }
    }
}
