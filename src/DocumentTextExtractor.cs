/*
 * Turns a selected document into per-page plain text, together with a status, a message and a list
 * of issues. ExtractAsync chooses a path by file extension. A .docx is read from its zip package
 * XML. A PDF first uses its embedded text and renders and OCRs only the pages with too little
 * text. Image files are each OCR'd as one page. Every path normalizes page text, judges it with
 * the same letter-and-digit threshold and joins pages with a form-feed separator. The Word and PDF
 * paths turn file and parsing errors into a result carrying one error issue, and rethrow
 * cancellation.
 */
using System.IO.Compression;
using System.Xml.Linq;
using PDFtoImage;
using SkiaSharp;
using UglyToad.PdfPig;


namespace TalneFen;

public sealed class DocumentTextExtractor : IDocumentTextExtractor
{
    /// <summary>
    /// The set is case-insensitive, so ".JPG" and ".jpg" both match. It also gates the multi-file
    /// overload, where every path must have an extension listed here.
    /// </summary>
    private static readonly HashSet<string> ImageExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".bmp", ".gif", ".jpeg", ".jpg", ".png", ".tif", ".tiff", ".webp"
    };

    /// <summary>
    /// The PDF fallback and the image path share this engine: the PDF fallback passes rendered PNG
    /// bytes and the image path passes file paths.
    /// </summary>
    private readonly IDocumentOcrEngine _ocrEngine;

    public DocumentTextExtractor(IDocumentOcrEngine? ocrEngine = null)
    {
        // With no engine injected, a local Tesseract-based engine is created, so callers can omit
        // the argument.
        _ocrEngine = ocrEngine ?? new LocalTesseractOcrEngine();
    }

    public Task<ExtractedDocumentText> ExtractAsync(string filePath, CancellationToken cancellationToken = default)
    {
        // Null, empty and whitespace-only paths stop here, before Path.GetExtension is reached.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return Task.FromResult(FileUnreadable("No document file was selected."));
        }

        // Path.GetExtension includes the leading dot and returns an empty string for a name
        // without one, which falls through to the unsupported result at the end.
        var extension = Path.GetExtension(filePath);
        if (extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            return ExtractPdfAsync(filePath, cancellationToken);
        }

        if (extension.Equals(".docx", StringComparison.OrdinalIgnoreCase))
        {
            return ExtractWordDocumentAsync(filePath, cancellationToken);
        }

        // Legacy binary .doc files are refused with a hint to save as .docx, instead of being
        // opened as a zip package.
        if (extension.Equals(".doc", StringComparison.OrdinalIgnoreCase))
        {
            return Task.FromResult(Failure(
                DocumentTextExtractionStatus.UnsupportedFormat,
                "Older Word .doc files cannot be read directly. Open the file in Word and save it as .docx, then analyze it again.",
                DocumentAnalysisIssueCode.UnsupportedFormat));
        }

        if (ImageExtensions.Contains(extension))
        {
            // A single image takes the same path as a multi-image import and produces one page.
            return ExtractImagesAsync(new[] { filePath }, cancellationToken);
        }

        return Task.FromResult(Failure(
            DocumentTextExtractionStatus.UnsupportedFormat,
            "This file format is not supported for text extraction.",
            DocumentAnalysisIssueCode.UnsupportedFormat));
    }

    // Reads body text and table cell text while preserving XML element order.
    // A unique form-feed sentinel represents Word's explicit page-break markers in the extracted text.
    private static async Task<ExtractedDocumentText> ExtractWordDocumentAsync(
        string filePath,
        CancellationToken cancellationToken)
    {
        if (!File.Exists(filePath))
        {
            return FileUnreadable("The Word document could not be found.");
        }

        try
        {
            // Zip and XML parsing are synchronous, so they run on the thread pool. The token is
            // checked before the package opens and again at every element of the tree walk.
            return await Task.Run(() =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    using var package = ZipFile.OpenRead(filePath);
                    // A .docx is a zip package whose main body is stored in this entry, and
                    // without it the package is treated as having no text.
                    var entry = package.GetEntry("word/document.xml");
                    if (entry is null)
                    {
                        return Failure(
                            DocumentTextExtractionStatus.Failed,
                            "The Word document does not contain readable document text.",
                            DocumentAnalysisIssueCode.ExtractionFailed);
                    }

                    using (var stream = entry.Open())
                    {
                        // Whitespace is preserved because text runs can carry leading or trailing
                        // spaces that separate words.
                        var document = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
                        var builder = new System.Text.StringBuilder();
                        if (document.Root is not null)
                        {
                            AppendWordElement(document.Root, builder, "\f", cancellationToken);
                        }

                        // Splitting on the marker gives one segment per page. Blank segments, such
                        // as one between a rendered break and an adjacent explicit break, are
                        // dropped. The rest are renumbered from 1, so PageNumber counts
                        // text-bearing segments, not layout pages.
                        var pages = builder.ToString()
                            .Split('\f')
                            .Select(NormalizeText)
                            .Where(segment => !string.IsNullOrWhiteSpace(segment))
                            .Select((pageText, index) => new ExtractedPageText { PageNumber = index + 1, Text = pageText })
                            .ToList();
                        // The page count saved in the document properties wins when it is larger.
                        // For example, if app.xml says 5 and there are 3 non-empty segments, the
                        // result is 5. A missing or bad value reads as 0, which falls back to the
                        // segment count.
                        var pageCount = Math.Max(ReadWordSavedPageCount(package), pages.Count);
                        // The threshold is summed over all pages, so many short pages can pass
                        // together.
                        if (!HasUsableText(pages))
                        {
                            return Failure(
                                DocumentTextExtractionStatus.NoUsableText,
                                "No usable text was found in the Word document. It may contain only images.",
                                DocumentAnalysisIssueCode.NoOcrTextDetected,
                                pageCount: pageCount);
                        }

                        return new ExtractedDocumentText
                        {
                            Status = DocumentTextExtractionStatus.Success,
                            StatusMessage = "Word document text was extracted successfully.",
                            FullText = JoinPages(pages),
                            PageCount = pageCount,
                            UsedOcr = false,
                            Pages = pages,
                        };
                    }
                }, cancellationToken)
                .ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown ahead of the general catch, so it is not turned into a
            // Failed result.
            throw;
        }
        catch (UnauthorizedAccessException exception)
        {
            return FileUnreadable(BuildAccessMessage(filePath, exception.Message));
        }
        catch (IOException exception)
        {
            return FileUnreadable(exception.Message);
        }
        catch (InvalidDataException exception)
        {
            // The zip reader raises this for a corrupt package or a file that is not a zip
            // archive.
            return Failure(
                DocumentTextExtractionStatus.Failed,
                "The Word document package is damaged or unreadable.",
                DocumentAnalysisIssueCode.ExtractionFailed,
                exception.Message);
        }
        catch (Exception exception)
        {
            return Failure(
                DocumentTextExtractionStatus.Failed,
                "The Word document text could not be extracted.",
                DocumentAnalysisIssueCode.ExtractionFailed,
                exception.Message);
        }
    }

    /// <summary>
    /// Walks the XML depth-first and writes text in element order. Names are matched by local name
    /// only, so the namespace prefix does not matter. Leaf cases return early without visiting
    /// their children.
    /// </summary>
    private static void AppendWordElement(
        XElement element,
        System.Text.StringBuilder output,
        string pageBreakMarker,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var localName = element.Name.LocalName;
        // A text element's value is taken whole, and its content is not walked further.
        if (localName == "t")
        {
            output.Append(element.Value);
            return;
        }

        if (localName == "tab")
        {
            output.Append('\t');
            return;
        }

        // Both the last-rendered page-break hint and an explicit break of type page emit the page
        // marker. The type attribute is compared case-insensitively.
        if (localName == "lastRenderedPageBreak" ||
            (localName == "br" && element.Attributes().Any(attribute =>
                attribute.Name.LocalName == "type" &&
                attribute.Value.Equals("page", StringComparison.OrdinalIgnoreCase))))
        {
            output.Append(pageBreakMarker);
            return;
        }

        // Any other break, such as a line break, becomes a newline within the current page.
        if (localName == "br")
        {
            output.AppendLine();
            return;
        }

        foreach (var child in element.Elements())
        {
            AppendWordElement(child, output, pageBreakMarker, cancellationToken);
        }

        // The closing markers are appended after the children, so a paragraph's text is followed
        // by a newline and each table cell's content by a tab.
        if (localName == "p")
        {
            output.AppendLine();
        }
        else if (localName == "tc")
        {
            output.Append('\t');
        }
    }

    /// <summary>
    /// Returns the page count stored in docProps/app.xml. It returns 0 when the entry is missing,
    /// the value is not a positive integer or the XML cannot be read. The catch-all keeps a bad
    /// properties part from failing an otherwise readable document.
    /// </summary>
    private static int ReadWordSavedPageCount(ZipArchive package)
    {
        var entry = package.GetEntry("docProps/app.xml");
        if (entry is null)
        {
            return 0;
        }

        try
        {
            using var stream = entry.Open();
            var document = XDocument.Load(stream);
            var pages = document.Descendants()
                .FirstOrDefault(element => element.Name.LocalName == "Pages")?.Value;
            return int.TryParse(pages, out var pageCount) && pageCount > 0 ? pageCount : 0;
        }
        catch
        {
            return 0;
        }
    }

    public Task<ExtractedDocumentText> ExtractAsync(IReadOnlyList<string> filePaths, CancellationToken cancellationToken = default)
    {
        if (filePaths is null || filePaths.Count == 0)
        {
            return Task.FromResult(FileUnreadable("No document images were selected."));
        }

        // The whole batch is rejected before any OCR runs if even one path lacks an image
        // extension.
        if (filePaths.Any(path => !ImageExtensions.Contains(Path.GetExtension(path))))
        {
            return Task.FromResult(Failure(
                DocumentTextExtractionStatus.UnsupportedFormat,
                "A multi-page image import can contain only supported image files.",
                DocumentAnalysisIssueCode.UnsupportedFormat));
        }

        return ExtractImagesAsync(filePaths, cancellationToken);
    }

    private async Task<ExtractedDocumentText> ExtractPdfAsync(string filePath, CancellationToken cancellationToken)
    {
        if (!File.Exists(filePath))
        {
            return FileUnreadable("The PDF file could not be found.");
        }

        try
        {
            // Share read/write/delete access so Trovalo can open a scanned PDF even while the operating
            // system, file synchronization application, or document viewer has the file available.
            var embeddedPages = await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                using var stream = new System.IO.FileStream(
                    filePath,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read,
                    System.IO.FileShare.Read | System.IO.FileShare.Write | System.IO.FileShare.Delete);
                using var document = PdfDocument.Open(stream);
                // Pages are added in document order with 1-based numbers from the PDF reader.
                // ExtractPdfWithOcrAsync relies on list position i matching zero-based page index
                // i when it renders.
                var pages = new List<ExtractedPageText>(document.NumberOfPages);
                foreach (var page in document.GetPages())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    pages.Add(new ExtractedPageText
                    {
                        PageNumber = page.Number,
                        Text = NormalizeText(
                            UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor.ContentOrderTextExtractor.GetText(page)),
                    });
                }

                return pages;
            }, cancellationToken).ConfigureAwait(false);

            // Each page is tested on its own, so one scanned page among text pages sends the whole
            // document to OCR. For example, a page holding only "Page 1 of 3" has 8 letters and
            // digits, below the 20 needed. For a PDF with zero pages All is true, so the result is
            // a success with no pages.
            if (embeddedPages.All(page => HasUsableText([page])))
            {
                return Success(embeddedPages, usedOcr: false);
            }

            // A mixed PDF can contain normal electronically produced pages and one or more scanned pages.
            // Preserve usable native text and OCR only the pages whose embedded text is absent or too small.
            return await ExtractPdfWithOcrAsync(filePath, embeddedPages, cancellationToken).ConfigureAwait(false);
        }
        catch (UglyToad.PdfPig.Exceptions.PdfDocumentEncryptedException exception)
        {
            // Encrypted PDFs get their own status and issue code instead of the generic failure.
            return Failure(
                DocumentTextExtractionStatus.PasswordProtected,
                "The PDF is password-protected and cannot be read.",
                DocumentAnalysisIssueCode.PasswordProtectedPdf,
                exception.Message);
        }
        catch (UnauthorizedAccessException exception)
        {
            return FileUnreadable(BuildAccessMessage(filePath, exception.Message));
        }
        catch (IOException exception)
        {
            return FileUnreadable(exception.Message);
        }
        catch (OperationCanceledException)
        {
            // This catch comes before the general one, so cancellation, including cancellation
            // from the OCR fallback, reaches the caller.
            throw;
        }
        catch (Exception exception)
        {
            return Failure(
                DocumentTextExtractionStatus.Failed,
                "The PDF text could not be extracted.",
                DocumentAnalysisIssueCode.ExtractionFailed,
                exception.Message);
        }
    }

    /// <summary>
    /// Builds the final page list in order. Pages whose native text passes the threshold are
    /// reused, and the other pages are replaced with OCR text.
    /// </summary>
    private async Task<ExtractedDocumentText> ExtractPdfWithOcrAsync(
        string filePath,
        IReadOnlyList<ExtractedPageText> nativePages,
        CancellationToken cancellationToken)
    {
        var pageCount = nativePages.Count;
        var pages = new List<ExtractedPageText>(pageCount);
        var issues = new List<DocumentAnalysisIssue>();
        var overallStatus = DocumentTextExtractionStatus.Success;

        for (var pageIndex = 0; pageIndex < pageCount; pageIndex++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var nativePage = nativePages[pageIndex];
            // This is the same per-page test used in ExtractPdfAsync, so exactly the pages that
            // failed there are rendered.
            if (HasUsableText([nativePage]))
            {
                pages.Add(nativePage);
                continue;
            }

            byte[] imageBytes;
            try
            {
                // Rendering uses the zero-based index, while the stored PageNumber below is index
                // + 1.
                imageBytes = await Task.Run(() => RenderPdfPage(filePath, pageIndex), cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                // A render or encode failure on any page abandons the whole document, including
                // pages already read. Only the page count is kept.
                return Failure(
                    DocumentTextExtractionStatus.Failed,
                    $"PDF page {pageIndex + 1} could not be prepared for OCR.",
                    DocumentAnalysisIssueCode.ExtractionFailed,
                    exception.Message,
                    pageCount);
            }

            // An OCR shortfall does not stop the loop. The page is still added with whatever text
            // came back, and its status is recorded below.
            var ocrResult = await _ocrEngine.ReadImageAsync(imageBytes, cancellationToken).ConfigureAwait(false);
            pages.Add(new ExtractedPageText
            {
                PageNumber = pageIndex + 1,
                Text = NormalizeText(ocrResult.Text),
                UsedOcr = true,
                OcrConfidence = ocrResult.Confidence,
            });

            if (ocrResult.Status != DocumentTextExtractionStatus.Success)
            {
                // The overall status only moves toward a more severe value, and each page that
                // falls short adds its own issue.
                overallStatus = MoreSevere(overallStatus, ocrResult.Status);
                issues.Add(ToIssue(ocrResult, pageIndex + 1));
            }
        }

        // This final check covers all pages together. A worse status already set by OCR is kept in
        // place of NoUsableText.
        if (!HasUsableText(pages))
        {
            overallStatus = overallStatus == DocumentTextExtractionStatus.Success
                ? DocumentTextExtractionStatus.NoUsableText
                : overallStatus;
        }

        return new ExtractedDocumentText
        {
            Status = overallStatus,
            StatusMessage = overallStatus == DocumentTextExtractionStatus.Success
                ? "Text was extracted using local OCR."
                : "OCR did not produce reliable text for every page. Manual registration remains available.",
            FullText = JoinPages(pages),
            PageCount = pageCount,
            UsedOcr = pages.Any(page => page.UsedOcr),
            Pages = pages,
            Issues = issues,
        };
    }

    /// <summary>
    /// Treats each path as one page and OCRs the pages one after another in the order given.
    /// Exceptions thrown by the OCR engine propagate to the caller.
    /// </summary>
    private async Task<ExtractedDocumentText> ExtractImagesAsync(
        IReadOnlyList<string> filePaths,
        CancellationToken cancellationToken)
    {
        var pages = new List<ExtractedPageText>(filePaths.Count);
        var issues = new List<DocumentAnalysisIssue>();
        var overallStatus = DocumentTextExtractionStatus.Success;

        for (var index = 0; index < filePaths.Count; index++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var ocrResult = await _ocrEngine.ReadImageAsync(filePaths[index], cancellationToken).ConfigureAwait(false);
            pages.Add(new ExtractedPageText
            {
                PageNumber = index + 1,
                Text = NormalizeText(ocrResult.Text),
                UsedOcr = true,
                OcrConfidence = ocrResult.Confidence,
            });

            if (ocrResult.Status != DocumentTextExtractionStatus.Success)
            {
                overallStatus = MoreSevere(overallStatus, ocrResult.Status);
                issues.Add(ToIssue(ocrResult, index + 1));
            }
        }

        // Unlike the PDF path, every page here came from OCR, because images have no native text.
        if (!HasUsableText(pages) && overallStatus == DocumentTextExtractionStatus.Success)
        {
            overallStatus = DocumentTextExtractionStatus.NoUsableText;
        }

        return new ExtractedDocumentText
        {
            Status = overallStatus,
            StatusMessage = overallStatus == DocumentTextExtractionStatus.Success
                ? "Text was extracted using local OCR."
                : "OCR did not produce reliable text for every image. Manual registration remains available.",
            FullText = JoinPages(pages),
            PageCount = pages.Count,
            UsedOcr = true,
            Pages = pages,
            Issues = issues,
        };
    }

    /// <summary>
    /// Renders one page at 300 DPI in grayscale and returns it as PNG bytes for the OCR engine. The
    /// file is reopened for each page, with the same sharing flags as the native read.
    /// </summary>
    private static byte[] RenderPdfPage(string filePath, int pageIndex)
    {
        var renderOptions = new RenderOptions
        {
            Dpi = 300,
            Grayscale = true,
        };

        using var stream = new System.IO.FileStream(
            filePath,
            System.IO.FileMode.Open,
            System.IO.FileAccess.Read,
            System.IO.FileShare.Read | System.IO.FileShare.Write | System.IO.FileShare.Delete);
        using var bitmap = Conversion.ToImage(stream, pageIndex, options: renderOptions);
        using var memory = new MemoryStream();

        // A false return from Encode is turned into an exception, so the caller reports this page
        // as not prepared for OCR.
        if (!bitmap.Encode(memory, SKEncodedImageFormat.Png, 100))
        {
            throw new InvalidOperationException("The rendered PDF page could not be encoded for OCR.");
        }

        return memory.ToArray();
    }

    /// <summary>
    /// Counts letters and digits across all the given pages combined, ignoring whitespace and
    /// punctuation. Callers pass one page for a per-page test or the whole list for a
    /// document-level test.
    /// </summary>
    private static bool HasUsableText(IEnumerable<ExtractedPageText> pages)
    {
        var visibleCharacters = pages.Sum(page => page.Text.Count(character => char.IsLetterOrDigit(character)));

        // A small amount of text can come from headers, punctuation, or OCR noise on scanned pages.
        return visibleCharacters >= 20;
    }

    /// <summary>
    /// Chooses a hint by whether the path contains a cloud-sync folder name, compared
    /// case-insensitively, then appends the system's own error text.
    /// </summary>
    private static string BuildAccessMessage(string filePath, string details)
    {
        var cloudHint = filePath.Contains("OneDrive", StringComparison.OrdinalIgnoreCase)
            ? " Trovalo may be seeing an online-only OneDrive file. Choose 'Always keep on this device' or copy the file to a local folder, then try again."
            : " Close any program that has locked the file, then try again.";
        return $"Trovalo cannot access the selected file.{cloudHint} {details}";
    }

    /// <summary>
    /// Used only for the PDF result where every page had native text, so usedOcr is false there.
    /// </summary>
    private static ExtractedDocumentText Success(List<ExtractedPageText> pages, bool usedOcr)
    {
        return new ExtractedDocumentText
        {
            Status = DocumentTextExtractionStatus.Success,
            StatusMessage = usedOcr ? "Text was extracted using local OCR." : "Embedded PDF text was extracted successfully.",
            FullText = JoinPages(pages),
            PageCount = pages.Count,
            UsedOcr = usedOcr,
            Pages = pages,
        };
    }

    /// <summary>
    /// Pages are separated by newline, form feed, newline, so FullText can be split back into pages
    /// on the form feed. A single page gets no separator.
    /// </summary>
    private static string JoinPages(IEnumerable<ExtractedPageText> pages)
    {
        return string.Join("\n\f\n", pages.Select(page => page.Text));
    }

    /// <summary>
    /// Null becomes an empty string. CRLF is replaced before lone CR, because replacing CR first
    /// would turn each CRLF into two newlines.
    /// </summary>
    private static string NormalizeText(string? text)
    {
        return (text ?? string.Empty)
            .Replace("\r\n", "\n")
            .Replace('\r', '\n')
            .Trim();
    }

    /// <summary>
    /// Returns the candidate only when its rank is strictly higher, so ties keep the current value.
    /// FileUnreadable and Failed share rank 4, so whichever arrives first stays. For example,
    /// current PoorOcrQuality (3) with candidate NoUsableText (2) stays PoorOcrQuality. Success and
    /// any unlisted status rank 1.
    /// </summary>
    private static DocumentTextExtractionStatus MoreSevere(
        DocumentTextExtractionStatus current,
        DocumentTextExtractionStatus candidate)
    {
        static int Rank(DocumentTextExtractionStatus status)
        {
            return status switch
            {
                DocumentTextExtractionStatus.OcrUnavailable => 5,
                DocumentTextExtractionStatus.FileUnreadable => 4,
                DocumentTextExtractionStatus.Failed => 4,
                DocumentTextExtractionStatus.PoorOcrQuality => 3,
                DocumentTextExtractionStatus.NoUsableText => 2,
                _ => 1,
            };
        }

        return Rank(candidate) > Rank(current) ? candidate : current;
    }

    /// <summary>
    /// Maps an OCR status to an issue code and marks only PoorOcrQuality as a warning, everything
    /// else as an error. The message is prefixed with the 1-based page number and falls back to a
    /// generic text when the OCR message is null.
    /// </summary>
    private static DocumentAnalysisIssue ToIssue(OcrPageResult result, int pageNumber)
    {
        var code = result.Status switch
        {
            DocumentTextExtractionStatus.OcrUnavailable => DocumentAnalysisIssueCode.IntelligenceServiceUnavailable,
            DocumentTextExtractionStatus.PoorOcrQuality => DocumentAnalysisIssueCode.PoorOcrQuality,
            DocumentTextExtractionStatus.NoUsableText => DocumentAnalysisIssueCode.NoOcrTextDetected,
            DocumentTextExtractionStatus.FileUnreadable => DocumentAnalysisIssueCode.FileUnreadable,
            _ => DocumentAnalysisIssueCode.ExtractionFailed,
        };

        return new DocumentAnalysisIssue
        {
            Code = code,
            Severity = result.Status == DocumentTextExtractionStatus.PoorOcrQuality
                ? DocumentAnalysisIssueSeverity.Warning
                : DocumentAnalysisIssueSeverity.Error,
            Message = $"Page {pageNumber}: {result.StatusMessage ?? "OCR failed."}",
        };
    }

    private static ExtractedDocumentText FileUnreadable(string message)
    {
        return Failure(DocumentTextExtractionStatus.FileUnreadable, message, DocumentAnalysisIssueCode.FileUnreadable);
    }

    /// <summary>
    /// The result carries only a status, a message, a page count and one Error issue whose message
    /// equals StatusMessage. Details, when present, are appended after a space.
    /// </summary>
    private static ExtractedDocumentText Failure(
        DocumentTextExtractionStatus status,
        string message,
        DocumentAnalysisIssueCode issueCode,
        string? details = null,
        int pageCount = 0)
    {
        var statusMessage = string.IsNullOrWhiteSpace(details) ? message : $"{message} {details}";
        return new ExtractedDocumentText
        {
            Status = status,
            StatusMessage = statusMessage,
            PageCount = pageCount,
            Issues =
            [
                new DocumentAnalysisIssue
                {
                    Code = issueCode,
                    Severity = DocumentAnalysisIssueSeverity.Error,
                    Message = statusMessage,
                },
            ],
        };
    }
}
