namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Счётчик общего количества записей.
    /// </summary>
    public class TotalCounterBase : IS.DaldeNia.Platform.DAL.Common.ITotalCounter
    {
        /// <summary>
        /// Общее кол-во записей. 
        /// </summary>
        public int? Count { get; set; }

        /// <summary>
        /// Count stays null until set, which separates an unknown total from zero.
        /// </summary>
        public TotalCounterBase()
        {

        }
    }
}
