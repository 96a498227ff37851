/*
 * Contract that analyzes a file given by path and returns a DocumentAnalysisResult asynchronously,
 * with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalneFen
{
    public interface IDocumentIntelligenceProvider
    {
        Task<DocumentAnalysisResult> AnalyzeAsync(
            string filePath,
            CancellationToken cancellationToken = default);
    }
}
