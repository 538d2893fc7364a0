/*
 * Exposes USMTErrorDAO to the web layer, adding only a constructor that passes the unit of work to
 * it.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTErrorWebDAO : USMTErrorDAO
    {
        public USMTErrorWebDAO(UnitOfWorkBase context) : base(context)
        { }
    }
}
