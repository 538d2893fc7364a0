/*
 * Exposes the generic AbstractDAO data access for USMTCarRestrictionAboutRegistration records
 * without adding members.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTCarRestrictionAboutRegistrationDAO : AbstractDAO<USMTCarRestrictionAboutRegistration>
    {
        public USMTCarRestrictionAboutRegistrationDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }
    }

}
