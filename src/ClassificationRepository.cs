using System.Data;
using Microsoft.Data.SqlClient;

namespace TalneFen;

/// <summary>
/// Collections and media types, as the document and master-data screens list them.
/// </summary>
public sealed class ClassificationRepository
{
    public DataTable GetCollections(bool activeOnly)
    {
        return Query("""
            SELECT CollectionID, CollectionCode, CollectionName, CAST(IsActive AS int) AS IsActive, ISNULL(Notes, '') AS Notes
            FROM dbo.Collections
            WHERE @ActiveOnly = 0 OR IsActive = 1
            ORDER BY CollectionName, CollectionCode;
            """, activeOnly, ("CollectionID", typeof(int)), ("CollectionCode", typeof(string)), ("CollectionName", typeof(string)),
            ("IsActive", typeof(bool)), ("Notes", typeof(string)));
    }

    public DataTable GetMediaTypes(bool activeOnly)
    {
        return Query("""
            SELECT MediaTypeCode, MediaTypeName, CAST(IsElectronic AS int) AS IsElectronic, CAST(IsActive AS int) AS IsActive, ISNULL(Notes, '') AS Notes
            FROM dbo.MediaTypes
            WHERE @ActiveOnly = 0 OR IsActive = 1
            ORDER BY CASE WHEN MediaTypeCode = 'PAPER' THEN 0 ELSE 1 END, MediaTypeName;
            """, activeOnly, ("MediaTypeCode", typeof(string)), ("MediaTypeName", typeof(string)), ("IsElectronic", typeof(bool)),
            ("IsActive", typeof(bool)), ("Notes", typeof(string)));
    }

    private static DataTable Query(string sql, bool activeOnly, params (string Name, Type Type)[] columns)
    {
        var table = new DataTable();
        foreach (var (name, type) in columns)
        {
            table.Columns.Add(name, type);
        }

        using var connection = DocumentLogRepository.CreateConnection();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@ActiveOnly", activeOnly ? 1 : 0);
        connection.Open();
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            table.Rows.Add(columns.Select((column, index) => column.Type == typeof(bool)
                ? reader.GetInt32(index) == 1
                : Convert.ChangeType(reader.GetValue(index), column.Type, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
        }

        return table;
    }
}
