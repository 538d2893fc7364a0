/*
 * Reads inspectorates from the view ordered by Code, optionally within one region, and merges an
 * incoming list into the table. The merge adds missing inspectorates keyed by region and code and
 * renames existing ones. It then commits once and runs the spFillCarNames procedure.
 */
using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common {
	public class InspectorateWebDAO : InspectorateDAO {

		public InspectorateWebDAO(UnitOfWorkBase context) : base(context) { }

		public List<Inspectorate> GetAllByRegion(byte? region = null) {
			if (region.HasValue) {
				return DbSetView.Where(x => x.RegionCode == region).OrderBy(x => x.Code).ToList();
			} else {
				return DbSetView.OrderBy(x => x.Code).ToList();
			}
		}

		/// <summary>
		/// Returns a Code 0 inspectorate. Without a region it may come from any region, since every
		/// candidate shares Code 0.
		/// </summary>
		public Inspectorate GetZeroInspectorateByRegion(byte? region = null) {
			if (region.HasValue) {
				return DbSetView.Where(x => x.RegionCode == region && x.Code == 0).OrderBy(x => x.Code).FirstOrDefault();
			} else {
				return DbSetView.Where(x => x.Code == 0).OrderBy(x => x.Code).FirstOrDefault();
			}
		}

		public void LoadListWeb(List<Inspectorate> list, out int countNewItem) {
			countNewItem = 0;
			foreach (var item in list) {
				// The new Id packs both codes: RegionCode 14 and Code 5 give 14005. A null
				// RegionCode or Code throws InvalidOperationException.
				int id = (item.RegionCode.Value * 1000) + item.Code.Value;
				// SingleOrDefault throws if two rows share the same region and code.
				Inspectorate inspectorate = DbSet.SingleOrDefault(x => x.RegionCode == item.RegionCode && x.Code == item.Code);
				if (inspectorate == null) {
					Inspectorate newInspectorate = new Inspectorate(
						item.RegionCode.Value,
						item.Code.Value,
						item.Name,
						item.Name,
						item.ShortPrintName,
						item.SubjectRfGenitivePrintName,
						item.AccusativePrintName,
						null,
						null,
						null,
						null,
						null,
						null,
						item.IsUniversal,
						item.CountInspectors,
						item.Kid,
						item.Kdoc,
						item.KBKForAdmViolation,
						null,
						null,
						null,
						item.BossName,
						item.BossPost,
						item.KBKForStateFee,
						item.KBKForFee,
						item.CodeForFSSP,
						item.TerritoryFSSPCode) {
						Id = id
					};
					Add(newInspectorate);
					countNewItem++;
				} else {
					inspectorate.Name = item.Name;
				}
			}
			// One SaveChanges covers all additions and renames, and the stored procedure runs only
			// after it.
			_unitOfWork.SaveChanges();
			_unitOfWork.ExecuteCommand("exec spFillCarNames");
		}
	}
}
