using System.Data;
using System.Globalization;
using Microsoft.Data.SqlClient;

namespace TalneFen;

/// <summary>
/// Runs parameterized batches on the program's database for the repositories that read typed tables.
/// </summary>
internal static class SqlQuery
{
    private static readonly HashSet<string> EnsuredBatches = new(StringComparer.Ordinal);

    /// <summary>
    /// Fills a table from the batch's first result set, in column order: bit columns come as 1/0, dates as
    /// yyyy-MM-dd text, and each value is converted to its column's type.
    /// </summary>
    public static DataTable Table(string sql, IReadOnlyDictionary<string, object?>? parameters, params (string Name, Type Type)[] columns)
    {
        var table = new DataTable();
        foreach (var (name, type) in columns)
        {
            table.Columns.Add(name, type);
        }

        Run(sql, parameters, reader =>
        {
            while (reader.Read())
            {
                table.Rows.Add(columns.Select((column, index) => reader.IsDBNull(index) ? DBNull.Value : ToColumnType(reader.GetValue(index), column.Type)).ToArray());
            }
        });
        return table;
    }

    public static void Execute(string sql, IReadOnlyDictionary<string, object?>? parameters) => Run(sql, parameters, null);

    /// <summary>
    /// Runs a batch that creates what a repository needs once per process; a failed run is tried again next time.
    /// </summary>
    public static void EnsureOnce(string sql)
    {
        lock (EnsuredBatches)
        {
            if (EnsuredBatches.Contains(sql)) return;
            Run(sql, null, null);
            EnsuredBatches.Add(sql);
        }
    }

    public static object? Scalar(string sql, IReadOnlyDictionary<string, object?>? parameters)
    {
        object? value = null;
        Run(sql, parameters, reader => value = reader.Read() && !reader.IsDBNull(0) ? reader.GetValue(0) : null);
        return value;
    }

    private static object ToColumnType(object value, Type type)
    {
        if (type == typeof(bool)) return Convert.ToInt64(value, CultureInfo.InvariantCulture) == 1;
        if (type == typeof(DateTime) && value is string text) return DateTime.ParseExact(text.Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    private static void Run(string sql, IReadOnlyDictionary<string, object?>? parameters, Action<SqlDataReader>? read)
    {
        using var connection = DocumentLogRepository.CreateConnection();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.CommandTimeout = 60;
        foreach (var parameter in parameters ?? new Dictionary<string, object?>())
        {
            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
        }

        connection.Open();
        if (read is null)
        {
            command.ExecuteNonQuery();
            return;
        }

        using var reader = command.ExecuteReader();
        read(reader);
    }
}
