/*
 * Adapts the master-data repository's category and folder tables to the classification provider
 * interface, keeping only rows whose IsActive column is true. Each row becomes a record in which
 * null text columns turn into empty strings and the Notes column fills Description.
 */
using System.Data;

namespace TalneFen;

public sealed class SqlClassificationMasterDataProvider : IClassificationMasterDataProvider
{
    private readonly MasterDataRepository _repository;

    /// <summary>
    /// Without a repository argument, the provider builds its own MasterDataRepository.
    /// </summary>
    public SqlClassificationMasterDataProvider(MasterDataRepository? repository = null)
    {
        _repository = repository ?? new MasterDataRepository();
    }

    /// <summary>
    /// Field&lt;bool&gt; and Field&lt;int&gt; throw on DBNull, so IsActive and the ID columns must
    /// be filled in every row, inactive ones included, because the filter reads each row.
    /// </summary>
    public IReadOnlyList<ClassificationCategoryRecord> GetActiveCategories()
    {
        return _repository.GetCategories()
            .AsEnumerable()
            .Where(row => row.Field<bool>("IsActive"))
            .Select(row => new ClassificationCategoryRecord
            {
                CategoryId = row.Field<int>("CategoryID"),
                CategoryCode = row.Field<string>("CategoryCode") ?? string.Empty,
                CategoryName = row.Field<string>("CategoryName") ?? string.Empty,
                Description = row.Field<string>("Notes") ?? string.Empty
            })
            .ToList();
    }

    /// <summary>
    /// Each folder carries its CategoryID, but folders of inactive categories are not filtered out
    /// here.
    /// </summary>
    public IReadOnlyList<ClassificationFolderRecord> GetActiveFolders()
    {
        return _repository.GetFolders()
            .AsEnumerable()
            .Where(row => row.Field<bool>("IsActive"))
            .Select(row => new ClassificationFolderRecord
            {
                FolderId = row.Field<int>("FolderID"),
                CategoryId = row.Field<int>("CategoryID"),
                FolderNumber = row.Field<string>("FolderNumber") ?? string.Empty,
                FolderName = row.Field<string>("FolderName") ?? string.Empty,
                Description = row.Field<string>("Notes") ?? string.Empty
            })
            .ToList();
    }
}
