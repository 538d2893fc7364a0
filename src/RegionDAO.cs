/*
 * Reads Region records by code or by name, limited to active ones, and returns all regions with
 * their names in upper case.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
	public class RegionDAO : AbstractDAO<Region>
	{
		public RegionDAO(UnitOfWorkBase context)
			: base(context)
		{
		}

		public Region Get(int code)
		{
			return DbSet
					.FirstOrDefault(x => x.Code == code && x.IsActive == true);
		}

		public Region GetByName(string name)
		{
			return DbSet.FirstOrDefault(x => x.Name == name && x.IsActive == true);
		}

        /// <summary>
        /// Unlike Get and GetByName, this includes inactive regions; names are upper-cased in
        /// memory with the current culture after loading.
        /// </summary>
        public override List<Region> GetAll()
        {
            var result = DbSetView.ToList();
            result.ForEach(x => x.Name = x.Name.ToUpper());
            return result;
        }
    }
}
