using System.Collections.Generic;
using IS.DaldeNia.Platform.Core;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface
{
    /// <summary>
    /// Класс доступа к данным для спец. документов
    /// </summary>
    public interface ISpecialDocumentDAO : IAbstractDAO<Core.Data.SpecialDocument>
    {
        /// <summary>
        /// Выдать спец. документ
        /// </summary>
        /// <param name="item"></param>
        /// <param name="inspector"></param>
        /// <param name="dateTime"></param>
        SpecialDocumentState Issue(Core.Data.SpecialDocument item, Inspector inspector, System.DateTime dateTime);

        /// <summary>
        /// Списать спец. документ
        /// </summary>
        /// <param name="item"></param>
        /// <param name="inspector"></param>
        /// <param name="dateTime"></param>
        SpecialDocumentState Spoil(Core.Data.SpecialDocument item, Inspector inspector, System.DateTime dateTime);

        /// <summary>
        /// Отменить действие выделения спец. документов
        /// нужен при закрытии формы если не был сделан commit,
        /// чтобы не оставались заблокированными спец. документы
        /// </summary>
        /// <param name="item"></param>
        void UndoIssue(Core.Data.SpecialDocument item);

        /// <summary>
        /// Загрузить спец. документ для сохранения из формы выдачи/списания
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Core.Data.SpecialDocument GetByIdForSave(long id);

        /// <summary>
        /// Получить спецдокументы занятые по конкретному фильтру
        /// </summary>
        /// <param name="blockId">Блок спец. документов</param>
        /// <param name="inspectorate_Id">Инспекция</param>
        /// <param name="isLocal">true если необходимо подгрузить локальную коллекцию. По умолчанию false.</param>
        /// <param name="isIssue">true если захватываются и свободные. По умолчанию false.</param>
        /// <param name="startNumber">с какого номера искать. По умолчанию не учитывается</param>
        /// <param name="endNumber">по какой номер искать. По умолчанию не учитывается</param>
        /// <param name="block">Блок спец. документов. По умолчанию не задан</param>
        /// <returns></returns>
        List<Core.Data.SpecialDocument> GetBusy(long blockId, long inspectorate_Id,
            bool isLocal = false, bool isIssue = false, int? startNumber = null, int? endNumber = null, SpecialDocumentBlock block = null);
    }
}
