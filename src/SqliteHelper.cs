using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

/// <summary>
/// The data classes' one way to the database: the SQLite file of the connection string "TimeAttendance".
/// </summary>
public static class SqliteHelper
{
    public static SqliteConnection Open()
    {
        SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["TimeAttendance"].ConnectionString);
        connection.Open();
        return connection;
    }

    /// <summary>Runs a query; parameters come as name, value pairs ("@Id", 5).</summary>
    public static DataSet Query(string sql, params object[] parameters)
    {
        DataSet ds = new DataSet();
        using (SqliteConnection connection = Open())
        using (SqliteDataAdapter adapter = new SqliteDataAdapter(Command(connection, sql, parameters)))
        {
            adapter.Fill(ds);
        }
        return ds;
    }

    public static int Execute(SqliteConnection connection, string sql, params object[] parameters)
    {
        using (SqliteCommand command = Command(connection, sql, parameters))
        {
            return command.ExecuteNonQuery();
        }
    }

    private static SqliteCommand Command(SqliteConnection connection, string sql, object[] parameters)
    {
        SqliteCommand command = new SqliteCommand(sql, connection);
        for (int i = 0; i < parameters.Length; i += 2)
        {
            command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? System.DBNull.Value);
        }
        return command;
    }
}
