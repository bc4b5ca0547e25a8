/*
 * Builds the schema of a SQLite reference database from the Entity Framework store model, and does
 * so only when the file has no table at all. InitializeDatabase opens the context's connection if
 * needed and counts the tables in sqlite_master. If there are none, it reads the store-space
 * entity container and runs one CREATE TABLE per entity set, with the text built by
 * CreateTableSql. Only tables, columns, nullability and primary keys are written.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace Basics.Customer.DataAccess.RefData
{
    /// <summary>
    /// Initializer of the reference database: when the SQLite file has no table yet, creates one table for
    /// each entity set of the EF store model, with its columns and primary key.
    /// </summary>
    public class RefDataInitializer : IDatabaseInitializer<RefDataContext>
    {
        /// <summary>The tables come from the compiled model's store metadata, so the builder itself is not kept.</summary>
        public RefDataInitializer(DbModelBuilder modelBuilder)
        {
        }

        public void InitializeDatabase(RefDataContext context)
        {
            var connection = context.Database.Connection;
            // The connection is closed at the end only if it was closed on entry, so a connection
            // the caller opened stays open.
            bool wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed) connection.Open();
            try
            {
                using (var count = connection.CreateCommand())
                {
                    count.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                    // Any existing table, even one unrelated to the model, makes the whole step a
                    // no-op, so a file that already has some tables is never completed.
                    if ((long)count.ExecuteScalar() > 0) return;
                }

                var workspace = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace;
                // Single throws unless the store model has exactly one entity container.
                var container = workspace.GetItems<EntityContainer>(DataSpace.SSpace).Single();
                foreach (var set in container.BaseEntitySets.OfType<EntitySet>())
                {
                    using (var create = connection.CreateCommand())
                    {
                        create.CommandText = CreateTableSql(set);
                        create.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                if (wasClosed) connection.Close();
            }
        }

        private static string CreateTableSql(EntitySet set)
        {
            var keys = set.ElementType.KeyMembers.Select(k => k.Name).ToList();
            // Only a single-column, store-generated identity key becomes INTEGER PRIMARY KEY
            // AUTOINCREMENT, the form SQLite needs for autoincrement; in that case no separate
            // PRIMARY KEY clause is added.
            var identity = set.ElementType.KeyProperties.Count == 1
                           && set.ElementType.KeyProperties[0].IsStoreGeneratedIdentity;
            var columns = new List<string>();
            foreach (var property in set.ElementType.Properties)
            {
                if (identity && keys.Contains(property.Name))
                {
                    columns.Add("[" + property.Name + "] INTEGER PRIMARY KEY AUTOINCREMENT");
                }
                else
                {
                    columns.Add("[" + property.Name + "] " + property.TypeName + (property.Nullable ? "" : " NOT NULL"));
                }
            }
            if (!identity)
            {
                // Every other key gets a table constraint: keys A and B give PRIMARY KEY ([A],
                // [B]).
                columns.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(k => "[" + k + "]")) + ")");
            }
            // The set's Table name is used, with the set name as fallback when it has none.
            return "CREATE TABLE [" + (set.Table ?? set.Name) + "] (" + string.Join(", ", columns) + ")";
        }
    }
}
