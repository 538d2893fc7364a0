/*
 * Declares the save contract for operation data access objects, over the generic DAO contract, for
 * any type derived from Operation. Each save returns nothing and hands back error text through its
 * out parameter.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.DAL.Operation
{
    public interface IAbstractOperationDAO<T> : IAbstractDAO<T>
        where T: Core.Data.Operation
    {
        /// <summary>
        /// isTrackerEnabled defaults to true, so callers that omit it keep tracking on.
        /// </summary>
        void Save(T operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber,
                  long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true);

        void SaveWithoutPayment(T operation, long inspector_Id, bool isEdit, out string errorMessage,
                  long personNumber);

        void Save(List<T> operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber,
                  long? paymentDocument_Id);
    }
}
