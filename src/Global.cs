using System.Configuration;
using System.Data;
using System.Data.Common;

namespace SmartCancerWindows
{
    /// <summary>
    /// What the report forms share: the database and the sheet's column letters.
    /// </summary>
    public static class Global
    {
        public static Connect Connect = new Connect();

        /// <summary>
        /// Turns a 1-based column number into Excel's letters: 1 is A, 26 is Z, 27 is AA.
        /// </summary>
        public static string GetColumnName(int column)
        {
            string name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }
    }

    /// <summary>
    /// The program's database: the "SmartCancer" connection string of App.config, through the
    /// provider that it names.
    /// </summary>
    public class Connect
    {
        public DataTable SelectTable(string query)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["SmartCancer"];
            DbProviderFactory factory = DbProviderFactories.GetFactory(settings.ProviderName);
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                DbDataAdapter adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = connection.CreateCommand();
                adapter.SelectCommand.CommandText = query;
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }
    }
}
