/*
 * Looks up payment document types by short name through the base DAO's DbSetView. Get uses one
 * fixed short name; both return null on no match and throw on several.
 */
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class PaymentDocumentTypeDAO : AbstractDAO<PaymentDocumentType>
    {
        public PaymentDocumentTypeDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public PaymentDocumentType Get()
        {
            return DbSetView.SingleOrDefault(x => x.ShortName == "КВ");
        }

        public PaymentDocumentType GetOnShortName(string shortName)
        {
            return DbSetView.SingleOrDefault(x => x.ShortName == shortName);
        }

    }
}
