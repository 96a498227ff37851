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

    /// <summary>A null id adds the collection; otherwise that collection is updated.</summary>
    public void SaveCollection(int? collectionID, string collectionCode, string collectionName, bool isActive, string notes)
    {
        SqlQuery.Execute("""
            IF @CollectionID IS NULL
                INSERT INTO dbo.Collections (CollectionCode, CollectionName, IsActive, Notes)
                VALUES (@CollectionCode, @CollectionName, @IsActive, @Notes);
            ELSE
                UPDATE dbo.Collections
                SET CollectionCode = @CollectionCode, CollectionName = @CollectionName, IsActive = @IsActive, Notes = @Notes
                WHERE CollectionID = @CollectionID;
            """, new Dictionary<string, object?>
        {
            ["@CollectionID"] = collectionID,
            ["@CollectionCode"] = collectionCode.Trim().ToUpperInvariant(),
            ["@CollectionName"] = collectionName.Trim(),
            ["@IsActive"] = isActive ? 1 : 0,
            ["@Notes"] = string.IsNullOrWhiteSpace(notes) ? null : notes.Trim()
        });
    }

    public void SetCollectionActive(int collectionID, bool isActive)
    {
        SqlQuery.Execute("UPDATE dbo.Collections SET IsActive = @IsActive WHERE CollectionID = @CollectionID;",
            new Dictionary<string, object?> { ["@CollectionID"] = collectionID, ["@IsActive"] = isActive ? 1 : 0 });
    }

    /// <summary>Adds the media type, or updates the one with that code.</summary>
    public void SaveMediaType(string mediaTypeCode, string mediaTypeName, bool isElectronic, bool isActive, string notes)
    {
        SqlQuery.Execute("""
            MERGE dbo.MediaTypes AS target
            USING (SELECT @MediaTypeCode AS MediaTypeCode, @MediaTypeName AS MediaTypeName, @IsElectronic AS IsElectronic, @IsActive AS IsActive, @Notes AS Notes) AS source
                ON target.MediaTypeCode = source.MediaTypeCode
            WHEN MATCHED THEN
                UPDATE SET MediaTypeName = source.MediaTypeName, IsElectronic = source.IsElectronic, IsActive = source.IsActive, Notes = source.Notes
            WHEN NOT MATCHED BY TARGET THEN
                INSERT (MediaTypeCode, MediaTypeName, IsElectronic, IsActive, Notes)
                VALUES (source.MediaTypeCode, source.MediaTypeName, source.IsElectronic, source.IsActive, source.Notes);
            """, new Dictionary<string, object?>
        {
            ["@MediaTypeCode"] = mediaTypeCode.Trim().ToUpperInvariant(),
            ["@MediaTypeName"] = mediaTypeName.Trim(),
            ["@IsElectronic"] = isElectronic ? 1 : 0,
            ["@IsActive"] = isActive ? 1 : 0,
            ["@Notes"] = string.IsNullOrWhiteSpace(notes) ? null : notes.Trim()
        });
    }

    public void SetMediaTypeActive(string mediaTypeCode, bool isActive)
    {
        SqlQuery.Execute("UPDATE dbo.MediaTypes SET IsActive = @IsActive WHERE MediaTypeCode = @MediaTypeCode;",
            new Dictionary<string, object?> { ["@MediaTypeCode"] = mediaTypeCode, ["@IsActive"] = isActive ? 1 : 0 });
    }
}
