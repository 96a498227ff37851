/*
 * Contract that takes extracted text plus metadata typed as DocumentAnalysisResult, which is the
 * type IDocumentMetadataExtractor returns, and asynchronously returns a classified result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalneFen
{
    public interface IDocumentClassificationService
    {
        Task<DocumentAnalysisResult> ClassifyAsync(
            ExtractedDocumentText documentText,
            DocumentAnalysisResult extractedMetadata,
            CancellationToken cancellationToken = default);
    }
}
