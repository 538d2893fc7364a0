namespace IS.DaldeNia.Platform.DAL.Common.Common.Interface
{
    /// <summary>
    /// Класс для работы с объектом кеш
    /// </summary>
    public interface IChacheDAO
    {
        /// <summary>
        /// Загрузить справочник
        /// </summary>
        void Load();
    }
}
