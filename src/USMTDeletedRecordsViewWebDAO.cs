/*
 * Lists federal report records that were confirmed or transferred but whose source record no
 * longer exists, so that they can be marked for deletion. GetWithFilterWithPagging joins one
 * SELECT per chosen document kind with UNION ALL, adds the latest deletion entry and its message,
 * and loads the caller's selected Ids into a per-call table to compute MarkedForSending. It then
 * returns either one page plus a count or just the identifying columns. MarkForSending takes those
 * rows and writes a deletion record and message for each one, rejecting certificates.
 * CountCerteficateDeleteInProcessing counts certificate deletions in the remaining statuses.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// The listing queries run on the inherited _unitOfWork, while MarkForSending opens a separate
    /// UnitOfWorkPlatform for each row.
    /// </summary>
    public class USMTDeletedRecordsViewWebDAO : AbstractDAO<USMTDeletedRecordsView>
    {
        public USMTDeletedRecordsViewWebDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork)
        {
          
        }

       /// <summary>
        /// Генерация запроса для получения данных на отдел
       /// </summary>
        public List<USMTDeletedRecordsView> GetWithFilterWithPagging(bool isGetIds, long? inspectorate_id, bool isCar, bool isTempReg, bool isAdm, bool isCert, bool isTempCert, bool isSpecDoc, bool isNotSent, bool isProcessed, bool isSent, bool isError, string Record_Id, int start, int limit, string sort, string search, string customSearch, out int count, List<long> selectedItemsId)
        {
            // count stays 0 in Id mode and when no document kind is chosen.
            count = 0;
            // Becomes "%value%" for a substring match on NumDocRegional, or empty to skip that
            // filter.
            string Id = (!string.IsNullOrWhiteSpace(Record_Id)) ? "%" + Record_Id + "%" : "";
            // The chosen statuses are shown in addition to rows with no deletion entry or a
            // Resolved one, which are always included.
            List<string> listStatus = new List<string>();
            if (isNotSent)
            {
                listStatus.Add(((int)StatusUSMTDeleted.NotTransferred).ToString());
            }
            if (isProcessed)
            {
                listStatus.Add(((int)StatusUSMTDeleted.Processed).ToString());
            }
            if (isSent)
            {
                listStatus.Add(((int)StatusUSMTDeleted.MarkedForSending).ToString());
            }
            if (isError)
            {
                listStatus.Add(((int)StatusUSMTDeleted.Error).ToString());
            }
            string html = string.Empty;
            // Every kind yields the same eight columns in the same order, as UNION ALL requires. A
            // row qualifies when ConfirmStatus is 3 or it has been transferred at least once, and
            // no source row matches the report Id with its first digit removed.
            if (isCar)
            {
                // NumDocAdditional is "1" put in front of Car_Id, so Car_Id 42 gives "142"; the
                // other kinds return NULL there. This check matches the function's Number column
                // rather than Id.
                html += @"SELECT 
                        	c.Id AS NumDocRegional,
                        	'1' + CONVERT(varchar, c.Car_Id) AS NumDocAdditional,
                        	'Car' AS TableName,
                        	c.PersonName,
                        	'Гос.рег.знак: ' + ISNULL(c.IssuedGrz, ISNULL(c.GrzNumber + ' ','') + ISNULL(c.GrzSerie + ' ','') + ISNULL(CONVERT(varchar, c.GrzRegion),'')) as Data,
                        	c.OperationType,
                        	c.OperationDate,
                        	c.Inspectorate_Id
                        FROM dbo.USMTReportFederalCarSet c  
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCar (null, null, null) t2 WHERE t2.Number = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))) ";
            }
            if (isTempReg)
            {
                // The function receives the current region code as inlined text. The local named
                // Car_Id holds this kind's SELECT, and the later blocks reuse the same name.
                string Car_Id = @"SELECT	
                        	tr.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'TempReg' AS TableName,
                        	tr.PersonName,
                        	'Гос.рег.знак: ' + ISNULL(tr.IssuedGrz, ISNULL(tr.GrzNumber + ' ','') + ISNULL(tr.GrzSerie + ' ','') + ISNULL(CONVERT(varchar, tr.GrzRegion),'')) as Data,
                        	tr.OperationType,
                        	tr.OperationDate,
                        	tr.Inspectorate_Id
                        FROM dbo.USMTReportFederalTempRegSet tr 
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempReg(null, null, " + Current.RegionCode.ToString() + @") t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, tr.Id), 2, LEN(CONVERT(varchar, tr.Id))-1))) ";

                // UNION ALL goes only between parts, so the first chosen kind starts the text.
                if (!String.IsNullOrEmpty(html))
                {
                    html = html + " UNION ALL " + Car_Id;
                }
                else
                {
                    html += Car_Id;
                }
            }
            if (isAdm)
            {
                // Data shows the protocol when both its series and number are set, otherwise the
                // resolution, otherwise NULL.
                string Car_Id = @"SELECT 
                        	av.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'AdmViolation' AS TableName,
                        	av.PersonName,
                        	CASE
                        		WHEN av.ProtocolSerie IS NOT NULL AND av.ProtocolNumber IS NOT NULL THEN 'Протокол: ' + av.ProtocolSerie + ' ' + av.ProtocolNumber
                        		WHEN av.ResolutionSerie IS NOT NULL AND av.ResolutionNumber IS NOT NULL THEN 'Постановление: ' + av.ResolutionSerie + ' ' + av.ResolutionNumber
                        	END AS Data,
                        	NULL AS OperationType,
                        	NULL AS OperationDate,
                        	av.Inspectorate_Id
                        FROM dbo.USMTReportFederalAdministrativeViolationSet av 
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalAdministrativeViolation (null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, av.Id), 2, LEN(CONVERT(varchar, av.Id)) - 1))) ";

                if (!String.IsNullOrEmpty(html))
                {
                    html = html + " UNION ALL " + Car_Id;
                }
                else
                {
                    html += Car_Id;
                }
            }
            if (isCert)
            {
                // Besides the two function checks, a certificate is hidden when a temporary
                // certificate with the same Id was transferred later. A missing transfer date
                // falls back to a fixed early value, so any real date compares as later.
                string Car_Id = @"SELECT
                        	cer.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'Certificate' AS TableName,
                        	ISNULL(cer.Surname + ' ', '') + ISNULL(cer.Firstname + ' ', '') + ISNULL(cer.Middlename + ' ', '') AS PersonName,
                        	ISNULL(cer.Serie + ' ', '') + ISNULL(cer.Number + ' ', '') as Data,
                        	NULL AS OperationType,
                        	cer.OperationDate,
                        	cer.Inspectorate_Id
                        FROM dbo.USMTReportFederalCertificateSet cer  
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempCertificate(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, cer.Id), 2, LEN(CONVERT(varchar, cer.Id)) - 1))) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCertificate(null, null) t3 WHERE t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, cer.Id), 2, LEN(CONVERT(varchar, cer.Id)) - 1))) AND 
                        NOT EXISTS(SELECT * FROM dbo.USMTReportFederalTempCertificateSet t4 WHERE t4.Id = cer.Id AND ISNULL(t4.LastSuccessfulTransferDate, '19000101') > ISNULL(cer.LastSuccessfulTransferDate, '19000101')) ";

                if (!String.IsNullOrEmpty(html))
                {
                    html = html + " UNION ALL " + Car_Id;
                }
                else
                {
                    html += Car_Id;
                }
            }
            if (isTempCert)
            {
                // Mirrors the certificate block with the roles swapped. For a shared Id only the
                // one transferred later is listed, and when the dates are equal both appear.
                string Car_Id = @"SELECT
                        	tc.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'TempCertificate' AS TableName,
                        	ISNULL(tc.Surname + ' ', '') + ISNULL(tc.Firstname + ' ', '') + ISNULL(tc.Middlename + ' ', '') AS PersonName,
                        	ISNULL(tc.Serie + ' ', '') + ISNULL(tc.Number + ' ', '') as Data,
                        	NULL AS OperationType,
                        	tc.OperationDate,
                        	tc.Inspectorate_Id
                        FROM dbo.USMTReportFederalTempCertificateSet tc 
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempCertificate(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, tc.Id), 2, LEN(CONVERT(varchar, tc.Id)) - 1))) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCertificate(null, null) t3 WHERE t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, tc.Id), 2, LEN(CONVERT(varchar, tc.Id)) - 1))) AND
                        NOT EXISTS(SELECT * FROM dbo.USMTReportFederalCertificateSet t4 WHERE t4.Id = tc.Id AND ISNULL(t4.LastSuccessfulTransferDate, '19000101') > ISNULL(tc.LastSuccessfulTransferDate, '19000101')) ";

                if (!String.IsNullOrEmpty(html))
                {
                    html = html + " UNION ALL " + Car_Id;
                }
                else
                {
                    html += Car_Id;
                }
            }
            if (isSpecDoc)
            {
                // Special documents carry no person, so PersonName is NULL.
                string Car_Id = @"SELECT 
                        	sd.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'SpecialDocument' AS TableName,
                        	NULL AS PersonName,
                        	ISNULL(sd.SubtypeName + ' ', '') + ISNULL(sd.Serie + ' ', '') + ISNULL(sd.Number + ' ', '') as Data,
                        	NULL AS OperationType,
                        	sd.OperationDate,
                        	sd.Inspectorate_Id
                        FROM dbo.USMTReportFederalSpecialDocumentSet sd  
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalSpecialDocument(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, sd.Id), 2, LEN(CONVERT(varchar, sd.Id)) - 1))) ";

                if (!String.IsNullOrEmpty(html))
                {
                    html = html + " UNION ALL " + Car_Id;
                }
                else
                {
                    html += Car_Id;
                }
            }
            String statusStr = listStatus.Count > 0 ? String.Join(",", listStatus) : null;
            // With no kind chosen, html is empty, and the method returns an empty list without
            // touching the database.
            if (isCar | isAdm | isCert | isSpecDoc | isTempCert | isTempReg)
            {
                // Keeps only the deletion entry with the latest DeletionDate for each
                // NumDocRegional. Rows with no deletion entry still pass, because comparing with
                // their null date matches nothing. Each message joined to a deletion entry yields
                // its own row.
                string query = @"SELECT
                    t.NumDocRegional AS Id,
                    t.*,
                    i.Code as InspectorateCode,
                    d.DeletionDate,
                    d.DeletionCause,
                    d.Status,
                    im.ResultText
                FROM( " + html + @" ) t
                    LEFT JOIN USMTDeletedRecordsSet d on t.NumDocRegional = d.NumDocRegional
                    LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                    LEFT JOIN dbo.InspectorateSet i on i.Id = t.Inspectorate_Id 
                    WHERE
                    t.Inspectorate_Id = ISNULL({0}, t.Inspectorate_Id) "
                    + ((statusStr != null) ? " AND ((d.Status IS NULL OR d.Status = " + ((int)StatusUSMTDeleted.Resolved).ToString() + ") OR d.Status IN (" + statusStr + ")) " : "AND (d.Status IS NULL OR d.Status = " + ((int)StatusUSMTDeleted.Resolved).ToString() + ") ") + " AND NOT EXISTS (SELECT * From USMTDeletedRecordsSet dd where dd.DeletionDate > d.DeletionDate and dd.NumDocRegional = d.NumDocRegional) "

                    + (!string.IsNullOrWhiteSpace(Id) ? "AND CAST(t.NumDocRegional AS nvarchar) LIKE {1}" : "");

                // A Guid in "N" format gives 32 hex characters, so each call works on its own
                // table named temp plus that value, created in dbo.
                string tableNumber = Guid.NewGuid().ToString("N");

                // Drops any leftover table of the same name, then creates it with a clustered
                // index on Id so that the EXISTS lookups below can seek by Id.
                StringBuilder commandBuilder = new StringBuilder($"If(OBJECT_ID('temp{tableNumber}') Is Not Null) Begin" +
                    $" Drop Table temp{tableNumber} End; create table temp{tableNumber}( Id bigint);" +
                                $" CREATE CLUSTERED INDEX [IX_Id] ON [dbo].[temp{tableNumber}] (" +
                                $"	[Id] ASC" +
                                $") WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON, FILLFACTOR = 100) ON [PRIMARY]"
                               );
                int insertedCount = 0;
                _unitOfWork.ExecuteCommand(commandBuilder.ToString());
                commandBuilder.Clear();
                // Sends inserts in batches of 1000 statements. For example, 2500 Ids are sent
                // after 1000 and 2000, and the last 500 go in the final flush.
                for (int i = 0; i < selectedItemsId.Count; i++)
                {
                    commandBuilder.Append($"insert into temp{tableNumber} VALUES({selectedItemsId[i]}); ");
                    insertedCount++;
                    if (insertedCount % 1000 == 0)
                    {
                        _unitOfWork.ExecuteCommand(commandBuilder.ToString());
                        commandBuilder.Clear();
                    }
                }
                // Sends the remainder. With an empty selection insertedCount is 0 and 0 % 1000 is
                // 0, so nothing is sent.
                if (insertedCount % 1000 != 0)
                {
                    _unitOfWork.ExecuteCommand(commandBuilder.ToString());
                    commandBuilder.Clear();
                }
                // MarkedForSending is 1 for rows whose Id was inserted into the selection table.
                query = $"SELECT * FROM(SELECT CAST(CASE WHEN EXISTS(Select * from temp{tableNumber} where Id=t.Id)THEN 1 ELSE 0 END AS BIT ) AS MarkedForSending , * FROM({query.Replace("CAST(0 as bit) AS MarkedForSending", "")}) t) t ";
                // customSearch goes straight onto the flagged query, so it can filter on
                // MarkedForSending. Both fragments must begin with AND to follow WHERE 1=1.
                if( !string.IsNullOrWhiteSpace(customSearch))
                {
                    query = query + " WHERE 1=1 " + customSearch;
                }
                // The extra wrapper gives search its own WHERE after any customSearch clause.
                if( !string.IsNullOrWhiteSpace(search))
                {
                    query = $@"SELECT * FROM ({query}) t";
                    query =  query + " WHERE 1=1 " + search;
                }
                if (!isGetIds)
                {
                    // The count must run first, because the page query ends with the Drop Table
                    // that removes the selection table.
                    count = _unitOfWork.ExecuteQuery<int>($@"SELECT Count(Id) FROM ({query}) t", inspectorate_id, Id).First();
                    return _unitOfWork.ExecuteQuery<USMTDeletedRecordsView>(GetPagingWithIndex(query, start, limit, sort) + $"; Drop Table temp{tableNumber};", inspectorate_id, Id).ToList();
                }
                else
                {
                    // Id mode returns only Id, NumDocRegional, NumDocAdditional and TableName,
                    // without paging. These are the fields that MarkForSending reads.
                    query = $@"select t.Id,t.NumDocRegional,t.NumDocAdditional,t.TableName from({query})t";
                    query = $@"SELECT Id,NumDocRegional,NumDocAdditional,TableName FROM(SELECT CAST(CASE WHEN EXISTS(Select * from temp{tableNumber} where Id=t.Id)THEN 1 ELSE 0 END AS BIT ) AS MarkedForSending , * FROM({query.Replace("CAST(0 as bit) AS MarkedForSending", "")}) t) t ";
                    // The Drop Table is appended to this final query, so the table lives only
                    // until it runs.
                    return _unitOfWork.ExecuteQuery<USMTDeletedRecordsView>($"{ query}; " + $"Drop Table temp{tableNumber};", inspectorate_id, Id).ToList();
                }
            }
            return new List<USMTDeletedRecordsView>();
        }

        /// <summary>
        /// Пометить записи на удаление
        /// </summary>
        public void MarkForSending(List<USMTDeletedRecordsView> list, string deletionCause, bool isAuto = false)
        {
            // Each item gets its own UnitOfWorkPlatform and SaveChanges. When a certificate item
            // throws, items whose SaveChanges already ran keep their changes.
            foreach (var item in list)
            {
                if (item.TableName != "Certificate" && item.TableName != "TempCertificate")
                {
                    using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                    {
                        USMTDeletedRecords ret = new USMTDeletedRecordsDAO(unitOfWork).AddRecord(item.NumDocRegional, item.NumDocAdditional, Current.RegionCode, DateTime.Now, deletionCause, item.TableName);
                        // Sets the status to NotTransferred and saves only when a message was
                        // created; otherwise SaveChanges is not called here.
                        if (new PlatformUSMTInformationMessageDAO(unitOfWork).CreateDeletedRecord(ret, isAuto) != null)
                        {
                            ret.Status = (int)StatusUSMTDeleted.NotTransferred;
                            unitOfWork.SaveChanges();
                        }
                    }
                }
                else
                {
                    throw new ApplicationException("Удаление удостоверений недоступно.");
                }
                    
            }
        }

        public int CountCerteficateDeleteInProcessing()
        {
            // Counts deletion entries for both certificate tables whose Status is none of
            // MarkedForSending, Error or Resolved. COUNT(Status) skips rows whose Status is NULL.
            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(Status) FROM USMTDeletedRecordsSet WHERE Status NOT IN ({0},{1},{2}) AND TableName IN ({3}, {4})", (int)StatusUSMTDeleted.MarkedForSending, (int)StatusUSMTDeleted.Error, (int)StatusUSMTDeleted.Resolved, "Certificate", "TempCertificate").First();
        }
    }
}
