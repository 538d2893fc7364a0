/*
 * Reads and loads inspectorates, which are identified by region code plus inspectorate code. Most
 * list queries default to Current.RegionCode and sort by Code, and two of them treat code 0 apart.
 * LoadList inserts missing rows and renames existing ones, saves once, and then runs
 * spFillCarNames.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using System.Data.Entity;

// ReSharper disable once CheckNamespace
namespace IS.DaldeNia.Platform.DAL.Common
{
    // DAO для Инспекции.
    public class InspectorateDAO : AbstractDAO<Inspectorate>, IInspectorateDAO
    {
        public InspectorateDAO(UnitOfWorkBase context) : base(context) { }

        protected override IQueryable<Inspectorate> DbSetView
        {
            get {
                return
                    DbSet;
            }
        }

        public Inspectorate Get(int regionCode, int inspectorateCode)
        {
            // SingleOrDefault returns null when the pair is absent and throws if the pair is
            // duplicated.
            return DbSet.SingleOrDefault(x => x.RegionCode == regionCode && x.Code == inspectorateCode);
        }

        public override List<Inspectorate> GetAll()
        {
            return DbSetView.Where(x=> x.RegionCode == Current.RegionCode).OrderBy(x => x.Code).ToList();
        }

        public List<Inspectorate> GetAll(byte? regionCode)
        {
            return DbSetView.Where(x => x.RegionCode == regionCode).OrderBy(x => x.Code).ToList();
        }


        public void LoadList(List<Inspectorate> list)
        {
            foreach (var item in list)
            {
                // Id is derived from both codes: region 77 with code 5 gives 77005.
                int id = (item.RegionCode.Value * 1000) + item.Code.Value;
                // One lookup per item; existing rows are matched by their codes, not by the
                // derived id.
                Inspectorate inspectorate = DbSet.SingleOrDefault(x => x.RegionCode == item.RegionCode && x.Code == item.Code);

                if (inspectorate == null)
                {
                    // Name fills two constructor arguments, and fields the incoming item does not
                    // supply are passed as null.
                    Add(new Inspectorate(item.RegionCode.Value, item.Code.Value, item.Name, item.Name, item.ShortPrintName, item.SubjectRfGenitivePrintName, item.AccusativePrintName, null, null, null, null, null, null, item.IsUniversal,
                        item.CountInspectors, item.Kid, item.Kdoc, item.KBKForAdmViolation, null, null, null, item.BossName, item.BossPost, item.KBKForStateFee, item.KBKForFee, item.CodeForFSSP, item.TerritoryFSSPCode) { Id = id });
                }
                else
                {
                    // Existing rows only get their Name updated; the other incoming fields are
                    // ignored.
                    inspectorate.Name = item.Name;
                }
            }
            _unitOfWork.SaveChanges();

            // Runs after SaveChanges so the procedure sees the inserted and renamed rows.
            _unitOfWork.ExecuteCommand("exec spFillCarNames");
        }

        public List<Inspectorate> GetAllWithoutZeroInspectorate(byte? regionCode = null)
        {
            // A null argument falls back to Current.RegionCode, and code 0 is excluded.
            return DbSetView.Where(x => x.RegionCode == (regionCode!= null ? regionCode : Current.RegionCode) && x.Code != 0).OrderBy(x => x.Code).ToList();
        }

        public Inspectorate GetZeroInspectorate(byte? currentRegionCode = null)
        {
            // Same region fallback, but picks the row whose code is 0, or null if there is none.
            return DbSetView.Where(x => x.RegionCode == (currentRegionCode != null ? currentRegionCode : Current.RegionCode) && x.Code == 0).OrderBy(x => x.Code).FirstOrDefault();
        }

        public Inspectorate GetByCode(int? inspCode)
        {
           // Matches on Code alone, across every region, and returns the first hit.
           return DbSetView.FirstOrDefault(e => e.Code == inspCode);
        }

        public Inspector GetInspectorInInspectorate(long inspectorateId)
        {
            return _unitOfWork.DbSet<Inspector>().FirstOrDefault(x => x.Inspectorate_Id == inspectorateId);
        }

        public List<Inspectorate> GetInspectoratesWithInspectors()
        {
            // Inspectors whose login contains "[Удален]" are skipped; Distinct collapses
            // inspectorates shared by several inspectors.
            return
                _unitOfWork.DbSet<Inspector>().Include(x => x.Inspectorate).Where(l => !l.Login.Contains("[Удален]")).Select(o => o.Inspectorate).Distinct().ToList();

        }
    }
}
