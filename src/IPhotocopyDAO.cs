namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Класс для получения объектов регистра копий документах
    /// </summary>
    public interface IPhotocopyDAO
    {
        /// <summary>
        /// Получить максимальный код печатной формы по переотправке объекта
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="object_Id">Id объекта</param>
        /// <returns></returns>
        int GetMaxNumber(string objectType, long object_Id);
    }
}
