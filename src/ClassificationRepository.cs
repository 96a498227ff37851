using System.Data;

namespace TalneFen;

/// <summary>
/// Collections and media types, as the document and master-data screens list them.
/// </summary>
public sealed class ClassificationRepository
{
    public DataTable GetCollections(bool activeOnly)
    {
        return SqlQuery.Table("""
            SELECT CollectionID, CollectionCode, CollectionName, CAST(IsActive AS int), ISNULL(Notes, '')
            FROM dbo.Collections
            WHERE @ActiveOnly = 0 OR IsActive = 1
            ORDER BY CollectionName, CollectionCode;
            """, new Dictionary<string, object?> { ["@ActiveOnly"] = activeOnly ? 1 : 0 },
            ("CollectionID", typeof(int)), ("CollectionCode", typeof(string)), ("CollectionName", typeof(string)),
            ("IsActive", typeof(bool)), ("Notes", typeof(string)));
    }

    public DataTable GetMediaTypes(bool activeOnly)
    {
        return SqlQuery.Table("""
            SELECT MediaTypeCode, MediaTypeName, CAST(IsElectronic AS int), CAST(IsActive AS int), ISNULL(Notes, '')
            FROM dbo.MediaTypes
            WHERE @ActiveOnly = 0 OR IsActive = 1
            ORDER BY CASE WHEN MediaTypeCode = 'PAPER' THEN 0 ELSE 1 END, MediaTypeName;
            """, new Dictionary<string, object?> { ["@ActiveOnly"] = activeOnly ? 1 : 0 },
            ("MediaTypeCode", typeof(string)), ("MediaTypeName", typeof(string)), ("IsElectronic", typeof(bool)),
            ("IsActive", typeof(bool)), ("Notes", typeof(string)));
    }
}
