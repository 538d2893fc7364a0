/*
 * Base for data-access classes, giving each the unit of work it works through.
 */
namespace IS.DaldeNia.Platform.DAL.Common
{
    public class AbstractDAO
    {
        public UnitOfWorkBase _unitOfWork;

        public AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            this._unitOfWork = unitOfWork;
        }
    }
}
