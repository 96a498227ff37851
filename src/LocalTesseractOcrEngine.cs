/*
 * Extracts text from a page image with a local Tesseract English model, and tries rotated copies
 * when the upright read is not good enough. Both public entry points run the work on a thread-pool
 * task and pass the encoded image bytes to ProcessBestOrientation. That method runs Process on the
 * original and on copies turned 180, 90 and 270 degrees, and keeps whichever result IsBetter
 * prefers. Process sets each read's status by whether any text came back and whether mean
 * confidence reaches 0.50. Failures come back as result objects with a status and message, while
 * cancellation escapes as an exception.
 */
using TesseractOCR;
using TesseractOCR.Enums;
using TesseractOCR.Pix;
using Image = TesseractOCR.Pix.Image;

namespace TalneFen;

public sealed class LocalTesseractOcrEngine : IDocumentOcrEngine
{
    /// <summary>
    /// Folder handed to the Tesseract engine; Process expects eng.traineddata directly inside it.
    /// </summary>
    private readonly string _trainedDataPath;
    /// <summary>
    /// Compared after confidence is scaled to 0..1, so a mean under 50 percent is PoorOcrQuality
    /// and exactly 0.50 still counts as Success.
    /// </summary>
    private const decimal PoorQualityThreshold = 0.50m;

    /// <summary>
    /// A null argument falls back to a tessdata folder beside the running application.
    /// </summary>
    public LocalTesseractOcrEngine(string? trainedDataPath = null)
    {
        _trainedDataPath = trainedDataPath
            ?? Path.Combine(AppContext.BaseDirectory, "tessdata");
    }

    /// <summary>
    /// A missing file, access denial or I/O error maps to FileUnreadable and any other exception to
    /// Failed. The last catch filters out OperationCanceledException, so cancellation reaches the
    /// caller through the task and not as a result.
    /// </summary>
    public Task<OcrPageResult> ReadImageAsync(string imagePath, CancellationToken cancellationToken = default)
    {
        return Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!File.Exists(imagePath))
            {
                return Failure(DocumentTextExtractionStatus.FileUnreadable, "The image file could not be found.");
            }

            try
            {
                return ProcessBestOrientation(File.ReadAllBytes(imagePath), cancellationToken);
            }
            catch (UnauthorizedAccessException error)
            {
                return Failure(DocumentTextExtractionStatus.FileUnreadable, error.Message);
            }
            catch (IOException error)
            {
                return Failure(DocumentTextExtractionStatus.FileUnreadable, error.Message);
            }
            catch (Exception error) when (error is not OperationCanceledException)
            {
                return Failure(DocumentTextExtractionStatus.Failed, error.Message);
            }
        }, cancellationToken);
    }

    public Task<OcrPageResult> ReadImageAsync(
        byte[] encodedImage,
        CancellationToken cancellationToken = default)
    {
        // Runs before Task.Run, so a null array throws to the caller directly instead of faulting
        // the returned task.
        ArgumentNullException.ThrowIfNull(encodedImage);

        return Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (encodedImage.Length == 0)
            {
                return Failure(
                    DocumentTextExtractionStatus.FileUnreadable,
                    "The rendered page image is empty.");
            }

            try
            {
                return ProcessBestOrientation(encodedImage, cancellationToken);
            }
            catch (Exception error) when (error is not OperationCanceledException)
            {
                return Failure(DocumentTextExtractionStatus.Failed, error.Message);
            }
        }, cancellationToken);
    }

    private OcrPageResult ProcessBestOrientation(byte[] encodedImage, CancellationToken cancellationToken)
    {
        // Rotations are attempted only when the upright read is not a Success.
        var best = ProcessEncodedImage(encodedImage, cancellationToken);
        if (best.Status == DocumentTextExtractionStatus.Success)
        {
            return best;
        }

        // An upside-down page is tried before sideways ones, and the loop stops at the first
        // orientation that reaches Success.
        foreach (var degrees in new[] { 180, 90, 270 })
        {
            cancellationToken.ThrowIfCancellationRequested();
            byte[] rotated;
            try
            {
                rotated = RotateImage(encodedImage, degrees);
            }
            catch
            {
                // If SkiaSharp cannot decode or re-encode the image, rotation stops and the best
                // read so far is returned instead of an error.
                return best;
            }

            var candidate = ProcessEncodedImage(rotated, cancellationToken);
            if (IsBetter(candidate, best))
            {
                best = candidate;
            }

            if (best.Status == DocumentTextExtractionStatus.Success)
            {
                break;
            }
        }

        if (best.Status == DocumentTextExtractionStatus.PoorOcrQuality)
        {
            // Replaces the per-read message to say that orientation was checked.
            best.StatusMessage = "Text was detected after checking page orientation, but OCR quality is too low to trust automatically. Handwriting, faint text, or a poor scan may require manual entry.";
        }

        return best;
    }

    private OcrPageResult ProcessEncodedImage(byte[] encodedImage, CancellationToken cancellationToken)
    {
        using var image = Image.LoadFromMemory(encodedImage);
        return Process(image, cancellationToken);
    }

    /// <summary>
    /// A Success always outranks a non-success. Otherwise each side scores its confidence (null as
    /// 0) plus one ten-thousandth per letter or digit, capped at 0.05 from 500 characters on. For
    /// example, 0.40 with 300 characters scores 0.43 and beats 0.42 with 50 characters at 0.425.
    /// Ties keep the current result, so earlier orientations win.
    /// </summary>
    private static bool IsBetter(OcrPageResult candidate, OcrPageResult current)
    {
        if (candidate.Status == DocumentTextExtractionStatus.Success
            && current.Status != DocumentTextExtractionStatus.Success)
        {
            return true;
        }

        var candidateScore = (candidate.Confidence ?? 0)
            + Math.Min(0.05m, MeaningfulCharacterCount(candidate.Text) / 10000m);
        var currentScore = (current.Confidence ?? 0)
            + Math.Min(0.05m, MeaningfulCharacterCount(current.Text) / 10000m);
        return candidateScore > currentScore;
    }

    private static int MeaningfulCharacterCount(string? text)
    {
        return string.IsNullOrWhiteSpace(text)
            ? 0
            : text.Count(character => char.IsLetterOrDigit(character));
    }

    /// <summary>
    /// Draws the decoded bitmap through a clockwise rotation onto a new bitmap and returns it as
    /// PNG bytes for Tesseract to load.
    /// </summary>
    private static byte[] RotateImage(byte[] encodedImage, int degrees)
    {
        using var source = SkiaSharp.SKBitmap.Decode(encodedImage)
            ?? throw new InvalidDataException("The image cannot be decoded for orientation correction.");

        // Quarter turns swap width and height; a 200x100 source becomes a 100x200 target at 90 or
        // 270 degrees.
        var rotateSides = degrees is 90 or 270;
        using var rotated = new SkiaSharp.SKBitmap(
            rotateSides ? source.Height : source.Width,
            rotateSides ? source.Width : source.Height,
            source.ColorType,
            source.AlphaType);

        using (var canvas = new SkiaSharp.SKCanvas(rotated))
        {
            // Any target pixel the drawn image does not cover ends up white.
            canvas.Clear(SkiaSharp.SKColors.White);
            switch (degrees)
            {
                case 90:
                    // Each translation moves the rotated image back into the target's bounds; at
                    // 90 degrees source point (x, y) lands at (sourceHeight - y, x).
                    canvas.Translate(rotated.Width, 0);
                    canvas.RotateDegrees(90);
                    break;
                case 180:
                    canvas.Translate(rotated.Width, rotated.Height);
                    canvas.RotateDegrees(180);
                    break;
                case 270:
                    canvas.Translate(0, rotated.Height);
                    canvas.RotateDegrees(270);
                    break;
            }
            using var image = SkiaSharp.SKImage.FromBitmap(source);
            canvas.DrawImage(
                image,
                0,
                0,
                new SkiaSharp.SKSamplingOptions(SkiaSharp.SKFilterMode.Linear));
        }

        using var encoded = rotated.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100)
            ?? throw new InvalidDataException("The rotated image cannot be encoded for OCR.");
        return encoded.ToArray();
    }

    /// <summary>
    /// A new Engine is built on every call, so each orientation attempt loads the model again.
    /// Cancellation is checked before and after recognition, not during it.
    /// </summary>
    private OcrPageResult Process(Image image, CancellationToken cancellationToken)
    {
        var modelFile = Path.Combine(_trainedDataPath, "eng.traineddata");
        if (!File.Exists(modelFile))
        {
            return Failure(
                DocumentTextExtractionStatus.OcrUnavailable,
                "The local English OCR model is not installed.");
        }

        cancellationToken.ThrowIfCancellationRequested();
        using var engine = new Engine(
            _trainedDataPath,
            Language.English,
            EngineMode.Default);
        using var page = engine.Process(image);

        cancellationToken.ThrowIfCancellationRequested();
        var text = NormalizeText(page.Text);
        var confidence = NormalizeConfidence(page.MeanConfidence);

        // An empty read still carries its confidence so IsBetter can rank it against other
        // orientations.
        if (string.IsNullOrWhiteSpace(text))
        {
            return Failure(
                DocumentTextExtractionStatus.NoUsableText,
                "OCR completed but detected no usable text.",
                confidence);
        }

        if (confidence < PoorQualityThreshold)
        {
            return new OcrPageResult
            {
                Status = DocumentTextExtractionStatus.PoorOcrQuality,
                StatusMessage = "OCR text was detected, but its quality is too low to trust automatically.",
                Text = text,
                Confidence = confidence
            };
        }

        return new OcrPageResult
        {
            Status = DocumentTextExtractionStatus.Success,
            Text = text,
            Confidence = confidence
        };
    }

    /// <summary>
    /// Values above 1 are treated as percentages, so 87 becomes 0.87; the result is then clamped to
    /// 0..1, which turns negatives into 0.
    /// </summary>
    private static decimal NormalizeConfidence(float confidence)
    {
        var converted = Convert.ToDecimal(confidence);
        if (converted > 1m)
        {
            converted /= 100m;
        }

        return Math.Clamp(converted, 0m, 1m);
    }

    private static string NormalizeText(string? text)
    {
        // CRLF is replaced before lone CR so a Windows line break becomes one LF, not two.
        return (text ?? string.Empty)
            .Replace("\r\n", "\n")
            .Replace('\r', '\n')
            .Trim();
    }

    /// <summary>
    /// Leaves Text unset; only the status, message and an optional confidence are carried.
    /// </summary>
    private static OcrPageResult Failure(
        DocumentTextExtractionStatus status,
        string message,
        decimal? confidence = null)
    {
        return new OcrPageResult
        {
            Status = status,
            StatusMessage = message,
            Confidence = confidence
        };
    }
}
