/*
 * Contract that turns already extracted document text into a DocumentAnalysisResult
 * asynchronously; it takes no file path.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalneFen
{
    public interface IDocumentMetadataExtractor
    {
        Task<DocumentAnalysisResult> ExtractAsync(
            ExtractedDocumentText documentText,
            CancellationToken cancellationToken = default);
    }
}
