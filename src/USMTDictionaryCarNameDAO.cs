/*
 * Exposes the generic AbstractDAO data access for USMTDictionaryCarName records, with no members
 * of its own.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTDictionaryCarNameDAO : AbstractDAO<USMTDictionaryCarName>
    {
        public USMTDictionaryCarNameDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
