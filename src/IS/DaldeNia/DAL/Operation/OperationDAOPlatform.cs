/*
 * Reads and changes operations through Entity Framework queries and raw SQL run by the unit of
 * work with positional placeholders. The existence checks cast the result to a bit that maps to
 * bool, and the single-value lookups return null when no row matches. Reads by id wrap any failure
 * in ApplicationException. CanCreateOperation combines the session's region, a region option and
 * the inspector's flag.
 */
using System.Data;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
	public abstract class OperationDAOPlatform : AbstractOperationDAOPlatform<Platform.Core.Data.Operation>
	{
		public OperationDAOPlatform(UnitOfWorkBase context)
			: base(context)
		{
		}

		/// <summary>
		/// EXISTS always yields exactly one row, so Single cannot fail on an empty result.
		/// </summary>
		public bool HasOperation(long person_Id)
		{
			return _unitOfWork.ExecuteQuery<bool>(
				@"SELECT CAST(CASE WHEN EXISTS(SELECT * FROM OperationSet WHERE Person_Id = {0}) THEN 1 ELSE 0 END AS bit)", person_Id)
					.Single();
		}

		public bool HasStatement(string ePGUStatement_Id)
		{
			return _unitOfWork.ExecuteQuery<bool>(
				@"SELECT CAST(CASE WHEN EXISTS(SELECT * FROM OperationSet WHERE EPGUStatement_Id = {0}) THEN 1 ELSE 0 END AS bit)", ePGUStatement_Id)
					.Single();
		}

		/// <summary>
		/// Placeholder {1} is pguId and {0} is the operation id, matching the argument order.
		/// </summary>
		public void SetPguId(long operationId, string pguId)
		{
			_unitOfWork.ExecuteCommand(@"Update OperationSet SET EPGUStatement_Id={1} WHERE Id = {0}", operationId, pguId);
		}

		/// <summary>
		/// True when an inspector from an inspectorate other than Current.Inspectorate_Id entered
		/// an operation for the person.
		/// </summary>
		public bool HasOperationAddedOtherInspectorate(long person_Id)
		{
			return _unitOfWork.ExecuteQuery<bool>(
				@"SELECT CAST(CASE WHEN EXISTS(SELECT * FROM OperationSet o JOIN InspectorSet i ON i.Id = o.Inspector_Id WHERE Person_Id = {0} AND i.Inspectorate_Id <> {1}) THEN 1 ELSE 0 END AS bit)", person_Id, Platform.DAL.Common.Current.Inspectorate_Id)
					.Single();
		}
		/// <summary>
		/// Получаем Id человека по ID операции
		/// </summary>
		public long? GetPersonIdById(long id)
		{
			// FirstOrDefault gives null when no operation has this id.
			return _unitOfWork.ExecuteQuery<long?>("SELECT Person_Id FROM OperationSet WHERE Id = {0}", id).FirstOrDefault();
		}

		public long? GetPersonIdByEPGUStatementId(string ePGUStatement_Id)
		{
			return _unitOfWork.ExecuteQuery<long?>("SELECT Person_Id FROM OperationSet WHERE EPGUStatement_Id = {0}", ePGUStatement_Id).FirstOrDefault();
		}

		/// <summary>
		/// Rewrites every operation that carries the old statement id; newPguId fills {0} and
		/// oldPguId fills {1}.
		/// </summary>
		public void UpdateForNewPguId(string oldPguId, string newPguId)
		{
			_unitOfWork.ExecuteCommand("Update OperationSet Set EPGUStatement_Id={0} Where EPGUStatement_Id={1}", newPguId, oldPguId);
		}

		/// <summary>
		/// Проверка может ли инспектор добавлять операции
		/// </summary>
		public bool CanCreateOperation()
		{
			// Returns false only when the region code is 48, option 139 exists with ValueData "1",
			// and the inspector's IsAllowAlwaysCreateOperation is not true. Every other case,
			// including a missing option, returns true.
			int regionCodeSPB = 48;
			if (Platform.DAL.Common.Current.RegionCode == regionCodeSPB)
			{
				var dao = new PlatformRegionOptionDAO(_unitOfWork);
				var option = dao.Get(139);
				if (option != null && option.ValueData == "1")
				{
					if (Platform.DAL.Common.Current.Inspector.IsAllowAlwaysCreateOperation == true)
						return true;
					else
						return false;
				}
				else
					return true;
			}
			return true;
		}

		/// <summary>
		/// Also loads each paid action's PaidActionType; Single throws for an unknown id.
		/// </summary>
		public Platform.Core.Data.Operation GetByIdWithPaidAction(long id)
		{
			return
				DbSetView.Include(x => x.PaidAction.Select(e=>e.PaidActionType))
				.Single(x => x.Id == id);
		}

		/// <summary>
		/// Any failure, including Single finding no row, is rethrown with the view type and the
		/// full inner message.
		/// </summary>
		public override Platform.Core.Data.Operation GetById(long id)
		{
			try
			{
				return DbSetView.Include(x => x.PaidAction).Single(x => x.Id == id);
			}
			catch (System.Exception ex)
			{
				throw new System.ApplicationException(
					string.Format("Ошибка при получении объекта {0}.{1}", DbSetView.GetType(), ExceptionHelper.GetFullMessage(ex)));
			}
		}

		public Platform.Core.Data.Operation GetByIdWithInspector(long id)
		{
			try
			{
				Platform.Core.Data.Operation result = GetById(id);
				// The cast throws if Inspector_Id is null, and that error or one from GetById is
				// wrapped again, so messages can nest.
				result.Inspector = new InspectorDAO(_unitOfWork).GetById((long)result.Inspector_Id);
				return result;
			}
			catch (System.Exception ex)
			{
				throw new System.ApplicationException(
					string.Format("Ошибка при получении объекта {0}.{1}", DbSetView.GetType(), ExceptionHelper.GetFullMessage(ex)));
			}
		}

		public override void Delete(long id)
		{
			// DeleteStateSpecialDocumentAndPhotocopy runs before the operation row is removed.
			DeleteStateSpecialDocumentAndPhotocopy(id);
			Platform.Core.Data.Operation operation =
				new Platform.Core.Data.Operation()
				{
					Id = id
				};

			// Attaching a stub that holds only the Id and marking it Deleted removes the row
			// without loading it first.
			DbSet.Attach(operation);
			_unitOfWork._context.Entry(operation).State = System.Data.Entity.EntityState.Deleted;
			_unitOfWork.SaveChanges();
		}

		public Platform.Core.Data.Operation GetOperationByPersonAndTypeOperationForWeek(long personId, long type)
		{
			// Returns the first match, or null, dated between DateHelper.StartOfDay of now minus
			// seven days and DateHelper.EndOfDay of now.
			return _unitOfWork.ExecuteQuery<Platform.Core.Data.Operation>("SELECT * FROM OperationSet WHERE Person_Id = {0} AND OperationType_Id = {1} AND OperationDate BETWEEN {2} AND {3}", personId, type, DateHelper.StartOfDay(System.DateTime.Now.AddDays(-7)), DateHelper.EndOfDay(System.DateTime.Now)).FirstOrDefault();
		}

		public long? GetOperationType(long id)
		{
			return _unitOfWork.ExecuteQuery<long?>("SELECT OperationType_Id FROM OperationSet WHERE Id = {0}", id).FirstOrDefault();
		}

		/// <summary>
		/// Получение названия типа операции по Id
		/// </summary>
		public string GetOperationTypeNameById(long operationTypeId)
		{
			return _unitOfWork.ExecuteQuery<string>("SELECT Name FROM OperationTypeSet Where Id={0}", operationTypeId).FirstOrDefault();
		}
	}
}
