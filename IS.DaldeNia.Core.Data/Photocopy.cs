namespace IS.DaldeNia.Platform.Core.Data
{
    public class Photocopy : DomainObject
    {
        public string Path { get; set; }
        public string Type { get; set; }
        public byte[] Image { get; set; }
    }
}
