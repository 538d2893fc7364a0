/*
 * Gives plain AbstractDAO access to USMTUnavailableDocuments entities, adding nothing beyond the
 * base class constructor.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTUnavailableDocumentsDAO : AbstractDAO<USMTUnavailableDocuments>
    {
        public USMTUnavailableDocumentsDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
