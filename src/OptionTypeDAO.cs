/*
 * Gives data access to OptionType records through the shared generic base class and its unit of
 * work.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
	public class OptionTypeDAO : AbstractDAO<OptionType>
	{
		public OptionTypeDAO(UnitOfWorkBase context)
			: base(context)
		{
		}
	}
}
