/*
 * Finds source records of six kinds that have been confirmed or transferred but no longer appear
 * in their current federal report functions, and pairs each with its latest deletion request.
 * GetWithFilter appends one SELECT per requested kind, each giving the same nine columns in the
 * same order. It joins them with UNION ALL and wraps the union in an outer query. That outer query
 * adds the inspectorate code and deletion details and filters by inspectorate, deletion status and
 * a partial Id match. CountCerteficateDeleteInProcessing separately counts certificate deletion
 * requests whose status is outside 2, 3 and 6.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class PlatformUSMTDeletedRecordsViewDAO : AbstractDAO<USMTDeletedRecordsView>
    {
        public PlatformUSMTDeletedRecordsViewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Every flag defaults to false, and with no kind flag set nothing is queried and an empty
        /// list is returned. Status flags only widen which deletion statuses pass, while rows with
        /// no deletion record or with status 6 always pass. A null inspectorate_id keeps every
        /// inspectorate, and a non-blank Record_Id matches anywhere in the Id text.
        /// </summary>
        public List<USMTDeletedRecordsView> GetWithFilter(long? inspectorate_id, bool isCar = false, bool isTempReg = false, bool isAdm = false, bool isCert = false, bool isTempCert = false, bool isSpecDoc = false, bool isNotSent = false , bool isProcessed = false , bool isSent = false , bool isError = false , String Record_Id = null , bool isEndStatus = false)
        {
            // Wrapped in % for a contains match: Record_Id "45" becomes "%45%", so NumDocRegional
            // 1045 matches. Blank input leaves an empty string, which later decides whether the
            // LIKE clause is added at all.
            String xxRecord_Id = (!String.IsNullOrWhiteSpace(Record_Id)) ? "%" + Record_Id + "%" : "";
            // Kept as text because the values are joined straight into an IN list, in flag order;
            // isNotSent with isError gives "0,3".
            List<string> statuses = new List<string>();
            if (isNotSent) { statuses.Add("0"); }
            if (isProcessed) { statuses.Add("1"); }
            if (isSent) { statuses.Add("2"); }
            if (isError) { statuses.Add("3"); }

            String query = String.Empty;

            if (isCar)
            {
                // Car rows get a NumDocAdditional of '1' followed by Car_Id, so Car_Id 57 gives
                // '157'. The NOT EXISTS drops the first character of the Id and compares the rest
                // as a bigint: Id 1234 is looked up as Number 234, and the row survives only when
                // that number is absent from the report function. isEndStatus also narrows the
                // rows to ConfirmStatus 3 or 4.
                query += @"SELECT 
                        	c.Id AS NumDocRegional,
                        	'1' + CONVERT(varchar, c.Car_Id) AS NumDocAdditional,
                        	'Car' AS TableName,
                        	c.PersonName,
                        	'Гос.рег.знак: ' + ISNULL(c.IssuedGrz, ISNULL(c.GrzNumber + ' ','') + ISNULL(c.GrzSerie + ' ','') + ISNULL(CONVERT(varchar, c.GrzRegion),'')) as Data,
                        	c.OperationType,
                        	c.OperationDate,
                        	c.Inspectorate_Id,
                            c.ConfirmStatus
                        FROM dbo.USMTReportFederalCarSet c  
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCar (null, null, null) t2 WHERE t2.Number = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))) " + (isEndStatus ? " AND  ConfirmStatus IN(3,4) " : string.Empty);
            }

            if (isTempReg) 
            {
                // Same shape as the car branch, except that the lookup function receives
                // Current.RegionCode as its third argument and matches on t2.Id.
                var tempRegTable = @"SELECT	
                        	tr.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'TempReg' AS TableName,
                        	tr.PersonName,
                        	'Гос.рег.знак: ' + ISNULL(tr.IssuedGrz, ISNULL(tr.GrzNumber + ' ','') + ISNULL(tr.GrzSerie + ' ','') + ISNULL(CONVERT(varchar, tr.GrzRegion),'')) as Data,
                        	tr.OperationType,
                        	tr.OperationDate,
                        	tr.Inspectorate_Id,
                            tr.ConfirmStatus
                        FROM dbo.USMTReportFederalTempRegSet tr 
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempReg(null, null, " + Current.RegionCode.ToString() + ") t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, tr.Id), 2, LEN(CONVERT(varchar, tr.Id))-1))) " + (isEndStatus ? " AND  ConfirmStatus IN(3,4) " : string.Empty);
                // UNION ALL is prepended only when an earlier branch already produced SQL, so the
                // text never starts with the keyword; rows repeated across branches are kept.
                if (!String.IsNullOrEmpty(query))
                {
                    query += " UNION ALL " + tempRegTable;
                }
                else
                {
                    query += tempRegTable;
                }
               
            }

            if (isAdm)
            {
                // Data shows the protocol when both of its parts exist, otherwise the resolution,
                // and with neither the CASE yields NULL. This kind has no operation type or date,
                // so both are NULL to keep the column list aligned with the other branches.
                var admTable = @"SELECT 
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
                        	av.Inspectorate_Id,
                            av.ConfirmStatus
                        FROM dbo.USMTReportFederalAdministrativeViolationSet av 
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalAdministrativeViolation (null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, av.Id), 2, LEN(CONVERT(varchar, av.Id)) - 1))) " + (isEndStatus ? " AND  ConfirmStatus IN(3,4) " : string.Empty);
                if (!String.IsNullOrEmpty(query))
                {
                    query += " UNION ALL " + admTable;
                }
                else
                {
                    query += admTable;
                }
            }

            if (isCert)
            {
                // A certificate is dropped if its stripped Id is in either the certificate or the
                // temporary certificate function. It is also dropped if the temporary certificate
                // set holds the same Id with a later successful transfer. Missing transfer dates
                // are replaced by one fixed early constant, so any dated row counts as later than
                // an undated one.
                var certTable = @"SELECT
                        	cer.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'Certificate' AS TableName,
                        	ISNULL(cer.Surname + ' ', '') + ISNULL(cer.Firstname + ' ', '') + ISNULL(cer.Middlename + ' ', '') AS PersonName,
                        	ISNULL(cer.Serie + ' ', '') + ISNULL(cer.Number + ' ', '') as Data,
                        	NULL AS OperationType,
                        	cer.OperationDate,
                        	cer.Inspectorate_Id,
                            cer.ConfirmStatus
                        FROM dbo.USMTReportFederalCertificateSet cer  
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempCertificate(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, cer.Id), 2, LEN(CONVERT(varchar, cer.Id)) - 1))) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCertificate(null, null) t3 WHERE t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, cer.Id), 2, LEN(CONVERT(varchar, cer.Id)) - 1))) AND 
                        NOT EXISTS(SELECT * FROM dbo.USMTReportFederalTempCertificateSet t4 WHERE t4.Id = cer.Id AND ISNULL(t4.LastSuccessfulTransferDate, '19000101') > ISNULL(cer.LastSuccessfulTransferDate, '19000101')) " + (isEndStatus ? " AND  ConfirmStatus IN(3,4) " : string.Empty);
                if (!String.IsNullOrEmpty(query))
                {
                    query += " UNION ALL " + certTable;
                }
                else
                {
                    query += certTable;
                }
            }

            if (isTempCert)
            {
                // Mirrors the certificate branch, but the later-transfer check runs against the
                // certificate set. For a shared Id, only the copy with the later transfer is
                // listed, and both are listed when the dates tie.
                var tempCertTable = @"SELECT
                        	tc.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'TempCertificate' AS TableName,
                        	ISNULL(tc.Surname + ' ', '') + ISNULL(tc.Firstname + ' ', '') + ISNULL(tc.Middlename + ' ', '') AS PersonName,
                        	ISNULL(tc.Serie + ' ', '') + ISNULL(tc.Number + ' ', '') as Data,
                        	NULL AS OperationType,
                        	tc.OperationDate,
                        	tc.Inspectorate_Id,
                            tc.ConfirmStatus
                        FROM dbo.USMTReportFederalTempCertificateSet tc 
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempCertificate(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, tc.Id), 2, LEN(CONVERT(varchar, tc.Id)) - 1))) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCertificate(null, null) t3 WHERE t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, tc.Id), 2, LEN(CONVERT(varchar, tc.Id)) - 1))) AND
                        NOT EXISTS(SELECT * FROM dbo.USMTReportFederalCertificateSet t4 WHERE t4.Id = tc.Id AND ISNULL(t4.LastSuccessfulTransferDate, '19000101') > ISNULL(tc.LastSuccessfulTransferDate, '19000101')) " + (isEndStatus ? " AND  ConfirmStatus IN(3,4) " : string.Empty);
                if (!String.IsNullOrEmpty(query))
                {
                    query += " UNION ALL " + tempCertTable;
                }
                else
                {
                    query += tempCertTable;
                }
            }

            if (isSpecDoc)
            {
                // Special documents carry no person, so PersonName is NULL. Data joins subtype
                // name, serie and number and skips any part that is NULL.
                var specDocTable = @"SELECT 
                        	sd.Id AS NumDocRegional,
                        	NULL AS NumDocAdditional,
                        	'SpecialDocument' AS TableName,
                        	NULL AS PersonName,
                        	ISNULL(sd.SubtypeName + ' ', '') + ISNULL(sd.Serie + ' ', '') + ISNULL(sd.Number + ' ', '') as Data,
                        	NULL AS OperationType,
                        	sd.OperationDate,
                        	sd.Inspectorate_Id,
                            sd.ConfirmStatus
                        FROM dbo.USMTReportFederalSpecialDocumentSet sd  
                        WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND 
                        NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalSpecialDocument(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, sd.Id), 2, LEN(CONVERT(varchar, sd.Id)) - 1))) " + (isEndStatus ? " AND  ConfirmStatus IN(3,4) " : string.Empty);
                if (!String.IsNullOrEmpty(query))
                {
                    query += " UNION ALL " + specDocTable;
                }
                else
                {
                    query += specDocTable;
                }
            }
            
            // Null when no status flag is set. That switches the outer filter to the fallback,
            // which admits only rows without a deletion status or with status 6.
            string statusIds = statuses.Count > 0 ? string.Join(",", statuses) : null;

            // Only the kind flags count here; status flags alone never produce a query.
            if (isCar | isAdm | isCert | isSpecDoc | isTempCert | isTempReg)
            {
            // Each union row is LEFT JOINed to its deletion records, so records never requested
            // for deletion still appear with null deletion fields, and several information
            // messages for one deletion give several rows. ISNULL({0}, t.Inspectorate_Id) makes a
            // null inspectorate_id filter nothing. The NOT EXISTS keeps only the deletion with the
            // latest DeletionDate per NumDocRegional; where d is null the comparison is unknown,
            // so the row stays. The LIKE clause is added only for a non-blank Record_Id, though
            // xxRecord_Id is always passed as {1}.
            return _unitOfWork.ExecuteQuery<USMTDeletedRecordsView>(@"SELECT 
                    t.*,
                    i.Code as InspectorateCode,
                    d.DeletionDate,
                    d.DeletionCause,
                    d.Status,
                    im.ResultText
                FROM( " + query + @" ) t
                    LEFT JOIN USMTDeletedRecordsSet d on t.NumDocRegional = d.NumDocRegional
                    LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                    LEFT JOIN dbo.InspectorateSet i on i.Id = t.Inspectorate_Id 
                    WHERE
                    t.Inspectorate_Id = ISNULL({0}, t.Inspectorate_Id) " +
                    (statusIds != null ? " AND ((d.Status IS NULL OR d.Status = " + "6" + 
                    ") OR d.Status IN (" + statusIds + ")) " : "AND (d.Status IS NULL OR d.Status = " + "6" + ") ") + 
                    " AND NOT EXISTS (SELECT * From USMTDeletedRecordsSet dd where dd.DeletionDate > d.DeletionDate and dd.NumDocRegional = d.NumDocRegional) " +
                                                (!String.IsNullOrWhiteSpace(xxRecord_Id) ? "AND CAST(t.NumDocRegional AS nvarchar) LIKE {1}" : ""), inspectorate_id, xxRecord_Id).ToList();
            }
            else
            {
                return new List<USMTDeletedRecordsView>();
            }
        }

        /// <summary>
        /// Counts deletion requests for both certificate kinds whose Status is outside 2, 3 and 6.
        /// COUNT(Status) skips rows with a null Status, and First reads the single row that the
        /// aggregate returns.
        /// </summary>
        public int CountCerteficateDeleteInProcessing()
        {
            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(Status) FROM USMTDeletedRecordsSet WHERE Status NOT IN ({0},{1},{2}) AND TableName IN ({3}, {4})",
                                2, 
                                3, 
                                6, 
                                "Certificate", 
                                "TempCertificate").First();
        }
    }
}
