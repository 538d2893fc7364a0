/*
 * Queries special document states, eager-loading the inspector and sometimes the document. A
 * document's active state is the one ranked first in its own state collection, either by state
 * type Level or by ChangeDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Common
{
	public class SpecialDocumentStatePlatformDAO : AbstractDAO<SpecialDocumentState>
	{
		public SpecialDocumentStatePlatformDAO(UnitOfWorkBase context)
			: base(context)
		{
		}

		/// <summary>
		/// Replaces the base view query so that it loads the inspector and the document along with
		/// each state.
		/// </summary>
		protected override IQueryable<SpecialDocumentState> DbSetView
		{
			get
			{
				return DbSet.Include(x => x.Inspector).Include(x => x.SpecialDocument);
			}
		}

		/// <summary>
		/// Picks the state with the highest type Level, so for levels 1, 3 and 2 the level-3 state
		/// is returned; Single throws if no state matches.
		/// </summary>
		public SpecialDocumentState GetActiveState(long SpecialDocument_Id)
		{
			return DbSet.Include(x => x.Inspector).Single(x => x.SpecialDocument.Id == SpecialDocument_Id && x.Id ==
				x.SpecialDocument.SpecialDocumentState.OrderByDescending(u => u.SpecialDocumentStateType.Level).FirstOrDefault().Id);
		}

		/// <summary>
		/// Uses the same match as GetActiveState but returns null instead of throwing.
		/// </summary>
		public SpecialDocumentState GetActiveStateCheck(long SpecialDocument_Id)
		{
			return DbSet.Include(x => x.Inspector).FirstOrDefault(x => x.SpecialDocument.Id == SpecialDocument_Id && x.Id ==
				x.SpecialDocument.SpecialDocumentState.OrderByDescending(u => u.SpecialDocumentStateType.Level).FirstOrDefault().Id);
		}

		/// <summary>
		/// Ranks by latest ChangeDate instead of Level.
		/// </summary>
		public SpecialDocumentState GetActiveStateByChangedate(long SpecialDocument_Id)
		{
			return DbSet.Include(x => x.Inspector).Single(x => x.SpecialDocument.Id == SpecialDocument_Id && x.Id ==
				x.SpecialDocument.SpecialDocumentState.OrderByDescending(a => a.ChangeDate).FirstOrDefault().Id);
		}


		/// <summary>
		/// Returns at most two states of type 1 or 7, newest ChangeDate first.
		/// </summary>
		public List<SpecialDocumentState> GetReturnStates(long SpecialDocument_Id)
		{
			return DbSet.Include(x => x.Inspector).Where(x => x.SpecialDocument.Id == SpecialDocument_Id && (x.SpecialDocumentStateType_Id == 1L
				|| x.SpecialDocumentStateType_Id == 7L)).OrderByDescending(x => x.ChangeDate).Take(2).ToList();
		}

		/// <summary>
		/// Returns every state of the given type for any document in the block.
		/// </summary>
		public List<SpecialDocumentState> GetStateByBlockId(long SpecialDocumentBlock_Id, long stateType_Id)
		{
			return DbSet.Include(x => x.SpecialDocument).Where(x => x.SpecialDocument.SpecialDocumentBlock.Id == SpecialDocumentBlock_Id &&
				x.SpecialDocumentStateType_Id == stateType_Id).ToList();
		}

		#region PrivateMethods
		private string GetPaging(string s, int start, int limit, string sort)
		{
			return String.Format("select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort, s, start + 1, start + limit, sort);
		}
		#endregion
	}
}
