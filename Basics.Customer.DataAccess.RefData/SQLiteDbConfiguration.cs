/*
 * Registers the System.Data.SQLite ADO.NET and EF6 providers in code, so Entity Framework can find
 * their factories and provider services, resolve a factory from a SQLite connection and build a
 * connection from a bare file name.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace Basics.Customer.DataAccess.RefData
{
    /// <summary>Registers System.Data.SQLite as the EF provider of the reference database, without a config file.</summary>
    public class SQLiteDbConfiguration : DbConfiguration
    {
        public SQLiteDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The provider services come from the EF6 factory but are registered under the
            // System.Data.SQLite invariant name.
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new SQLiteProviderFactoryResolver());
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
        }

        private class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                // Connections of any other type go to the standard DbProviderFactories lookup.
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }

        /// <summary>Opens a context created with a file name alone (RefDataContext()) on that SQLite file.</summary>
        private class SQLiteConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                // Text that contains = is taken as a full connection string; anything else becomes
                // a data source, so refdata.db gives Data Source=refdata.db.
                return new SQLiteConnection(nameOrConnectionString.Contains("=") ? nameOrConnectionString : "Data Source=" + nameOrConnectionString);
            }
        }
    }
}
