namespace IS.DaldeNia.Platform.Core.Data
{
    public class Inspector : DomainObject
    {
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public string Post { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public long Inspectorate_Id { get; set; }
        public bool IsAdministrator { get; set; }
    }
}
