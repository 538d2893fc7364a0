using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Объект доступа к данным объекта Inspection (Инспектория)
    /// </summary>
    public interface IInspectorateDAO : IAbstractDAO<Inspectorate>
    {
        /// <summary>
        /// Возвращает Инсепекцию по коду региона и коду инспекции
        /// </summary>
        /// <param name="regionCode">Код региона</param>
        /// <param name="inspectorateCode">Код инспекции</param>
        /// <returns></returns>
        Inspectorate Get(int regionCode, int inspectorateCode);

        /// <summary>
        /// Возвращает весь список инспекций по соответствующему коду региона
        /// </summary>
        /// <param name="regionCode">Код региона</param>
        /// <returns></returns>
        List<Inspectorate> GetAll(byte? regionCode);

        /// <summary>
        /// Возвращает список инспекций без инспекции 0000
        /// </summary>
        /// <param name="regionCode">Код региона</param>
        /// <returns></returns>
        List<Inspectorate> GetAllWithoutZeroInspectorate(byte? regionCode = null);

        /// <summary>
        /// Возвращает инспекцию по ее коду
        /// </summary>
        /// <param name="inspCode"></param>
        /// <returns></returns>
        Inspectorate GetByCode(int? inspCode);

        /// <summary>
        /// Возвращает список инспекций, в которых есть инспектора
        /// </summary>
        /// <returns></returns>
        List<Inspectorate> GetInspectoratesWithInspectors();

        /// <summary>
        /// Возвращает первого попавшегося руководителя в инспекции
        /// </summary>
        /// <param name="inspectorateId"></param>
        /// <returns></returns>
        Inspector GetInspectorInInspectorate(long inspectorateId);

        /// <summary>
        /// Возвращает инспекцию 0000
        /// </summary>
        /// <param name="currentRegionCode">Код региона, если регион не указывается, то используется код текущего региона</param>
        /// <returns></returns>
        Inspectorate GetZeroInspectorate(byte? currentRegionCode = null);

        /// <summary>
        /// Загрузка всего списка инспекций
        /// </summary>
        /// <param name="list"></param>
        void LoadList(List<Inspectorate> list);
    }
}
