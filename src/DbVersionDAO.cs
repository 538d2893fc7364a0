/*
 * Reads the single row of database version parameters, either through raw SQL that blanks
 * UsmtVersion or through the entity set, and rejects a table holding zero rows or several rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

// ReSharper disable once CheckNamespace
namespace IS.DaldeNia.Platform.DAL.Common
{
    // DAO для таблицы базы данных с информацией о версии.
    public class DbVersionDAO : AbstractDAO<DbVersion>
    {
        public DbVersionDAO(UnitOfWorkBase context) : base(context) { }

        public override List<DbVersion> GetAll()
        {
            // UsmtVersion is selected as NULL so the query still fills every DbVersion column
            // without reading that value.
            return _unitOfWork.ExecuteQuery<DbVersion>(@"SELECT [Id],[RegionCode],[InspectorateCode],[WorkplaceCode],[Version],NULL AS [UsmtVersion],[BuildVersion] FROM [DbVersionSet]").ToList();
        }

        public DbVersion Get()
        {
            var items = _unitOfWork.ExecuteQuery<DbVersion>(@"SELECT [Id],[RegionCode],[InspectorateCode],[WorkplaceCode],[Version],NULL AS [UsmtVersion],[BuildVersion] FROM [DbVersionSet]").ToList();

            // Exactly one row must exist; both other cases throw instead of returning a default.
            if (items.Count > 1)
            {
                throw new ApplicationException("Найдено несколько записей с параметрами базы данных.");
            }
            if (items.Count == 0)
            {
                throw new ApplicationException("Не найдена запись с параметрами базы данных.");
            }
            return items[0];
        }

        public DbVersion GetUsmtVersion()
        {
            // Unlike Get, this loads through the entity set, so UsmtVersion is not forced to NULL
            // here.
            var items = DbSet.ToList();

            if (items.Count > 1)
            {
                throw new ApplicationException("Найдено несколько записей с параметрами базы данных.");
            }
            if (items.Count == 0)
            {
                throw new ApplicationException("Не найдена запись с параметрами базы данных.");
            }
            return items[0];
        }
    }
}
