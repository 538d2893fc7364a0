using IS.DaldeNia.Platform.Core;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Доступ к данным об исключённых датах из реестра операций
    /// </summary>
    public class USMTExcludeDateFromTheRegistryDAO : AbstractDAO<USMTExcludeDateFromTheRegistry>
    {
        /// <summary>
        /// This class adds nothing to AbstractDAO; all data access comes from the base class with
        /// the given unit of work.
        /// </summary>
        public USMTExcludeDateFromTheRegistryDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

    }
}
