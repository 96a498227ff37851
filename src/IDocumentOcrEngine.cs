/*
 * Contract that reads one image into an OcrPageResult, given either an image file path or the
 * encoded image bytes held in memory.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalneFen
{
    public interface IDocumentOcrEngine
    {
        Task<OcrPageResult> ReadImageAsync(
            string imagePath,
            CancellationToken cancellationToken = default);

        Task<OcrPageResult> ReadImageAsync(
            byte[] encodedImage,
            CancellationToken cancellationToken = default);
    }
}
