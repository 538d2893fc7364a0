namespace IS.DaldeNia.Platform.Core.Data.Domain.SMEV
{
    /// <summary>
    /// The number of SMEV requests to one address of one type.
    /// </summary>
    public class SMEVStatisticView
    {
        public string Url { get; set; }

        public string Type { get; set; }

        public int CountQuery { get; set; }
    }
}
