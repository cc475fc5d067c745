/*
 * Turns a DBProviderType into the matching ADO.NET provider factory by looking up its invariant
 * name in DbProviderFactories.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;

namespace ZendeLia
{
    public static class DbFactory
    {
        /// <summary>
        /// Method that returns a specific database provider factory.
        /// </summary>
        /// <param name="ProviderType">Type of database (e.g. PervasiveDB, SQLServerDB, MySqlDB)</param>
        public static DbProviderFactory GetFactory(DBProviderType ProviderType)
        {
            string factoryName;
            // Each supported type maps to one registered invariant name; any other value throws
            // NotImplementedException before any lookup.
            switch (ProviderType)
            {
                case DBProviderType.Pervasive:
                    factoryName = @"Pervasive.Data.SqlClient";
                    break;

                case DBProviderType.SqlServer:
                    factoryName = @"System.Data.SqlClient";
                    break;

                case DBProviderType.MySql:
                    factoryName = @"MySql.Data.MySqlClient";
                    break;
                
                case DBProviderType.SQLite:
                    factoryName = @"System.Data.Sqlite";
                    break;

                default:
                    throw new NotImplementedException("The specified DBProviderType has not been defined in DbFactory::GetNameString().");
            }

            DbProviderFactory factory = null;

            // A failed lookup, such as a provider that isn't registered, shows a message box and
            // returns null, so callers must check for null before creating connections.
            try
            {
                factory = DbProviderFactories.GetFactory(factoryName);
            }
            catch (Exception Ex)
            {
                MessageBox.Show(string.Format("Error creating DB provider factory for '{0}':\n\n{1}\n\n{2}", factoryName, Ex.Message, Ex.ToString()));
            }

            return factory;
        }
    }
}
