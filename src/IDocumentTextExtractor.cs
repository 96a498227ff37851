/*
 * Contract producing ExtractedDocumentText asynchronously, either from one file path or from a
 * list of paths.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalneFen
{
    public interface IDocumentTextExtractor
    {
        Task<ExtractedDocumentText> ExtractAsync(
            string filePath,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// As with the analysis service, several paths yield a single ExtractedDocumentText, not
        /// one per file.
        /// </summary>
        Task<ExtractedDocumentText> ExtractAsync(
            IReadOnlyList<string> filePaths,
            CancellationToken cancellationToken = default);
    }
}
