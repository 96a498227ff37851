/*
 * Contract for cancellable, asynchronous analysis that yields a DocumentAnalysisResult from either
 * a single file path or a list of paths.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalneFen
{
    public interface IDocumentAnalysisService
    {
        Task<DocumentAnalysisResult> AnalyzeAsync(
            string filePath,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The list overload still returns one combined result, not one result per path.
        /// </summary>
        Task<DocumentAnalysisResult> AnalyzeAsync(
            IReadOnlyList<string> filePaths,
            CancellationToken cancellationToken = default);
    }
}
