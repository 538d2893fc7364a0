using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Domain;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Слой доступа для таблицы TableSavedParamColums
    /// </summary>
    public class TableSavedParamColumsDAO : AbstractDAO<TableSavedParamColums>
    {

        /// <summary>
        /// Конструктор доступа
        /// </summary>
        /// <param name="context">Объект соединения</param>
        public TableSavedParamColumsDAO(UnitOfWorkBase context) : base(context) { }

        /// <summary>
        /// Возможность расширения запроса
        /// </summary>
        protected override IQueryable<TableSavedParamColums> DbSetView
        {
            // Loads the related Inspector in the same query, so reads through this view need no
            // separate lookup.
            get { return base.DbSetView.Include(x => x.Inspector); }
        }

        /// <summary>
        /// Получить список параметров по пользователю
        /// </summary>
        /// <param name="сontrollerName">Тип контроллера</param>
        /// <param name="inspector_id"></param>
        /// <returns>Список параметров</returns>
        public List<TableSavedParamColums> GetByType(string сontrollerName, long inspector_id)
        {
            try
            {
                // Matching is exact and case-sensitive on the database side only as far as its
                // collation allows; no match gives an empty list.
                return DbSet.Where(x => x.ControllerName == сontrollerName && x.Inspector_Id == inspector_id).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка получения параметров колонок для таблице", ex);
            }
        }

        /// <summary>
        /// Получить список параметров по пользователю
        /// </summary>
        /// <param name="inspector_id"></param>
        /// <returns>Список параметров</returns>
        public List<TableSavedParamColums> GetByinspector_id(long inspector_id)
        {
            try
            {
                return DbSet.Where(x => x.Inspector_Id == inspector_id).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка получения параметров колонок для таблице", ex);
            }
        }

        /// <summary>
        /// Удаление параметров по типу
        /// </summary>
        /// <param name="сontrollerName">Тип контроллера</param>
        /// <param name="inspector_id"></param>
        public void DeleteByType(string сontrollerName, long inspector_id)
        {
            try
            {
                // Deletes one row at a time by Id; nothing is saved here, so saving is left to the
                // caller's unit of work.
                var tableParams = GetByType(сontrollerName, inspector_id);
                foreach (var item in tableParams)
                {
                    Delete(item.Id);
                }
            }
            catch
            {
                // The original exception is not attached, so its cause is lost to the caller.
                throw new Exception("Ошибка очистки параметров таблицы по типу");
            }
        }
    }
}
