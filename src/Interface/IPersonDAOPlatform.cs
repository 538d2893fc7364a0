namespace IS.DaldeNia.Platform.DAL.Common.Interface
{
    /// <summary>
    /// Класс доступа к данным лица.
    /// </summary>
    public interface IPersonDAOPlatform
    {
        /// <summary>
        /// Получить номер лица.
        /// </summary>
        /// <param name="id">Ид.</param>
        /// <returns></returns>
        long GetNumber(long id);
    }
}
