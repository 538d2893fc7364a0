namespace IS.DaldeNia.Platform.DAL.Common
{
    using System.Collections.Generic;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Reflection;
    using IS.DaldeNia.Platform.Core.Data;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.Entity;

    /// <summary>
    /// Entity context that maps the EDMX model. Code-first model building is blocked.
    /// </summary>
    public class MainContextPlatform : System.Data.Entity.DbContext
    {
        public IEnumerable<ObjectStateEntry> GetAllObjectStateEntries()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ObjectStateManager.GetObjectStateEntries(
                EntityState.Unchanged |
                EntityState.Added |
                EntityState.Deleted |
                EntityState.Modified);
        }

        /// <summary>
        /// Detaches each tracked entity. A failure on one entity is ignored, so the rest are still
        /// detached.
        /// </summary>
        public void ClearEntities()
        {
            try
            {
                var allEntitites = GetAllObjectStateEntries();
                foreach (var objectStateEntry in allEntitites)
                {
                    try
                    {
                        if (objectStateEntry.State != EntityState.Detached && objectStateEntry.Entity != null)
                        {
                            ((IObjectContextAdapter)this).ObjectContext.Detach(objectStateEntry.Entity);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new System.ApplicationException("Ошибка при очистке контекста.", ex);
            }
        }

        public MainContextPlatform(string connectionString)
            : base(connectionString)
        {
            // Also loads entity types from the IS.DaldeNia.Core.Data assembly into the metadata
            // workspace.
            if (((IObjectContextAdapter)this).ObjectContext != null)
            {
                ((IObjectContextAdapter)this).ObjectContext.MetadataWorkspace.LoadFromAssembly(Assembly.Load("IS.DaldeNia.Core.Data"));
            }

            // Lazy loading is off, so related data loads only through explicit includes or
            // queries.
            this.Configuration.LazyLoadingEnabled = false;

            this.Database.Connection.StateChange += new System.Data.StateChangeEventHandler(Connection_StateChange);
        } // public MainContextPlatform(string connectionString)

        /// <summary>
        /// Each time the connection opens, tags the session with CONTEXT_INFO so server-side
        /// logging can see the current inspector.
        /// </summary>
        private void Connection_StateChange(object sender, System.Data.StateChangeEventArgs e)
        {
            // нет смысла устанавливать инфо контекст если соединение НЕ открылось
            if (e.OriginalState == ConnectionState.Open || e.CurrentState != ConnectionState.Open)
                return;

            if (Current.Inspector != null)
            {
                SqlConnection con = (SqlConnection)((System.Data.Entity.Core.EntityClient.EntityConnection)((IObjectContextAdapter)this).ObjectContext.Connection).StoreConnection;

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }

                if (Current.EnableLogs)
                {
                    // Tag format is "TALTATOR" followed by the inspector id left-padded with zeros to
                    // 17 characters, 20 characters in all.
                    new SqlCommand("DECLARE @context_info varbinary(128);SET @context_info = CAST('" +
                        "TALTATOR" + Current.Inspector_Id.ToString().PadLeft(17, '0') +
                        "' AS varbinary(128));SET CONTEXT_INFO @context_info", con).ExecuteNonQuery();
                }
            }
        }

        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // The model comes from the EDMX metadata. Building it by convention would throw here.
            throw new UnintentionalCodeFirstException();
        }

        public System.Data.Entity.DbSet<Inspectorate> InspectorateSet { get; set; }
        public System.Data.Entity.DbSet<Inspector> InspectorSet { get; set; }
        public System.Data.Entity.DbSet<Region> RegionSet { get; set; }
        public System.Data.Entity.DbSet<OptionType> OptionTypeSet { get; set; }
        public System.Data.Entity.DbSet<Option> OptionSet { get; set; }
        public System.Data.Entity.DbSet<DbVersion> DbVersionSet { get; set; }
        public System.Data.Entity.DbSet<RegionOption> RegionOptionSet { get; set; }
        public System.Data.Entity.DbSet<SynchronizationLog> SynchronizationLogSet { get; set; }
        public System.Data.Entity.DbSet<SynchronizationLogType> SynchronizationLogTypeSet { get; set; }
        public System.Data.Entity.DbSet<InspectorRole> InspectorRoleSet { get; set; }
        public System.Data.Entity.DbSet<Role> RoleSet { get; set; }
        public System.Data.Entity.DbSet<LogSelect> LogSelectSet { get; set; }
        public System.Data.Entity.DbSet<SmevLog> SmevLogSet { get; set; }
        public System.Data.Entity.DbSet<InspectorateSync> InspectorateSyncSet { get; set; }
        public System.Data.Entity.DbSet<Person> PersonSet { get; set; }
        public System.Data.Entity.DbSet<USMTCarDeregistrationOperation> USMTCarDeregistrationOperationSet { get; set; }
        public System.Data.Entity.DbSet<USMTCarRestrictionAboutRegistration> USMTCarRestrictionAboutRegistrationSet { get; set; }
        public System.Data.Entity.DbSet<USMTCheckupOperationCar> USMTCheckupOperationCarSet { get; set; }
        public System.Data.Entity.DbSet<USMTCommonCertificateOperation> USMTCommonCertificateOperationSet { get; set; }
        public System.Data.Entity.DbSet<USMTDeletedRecords> USMTDeletedRecordsSet { get; set; }
        public System.Data.Entity.DbSet<USMTDictionaryCarName> USMTDictionaryCarNameSet { get; set; }
        public System.Data.Entity.DbSet<USMTDictionarySpecialDocumentType> USMTDictionarySpecialDocumentTypeSet { get; set; }
        public System.Data.Entity.DbSet<USMTError> USMTErrorSet { get; set; }
        public System.Data.Entity.DbSet<USMTExcludeDateFromTheRegistry> USMTExcludeDateFromTheRegistrySet { get; set; }
        public System.Data.Entity.DbSet<USMTInformationMessage> USMTInformationMessageSet { get; set; }
        public System.Data.Entity.DbSet<USMTReportFederalAdministrativeViolationSet> USMTReportFederalAdministrativeViolationSetSet { get; set; }
        public System.Data.Entity.DbSet<USMTReportFederalCarSet> USMTReportFederalCarSetSet { get; set; }
        public System.Data.Entity.DbSet<USMTReportFederalCertificateSet> USMTReportFederalCertificateSetSet { get; set; }
        public System.Data.Entity.DbSet<USMTReportFederalSpecialDocumentSet> USMTReportFederalSpecialDocumentSetSet { get; set; }
        public System.Data.Entity.DbSet<USMTReportFederalTempCertificateSet> USMTReportFederalTempCertificateSetSet { get; set; }
        public System.Data.Entity.DbSet<USMTReportFederalTempRegSet> USMTReportFederalTempRegSetSet { get; set; }
        public System.Data.Entity.DbSet<USMTUnavailableDocuments> USMTUnavailableDocumentsSet { get; set; }
        public System.Data.Entity.DbSet<USMTUnload> USMTUnloadSet { get; set; }
        public System.Data.Entity.DbSet<USMTWrittenOrStealingSpecialDocument> USMTWrittenOrStealingSpecialDocumentSet { get; set; }
        public System.Data.Entity.DbSet<EventTypeMessage> EventTypeMessageSet { get; set; }
        public System.Data.Entity.DbSet<RecordsToDelete> RecordsToDeleteSet { get; set; }
        public System.Data.Entity.DbSet<Notification> NotificationSet { get; set; }
        public System.Data.Entity.DbSet<NotificationType> NotificationTypeSet { get; set; }
        public System.Data.Entity.DbSet<Photocopy> PhotocopySet { get; set; }
        public System.Data.Entity.DbSet<EPGUInspectorateMapping> EPGUInspectorateMappingSet { get; set; }
        public System.Data.Entity.DbSet<Operation> OperationSet { get; set; }
        public System.Data.Entity.DbSet<OperationType> OperationTypeSet { get; set; }
        public System.Data.Entity.DbSet<ActionType> ActionTypeSet { get; set; }
        public System.Data.Entity.DbSet<OperationSpecialDocument> OperationSpecialDocumentSet { get; set; }
        public System.Data.Entity.DbSet<PaidAction> PaidActionSet { get; set; }
        public System.Data.Entity.DbSet<PaidActionType> PaidActionTypeSet { get; set; }
        public System.Data.Entity.DbSet<SubmittedDocument> SubmittedDocumentSet { get; set; }
        public System.Data.Entity.DbSet<Payment> PaymentSet { get; set; }
        public System.Data.Entity.DbSet<PaymentDocument> PaymentDocumentSet { get; set; }
        public System.Data.Entity.DbSet<PaymentDocumentType> PaymentDocumentTypeSet { get; set; }
        public System.Data.Entity.DbSet<ActivityType> ActivityTypeSet { get; set; }
        public System.Data.Entity.DbSet<SpecialDocument> SpecialDocumentSet { get; set; }
        public System.Data.Entity.DbSet<SpecialDocumentType> SpecialDocumentTypeSet { get; set; }
        public System.Data.Entity.DbSet<SpecialDocumentBlock> SpecialDocumentBlockSet { get; set; }
        public System.Data.Entity.DbSet<SpecialDocumentState> SpecialDocumentStateSet { get; set; }
        public System.Data.Entity.DbSet<SpecialDocumentStateType> SpecialDocumentStateTypeSet { get; set; }
        public System.Data.Entity.DbSet<Subtype> SubtypeSet { get; set; }
        public System.Data.Entity.DbSet<OperationSpecialDocumentPurpose> OperationSpecialDocumentPurposeSet { get; set; }
        public System.Data.Entity.DbSet<Supplier> SupplierSet { get; set; }
        public System.Data.Entity.DbSet<RegionReceiptInvoiceWaybill> RegionReceiptInvoiceWaybillSet { get; set; }
        public System.Data.Entity.DbSet<InspectorateSpecialDocumentBlock> InspectorateSpecialDocumentBlockSet { get; set; }
        public System.Data.Entity.DbSet<InspectorateReceiptInvoiceWaybill> InspectorateReceiptInvoiceWaybillSet { get; set; }
        public System.Data.Entity.DbSet<KnownPayment> KnownPaymentSet { get; set; }
        public System.Data.Entity.DbSet<UnknownPayment> UnknownPaymentSet { get; set; }
        public System.Data.Entity.DbSet<OKATO> OKATOSet { get; set; }
        public System.Data.Entity.DbSet<AdjustmentPayment> AdjustmentPaymentSet { get; set; }
        public System.Data.Entity.DbSet<PaymentGroup> PaymentGroupSet { get; set; }
        public System.Data.Entity.DbSet<KBK> KBKSet { get; set; }
        public System.Data.Entity.DbSet<Core.Data.Domain.TableSavedParamColums> TableSavedParamColumsSet { get; set; }
        public System.Data.Entity.DbSet<DelegatedRights> DelegatedRightsSet { get; set; }
        public System.Data.Entity.DbSet<OKPDTR> OKPDTRSet { get; set; }
        public System.Data.Entity.DbSet<NetMachine> NetMachineSet { get; set; }
    } // public class MainContextPlatform 
}
