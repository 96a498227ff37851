// TesseractOCR stand-in (stubs/): Engine, Page and Pix.Image as the program calls them. The recognition runs in
// Debian's tesseract program (tesseract-ocr), English, with the trained data from the folder the engine is given.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using TesseractOCR.Enums;

namespace TesseractOCR.Enums
{
    public enum Language { English }

    public enum EngineMode { TesseractOnly = 0, LstmOnly = 1, TesseractAndLstm = 2, Default = 3 }
}

namespace TesseractOCR.Pix
{
    /// <summary>An encoded image held in memory; loading checks only that the bytes are an image.</summary>
    public sealed class Image : IDisposable
    {
        private Image(byte[] data) => Data = data;

        internal byte[] Data { get; }

        public static Image LoadFromMemory(byte[] bytes)
        {
            if (bytes is null || !IsImage(bytes))
            {
                throw new IOException("Failed to load image from memory.");
            }

            return new Image(bytes);
        }

        private static bool IsImage(byte[] bytes)
        {
            bool StartsWith(params byte[] magic) => bytes.Length >= magic.Length && magic.Select((value, index) => bytes[index] == value).All(match => match);
            return StartsWith(0x89, 0x50, 0x4E, 0x47)
                || StartsWith(0xFF, 0xD8, 0xFF)
                || StartsWith(0x49, 0x49, 0x2A, 0x00)
                || StartsWith(0x4D, 0x4D, 0x00, 0x2A)
                || StartsWith(0x42, 0x4D)
                || StartsWith(0x47, 0x49, 0x46, 0x38)
                || (StartsWith(0x52, 0x49, 0x46, 0x46) && bytes.Length > 12 && bytes[8] == 0x57 && bytes[9] == 0x45 && bytes[10] == 0x42 && bytes[11] == 0x50);
        }

        public void Dispose()
        {
        }
    }
}

namespace TesseractOCR
{
    public sealed class Engine : IDisposable
    {
        private readonly string dataPath;

        /// <summary>
        /// In this stub language and engineMode are ignored and nothing is loaded until Process,
        /// which always passes eng to the tesseract program; the library's engine initialises
        /// Tesseract with the given language and mode when it is constructed.
        /// </summary>
        public Engine(string dataPath, Language language, EngineMode engineMode)
        {
            this.dataPath = dataPath;
        }

        /// <summary>Runs tesseract once for the page text and its word confidences (TSV).</summary>
        public Page Process(Pix.Image image)
        {
            string work = Path.Combine(Path.GetTempPath(), "tesseract-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                string input = Path.Combine(work, "page.img");
                File.WriteAllBytes(input, image.Data);
                var start = new ProcessStartInfo("tesseract")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    Arguments = $"\"{input}\" \"{Path.Combine(work, "page")}\" --tessdata-dir \"{dataPath}\" -l eng -c tessedit_create_txt=1 -c tessedit_create_tsv=1"
                };
                using var process = System.Diagnostics.Process.Start(start)!;
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("Tesseract could not read the image. " + error.Trim());
                }

                var confidences = File.ReadAllLines(Path.Combine(work, "page.tsv"))
                    .Skip(1)
                    .Select(line => line.Split('\t'))
                    .Where(fields => fields.Length >= 12 && fields[0] == "5" && fields[11].Trim().Length > 0)
                    .Select(fields => float.Parse(fields[10], CultureInfo.InvariantCulture))
                    .Where(confidence => confidence >= 0)
                    .ToList();
                return new Page(File.ReadAllText(Path.Combine(work, "page.txt")), confidences.Count == 0 ? 0f : confidences.Average() / 100f);
            }
            finally
            {
                Directory.Delete(work, recursive: true);
            }
        }

        /// <summary>
        /// Empty in this stub, whereas the library's engine and image free their native Tesseract
        /// and Leptonica objects on disposal.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class Page : IDisposable
    {
        internal Page(string text, float meanConfidence)
        {
            Text = text;
            MeanConfidence = meanConfidence;
        }

        public string Text { get; }

        /// <summary>The mean word confidence, from 0 to 1.</summary>
        public float MeanConfidence { get; }

        public void Dispose()
        {
        }
    }
}
