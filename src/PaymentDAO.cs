/*
 * Data access for Payment records, which link a payment document to a paid action and carry the
 * amount applied. Read methods filter the shared DbSet with eager Includes. AddPaidAction and
 * AutoAddPaidAction work through the same unit of work, so entities they load or create stay in
 * that context. AutoAddPaidAction matches a person's open payment documents to unpaid actions by
 * KBK. It adds the new Payment objects to both sides' collections, and when the actions cannot be
 * fully covered it detaches them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Transactions;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Payments are queried through the inherited DbSet and _unitOfWork.
    /// </summary>
    public class PaymentDAO : AbstractDAO<Payment>
    {
        public PaymentDAO(UnitOfWorkBase context) : base(context)
        { }

        /// <summary>
        /// Returns all payments of one document with their PaidAction loaded; an unknown id gives
        /// an empty list.
        /// </summary>
        public List<Payment> Load(long paymentDocument_Id)
        {
            return DbSet
                .Where(x => x.PaymentDocument_Id == paymentDocument_Id)
                .Include(x => x.PaidAction)
                .ToList();
        }

        /// <summary>
        /// Returns true only when the payment already has a PaidAction. Otherwise it loads the paid
        /// action and its payments, computes the remaining price, and returns false. Single throws
        /// if either id matches no row.
        /// </summary>
        public bool AddPaidAction(long paidActionId, long paymentId)
        {
            bool result = default(Boolean);
            // The read-committed scope is required by the ambient transaction; Complete is reached
            // only if no query throws.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                Payment payment = _unitOfWork.DbSet<Payment>()
                    .Include(x => x.PaymentDocument)
                    .Single(x => x.Id == paymentId);
                if (payment.PaidAction == null)
                {
                    //Проверяем: вдруг требование и так уже покрыто поступившими платежами
                    PaidAction paidAction = _unitOfWork.DbSet<PaidAction>()
                        .Include(x => x.Payment)
                        .Single(x => x.Id == paidActionId);
                    // Price is nullable, so rest stays null when Price is null; for example, Price
                    // 500 with payments of 200 and 100 gives 200.
                    decimal? rest = paidAction.Price;
                    foreach (var pay in paidAction.Payment)
                        rest = rest - pay.Price;
                }
                else
                    result = true;
                scope.Complete();
            }
            return result;
        }

        // Нужно для удаления из базы вновь созданных платежей
        public void DeletePaymentOnPaidAction(PaidAction paidAction)
        {
            // This stays an IQueryable, so each Count and First call runs the query again against
            // the database.
            var payment = DbSet.Where(x => x.PaidAction.Id == paidAction.Id);
            // The count is taken once, so First is called exactly that many times, once per
            // matching payment.
            for (int i = 0, count = payment.Count(); i < count; i++)
                DeleteFromLocal(payment.First());
        }

        //Автоматическое создание соответствий платежей и требований
        //paymentDocument_Id - реквизит, который рассматривается первым
        public bool AutoAddPaidAction(List<PaidAction> listPaidAction, long? personNumber, long? paymentDocument_Id, out string errorMessage, bool isClearPaidAction = false)
        {
            // An empty errorMessage together with the return value tells callers which outcome
            // occurred.
            errorMessage = "";
            // These GetAll results are not kept; the calls only load the sets through the shared
            // unit of work.
            new PaidActionTypeDAO(_unitOfWork).GetAll();
            new PaymentDocumentTypeDAO(_unitOfWork).GetAll();
            new KbkDAO(_unitOfWork).GetAll();//Зачитываются все кбк
            foreach (PaidAction paidAction in listPaidAction)
            {
                if (paidAction.InternalPaidActionType.KBK == null)
                {
                    errorMessage += "\nОтсутствует КБК в типе действия " + paidAction.InternalPaidActionType.Code;
                }
            }
            // Returns true when any action type lacks a KBK, with every missing code listed in
            // errorMessage.
            if (errorMessage != string.Empty)
                return true;

            List<Payment> paymentList = new List<Payment>();
            // Only actions with a positive Rest take part; if none remain, nothing is bound and
            // false is returned.
            List<PaidAction> paidActionList = listPaidAction.Where(x => x.Rest > 0).ToList();
            if (paidActionList.Count == 0)
                return false;
            // Documents from other inspectorates are allowed only when region option 160 equals
            // "1" and the client is online.
            bool _allowPaymentsBindingFromOtherInspectorate = new PlatformRegionOptionDAO(new UnitOfWorkPlatform()).Get(160L).ValueData == "1" && Current.IsOnlineClient;

            // Gathers the person's unclosed known payments, plus unclosed unknown payments that
            // have an AdjustmentPayment, as one candidate list.
            List<PaymentDocument> paymentDocumentList = _unitOfWork.DbSet<KnownPayment>()
                .Include(x => x.Payment.Select(e => e.PaidAction))
                .Where(x => x.Person.Number == personNumber && (_allowPaymentsBindingFromOtherInspectorate || x.Inspectorate.Id == Current.Inspectorate_Id) && x.IsClosed != true)
                .AsEnumerable<PaymentDocument>()
                .Union(_unitOfWork.DbSet<UnknownPayment>()
                    .Include(x => x.Payment.Select(e => e.PaidAction))
                    .Include(x => x.AdjustmentPayment)
                    .Where(x => x.Person.Number == personNumber && x.AdjustmentPayment != null && (_allowPaymentsBindingFromOtherInspectorate || x.Inspectorate.Id == Current.Inspectorate_Id) && x.IsClosed != true)
                    .AsEnumerable<PaymentDocument>())
                .ToList();

            // There is one pass per action. Each pass takes the first action whose Rest is
            // currently largest; with rests 300 and 100, the first pass picks the 300 action.
            for (int i = 0; i < paidActionList.Count; i++)
            {
                decimal maxSummary = paidActionList.Max(x => x.Rest);
                PaidAction paidAction = paidActionList.First(x => x.Rest == maxSummary);
                // A known payment matches when its KBK equals the type's KBK or its non-null
                // OldKBK. An unknown payment is matched by its adjustment KBK in the same way.
                IEnumerable<PaymentDocument> tempPaymentDocumentList =
                    paymentDocumentList.OfType<KnownPayment>()
                        .Where(x => x.KBK == paidAction.InternalPaidActionType.KBK || paidAction.InternalPaidActionType.OldKBK != null && x.KBK == paidAction.InternalPaidActionType.OldKBK)
                        .ToList<PaymentDocument>()
                    .Union(paymentDocumentList.OfType<UnknownPayment>()
                        .Where(x => x.AdjustmentPayment.KBKAdjustment == paidAction.InternalPaidActionType.KBK || paidAction.InternalPaidActionType.OldKBK != null && x.AdjustmentPayment.KBKAdjustment == paidAction.InternalPaidActionType.OldKBK)
                        .ToList<PaymentDocument>());
                List<PaymentDocument> tempPaymentDocumentListTemp;
                // When a preferred document id is given, it sorts first (key 0) and the rest
                // follow by PaymentDate; otherwise all are sorted by PaymentDate.
                if (paymentDocument_Id != null)
                    tempPaymentDocumentListTemp = (from x in tempPaymentDocumentList
                                                   orderby (x.Id != paymentDocument_Id ? 1 : 0), x.PaymentDate
                                                   select x).ToList();
                else
                    tempPaymentDocumentListTemp = (from x in tempPaymentDocumentList
                                                   orderby x.PaymentDate
                                                   select x).ToList();
                foreach (PaymentDocument document in tempPaymentDocumentListTemp)
                {
                    if (document.Rest > 0)
                    {
                        // The amount is the smaller of the two rests; an action rest of 300
                        // against a document rest of 200 creates a payment of 200.
                        decimal summ = Math.Min(paidAction.Rest, document.Rest);
                        if (summ > 0)
                        {
                            Payment payment = new Payment(summ, paidAction.Id,
                                document.Id, paidAction, document);
                            // The payment is added to both navigation collections and also kept in
                            // paymentList, so it can be detached later.
                            document.Payment.Add(payment);
                            paidAction.Payment.Add(payment);
                            paymentList.Add(payment);//создаются платежи, которые в дальнейшем используются для добавления
                        }
                    }
                }
            }
            // If any rest is still positive, every created payment is detached and the method
            // returns true. False means the action rests sum to zero or less.
            if (paidActionList.Sum(x => x.Rest) > 0)
            {
                foreach (Payment payment in paymentList)
                {
                    _unitOfWork.Detach(payment);
                }
                return true;
            }
            return false;
        }

        public void LoadByPaidActionId(long Id)
        {
            // Loads the action's payments into the context without returning them.
            DbSet.Where(x => x.PaidAction.Id == Id).Load();
        }

        /// <summary>
        /// Looks up each payment with a PaidAction again through that action's Payment collection
        /// and returns the instance with the same Id; payments without an action are left out.
        /// </summary>
        public List<Payment> GetByPaymentDocumentId(long paymentDocument_Id)
        {
            var documentPayments = DbSet
                .Include(x => x.PaidAction)
                .Where(x => x.PaymentDocument_Id == paymentDocument_Id)
                .ToList();
            List<Payment> payments = new List<Payment>();
            foreach (var payment in documentPayments)
            {
                if (payment.PaidAction != null)
                {
                    foreach (var chargePayment in new PaidActionDAO(_unitOfWork).GetById(payment.PaidAction.Id).Payment)
                    {
                        if (chargePayment.Id == payment.Id)
                            payments.Add(chargePayment);
                    }
                }
            }
            return payments;
        }

        /// <summary>
        /// Both date bounds are inclusive on PresentationDate, and only documents with a positive
        /// MoneySum are included.
        /// </summary>
        public List<Payment> GetPayntedPaymentStubRange(DateTime dateStart, DateTime dateEnd)
        {
            return DbSet
                .Include(e => e.PaymentDocument)
                .Include(e => e.PaidAction)
                .Include(e => e.PaidAction.PaidActionType)
                .Include(e => e.PaidAction.PaidActionType.PaymentGroup)
                .Include(e => e.PaymentDocument.Person)
                .Include(e => e.PaymentDocument.Inspectorate)
                .Where(e => e.PaymentDocument.MoneySum > 0 && e.PaymentDocument.PresentationDate >= dateStart && e.PaymentDocument.PresentationDate <= dateEnd)
                .ToList();
        }

        /// <summary>
        /// Selects payments by their action's Operation_Id, with the same related entities eagerly
        /// loaded.
        /// </summary>
        public List<Payment> GetPaymentByOperationid(long operationId)
        {
            return DbSet
                .Include(e => e.PaymentDocument)
                .Include(e => e.PaidAction)
                .Include(e => e.PaidAction.PaidActionType)
                .Include(e => e.PaidAction.PaidActionType.PaymentGroup)
                .Include(e => e.PaymentDocument.Person)
                .Include(e => e.PaymentDocument.Inspectorate)
                .Where(e => e.PaidAction.Operation_Id == operationId)
                .ToList();
        }
    }
}
