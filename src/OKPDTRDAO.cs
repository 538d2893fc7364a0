/*
 * Exposes the OKPDTR entity through the base DAO with no added queries.
 */
using IS.DaldeNia.Platform.Core.Data;

// ReSharper disable once CheckNamespace
namespace IS.DaldeNia.Platform.DAL.Common
{
    public class OKPDTRDAO : AbstractDAO<OKPDTR>
    {
        public OKPDTRDAO(UnitOfWorkBase context) : base(context) { }
    }
}
