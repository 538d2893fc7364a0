/*
 * Stores image bytes with a path, type text, an optional number and an optional object id with its
 * type name.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class Photocopy : DomainObject
    {
        public long? Object_Id { get; set; }

        public string ObjectType { get; set; }

        public string Path { get; set; }

        public string Type { get; set; }

        public byte[] Image { get; set; }

        public int? Number { get; set; }
    }
}
