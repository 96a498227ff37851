/*
 * Contract that returns read-only lists of the active category records and active folder records.
 */
using System.Collections.Generic;

namespace TalneFen
{
    public interface IClassificationMasterDataProvider
    {
        IReadOnlyList<ClassificationCategoryRecord> GetActiveCategories();
        IReadOnlyList<ClassificationFolderRecord> GetActiveFolders();
    }
}
