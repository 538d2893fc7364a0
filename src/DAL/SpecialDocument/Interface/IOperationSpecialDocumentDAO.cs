using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface
{
    /// <summary>
    /// Класс доступа к данным о связи спец. документов и операций
    /// </summary>
    public interface IOperationSpecialDocumentDAO : IAbstractDAO<Core.Data.OperationSpecialDocument>
    {
        /// <summary>
        /// Удалить строки, с учетом спец. документа.
        /// </summary>
        /// <param name="specialDocument_Id">Спец. документ.</param>
        void DeleteBySpecialDocumentId(long specialDocument_Id);

        /// <summary>
        /// Получить список спецдокументов по признкам их блокировки.
        /// </summary>
        /// <param name="codeRegion">Код региона.</param>
        /// <param name="codeInspectorate">Код инспекции.</param>
        /// <param name="specialDocumentTypeList">Список ID типов спецдокументов.</param>
        /// <returns>Список спецдокументов.</returns>
        List<Core.Data.OperationSpecialDocument> GetAll(int codeRegion, int codeInspectorate, List<long> specialDocumentTypeList);

        /// <summary>
        /// Получить список спецдокументов визита.
        /// </summary>
        /// <returns>Список спецдокументов.</returns>
        List<Core.Data.OperationSpecialDocument> GetByOperationId(long operationId);

        /// <summary>
        /// Загрузить операции по фильтру
        /// </summary>
        /// <param name="operation_Id">ИД операции, по которой нужны наборы документов</param>
        /// <returns>Список спец. документов операций</returns>
        List<Core.Data.OperationSpecialDocument> Load(long operation_Id);
    }

}
