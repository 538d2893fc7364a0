/*
 * Creates DAO instances by reflection, resolving a type named like T in T's assembly and handing
 * that type's constructor the unit of work.
 */
using System;

namespace IS.DaldeNia.Platform.DAL.Common
{
    // Фабрика DAO.
    public static class DaoFactory
    {
        public static T GetDAO<T>(UnitOfWorkBase context)
        {
            try
            {
                var assembly = typeof (T).Assembly;

                // Dropping three characters turns "Foo.dll" into "Foo.", so T named BarDAO
                // resolves to "Foo.BarDAO".
                string assemblyNameSpace = assembly.ManifestModule.Name.Substring(0, assembly.ManifestModule.Name.Length - 3);

                return (T)Activator.CreateInstance(assembly.GetType(assemblyNameSpace + typeof(T).Name), context);
            }
            catch (ArgumentNullException e)
            {
                throw new ArgumentNullException("Ошибка при создании объекта DAO.", e);
            }
        }
    }
}
