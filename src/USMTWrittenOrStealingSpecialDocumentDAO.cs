/*
 * Gives plain AbstractDAO access to USMTWrittenOrStealingSpecialDocument entities through the base
 * constructor alone.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTWrittenOrStealingSpecialDocumentDAO : AbstractDAO<USMTWrittenOrStealingSpecialDocument>
    {
        public USMTWrittenOrStealingSpecialDocumentDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
