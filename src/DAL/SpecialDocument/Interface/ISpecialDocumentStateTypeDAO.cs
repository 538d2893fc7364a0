using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface
{
    /// <summary>
    /// Класс доступа к данным для статуса спец. документа.
    /// </summary>
    public interface ISpecialDocumentStateTypeDAO
    {
        /// <summary>
        /// Получить тип документа без связанных объектов
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        SpecialDocumentStateType GetByIdWithoutItems(long id);
    }
}
