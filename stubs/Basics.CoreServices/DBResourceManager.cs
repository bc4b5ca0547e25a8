// Stand-in for the maker's database resource manager (Gallavia.Basics.Resources), which no registry serves:
// reads the translations of the reference database's Translation table.
using System.Data.SQLite;
using System.Globalization;
using System.Resources;

namespace Gallavia.Basics.Resources
{
    public class DBResourceManager : ResourceManager
    {
        private readonly string _connectionString;

        public DBResourceManager(string connectionString)
        {
            var builder = new SQLiteConnectionStringBuilder(connectionString);
            if (string.IsNullOrEmpty(builder.Password))
            {
                builder.Remove("Password");
            }
            _connectionString = builder.ConnectionString;
        }

        public override string GetString(string name)
        {
            return GetString(name, CultureInfo.CurrentUICulture);
        }

        /// <summary>Translation of the key for the culture, else for its language, else null.</summary>
        public override string GetString(string name, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentUICulture;
            using (var connection = new SQLiteConnection(_connectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "SELECT TranslationValue FROM Translation WHERE TranslationKey = @key " +
                                      "AND CultureName IN (@culture, @language) ORDER BY CultureName = @culture DESC LIMIT 1";
                command.Parameters.AddWithValue("@key", name);
                command.Parameters.AddWithValue("@culture", culture.Name);
                command.Parameters.AddWithValue("@language", culture.TwoLetterISOLanguageName);
                return command.ExecuteScalar() as string;
            }
        }
    }
}
