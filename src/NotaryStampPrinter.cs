/*
 * Prints and previews a single-page rubber-stamp image (a round seal, a corporate seal, a
 * certified-copy box, a tax-document box or a rectangular commission stamp) from the values in a
 * NotaryStampData. ShowPreview asks for a printer and then previews the document that
 * CreatePrintDocument builds, whose PrintPage handler calls DrawStamp. DrawStamp sizes and places
 * the stamp in hundredths of an inch, applies any rotation, and hands a bounds rectangle to one
 * style-specific drawing method. Those drawers share helpers for arc text, logo recoloring and
 * text lookups. All ink is drawn in one color, defaulting to black.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace TalneFen
{
    public static class NotaryStampPrinter
    {
        /// <summary>
        /// Resolved against the application's base directory, not the working directory, and only
        /// checked for existence when a rectangular stamp without a selected logo is drawn.
        /// </summary>
        private static readonly string ConnecticutSealPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OIP Firefly Upscaler 4x scale.png");
        /// <summary>
        /// Forced size for notary-public and corporate seals in DrawStamp, overriding the requested
        /// width and height; 1.50 inches becomes 150 hundredths, a 150 by 150 bounds square.
        /// </summary>
        private const decimal NotarySealDiameterInches = 1.50m;

        /// <summary>
        /// The print dialog comes first, so the printer chosen there is attached to the same
        /// document that the preview then renders. Cancelling the print dialog returns without
        /// showing any preview.
        /// </summary>
        public static void ShowPreview(IWin32Window owner, NotaryStampData data)
        {
            using PrintDocument document = CreatePrintDocument(data);

            using PrintDialog printDialog = new PrintDialog
            {
                Document = document,
                AllowSomePages = false,
                AllowSelection = false,
                UseEXDialog = true
            };

            // Any result other than OK, including Cancel or closing the dialog, ends here without
            // showing the preview.
            if (printDialog.ShowDialog(owner) != DialogResult.OK)
                return;

            using PrintPreviewDialog previewDialog = new PrintPreviewDialog
            {
                Document = document,
                Text = "Notary Public Stamp Preview",
                WindowState = FormWindowState.Maximized
            };

            // Registered before ShowDialog because ShowDialog blocks until the preview window
            // closes.
            PrintPreviewFocusHelper.FocusWhenShown(previewDialog);
            previewDialog.ShowDialog(owner);
        }

        /// <summary>
        /// The caller owns the returned document and must dispose it, as ShowPreview does with its
        /// using declaration.
        /// </summary>
        public static PrintDocument CreatePrintDocument(NotaryStampData data)
        {
            // Zero margins keep the page coordinate origin at the page corner, so LeftInches and
            // TopInches are measured from there.
            PrintDocument document = new PrintDocument
            {
                DocumentName = "Notary Public Stamp",
                DefaultPageSettings =
                {
                    Margins = new Margins(0, 0, 0, 0)
                }
            };

            // The handler never sets HasMorePages, so the document always prints one page. The
            // lambda captures data, and every print or preview render draws from it again.
            document.PrintPage += (_, e) =>
            {
                // Without a Graphics there is nothing to draw on, so the page is left blank.
                if (e.Graphics is null)
                    return;

                // PrintPage graphics work in hundredths of an inch by default, which is the unit
                // DrawStamp converts into.
                DrawStamp(e.Graphics, data);
            };

            return document;
        }

        /// <summary>
        /// The order of the style checks matters: a corporate purpose or the round style wins over
        /// any certified-copy or tax setting, and certified copy wins over tax. Anything unmatched
        /// falls through to the rectangular commission stamp.
        /// </summary>
        private static void DrawStamp(Graphics graphics, NotaryStampData data)
        {
            // Zero or negative sizes fall back to a 3.00 by 1.40 inch stamp, which becomes 300 by
            // 140 hundredths.
            decimal width = data.WidthInches > 0 ? data.WidthInches : 3.00m;
            decimal height = data.HeightInches > 0 ? data.HeightInches : 1.40m;
            if (IsNotaryPublicSeal(data) || IsCorporateSeal(data))
            {
                // Both dimensions are fixed at 1.5 inches, whatever width and height were entered.
                width = NotarySealDiameterInches;
                height = NotarySealDiameterInches;
            }
            else if (IsRoundSeal(data))
            {
                // Other round seals keep the larger side so the circle fits: 2.00 by 1.40 becomes
                // 2.00 by 2.00.
                width = height = Math.Max(width, height);
            }

            // Position and size are turned into hundredths of an inch; a left of 0.5 and a width
            // of 1.5 give an X of 50 and a width of 150.
            RectangleF bounds = new RectangleF(
                ToHundredths(data.LeftInches),
                ToHundredths(data.TopInches),
                ToHundredths(width),
                ToHundredths(height));

            // Saving the state lets the rotation and the SmoothingMode that each drawer sets be
            // undone by the final Restore, so nothing leaks into later drawing on the same
            // Graphics.
            System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
            if (data.RotationDegrees != 0)
            {
                // Translating to the center, rotating and translating back rotates the stamp about
                // its own middle. For bounds (50, 50, 150, 150) the pivot is (125, 125). GDI+
                // positive angles turn clockwise on the page.
                graphics.TranslateTransform(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
                graphics.RotateTransform((float)data.RotationDegrees);
                graphics.TranslateTransform(-(bounds.X + bounds.Width / 2f), -(bounds.Y + bounds.Height / 2f));
            }

            // Corporate seals also take this branch, because IsRoundSeal includes them;
            // DrawRoundSeal then redirects them.
            if (IsRoundSeal(data))
                DrawRoundSeal(graphics, data, bounds);
            else if (IsCertifiedCopy(data))
                DrawCertifiedCopyStamp(graphics, data, bounds);
            else if (IsTaxDocument(data))
                DrawTaxDocumentStamp(graphics, data, bounds);
            else
                DrawRectangularCommissionStamp(graphics, data, bounds);

            // Restore must pair with the Save above; without it the rotation would stay on the
            // Graphics after this call.
            graphics.Restore(state);
        }

        /// <summary>
        /// For a 150-hundredths square, the solid outer ring is 142 across and the dotted inner
        /// ring is 94 across. The name runs over the top arc at radius 58, the state runs under the
        /// bottom arc at radius 58, and the commission date sits on a smaller bottom arc at radius
        /// 43, inside the dotted ring.
        /// </summary>
        private static void DrawRoundSeal(Graphics graphics, NotaryStampData data, RectangleF bounds)
        {
            // Corporate seals share the round branch in DrawStamp but use their own layout.
            if (IsCorporateSeal(data))
            {
                DrawCorporateSeal(graphics, data, bounds);
                return;
            }

            Color stampColor = GetStampColor(data);
            using Pen outerPen = new Pen(stampColor, 1.0f);
            using Pen innerPen = new Pen(stampColor, 1.3f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
            using SolidBrush textBrush = new SolidBrush(stampColor);
            using Font slantedFont = new Font("Arial", 11.5f, FontStyle.Regular);
            using Font slantedCommissionFont = new Font("Arial", 5.75f, FontStyle.Regular);
            using StringFormat centered = CenteredFormat();

            // Set after DrawStamp's Save, so DrawStamp's Restore resets it.
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // A negative amount shrinks the rectangle on every side: -4 on a 150 square gives 142
            // starting 4 in.
            RectangleF outerCircle = Inflate(bounds, -4);
            graphics.DrawEllipse(outerPen, outerCircle);

            RectangleF innerBorder = Inflate(bounds, -28);
            graphics.DrawEllipse(innerPen, innerBorder);

            // With a 150 height this label box starts 45 below the top, and the PUBLIC box starts
            // 84 below the top; each is 106 wide and 30 tall, leaving room between them for the
            // center ornament.
            RectangleF notaryLabel = new RectangleF(
                bounds.X + 22,
                bounds.Y + bounds.Height * .30F,
                bounds.Width - 44,
                30);
            RectangleF publicLabel = new RectangleF(
                bounds.X + 22,
                bounds.Y + bounds.Height * .58F - 3,
                bounds.Width - 44,
                30);

            // Radii come from the smaller side, so the arcs stay inside a circle even if the
            // bounds are not square.
            PointF center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
            float innerRadius = Math.Min(bounds.Width, bounds.Height) / 2f - 17;
            float commissionRadius = Math.Min(bounds.Width, bounds.Height) / 2f - 32;
            // An angle of -90 is straight up, because the page's y axis points down, so the name
            // is centered on the top of the ring.
            DrawCircularText(graphics, (data.NotaryName ?? string.Empty).ToUpperInvariant(), slantedFont, textBrush, center, innerRadius, -90, false);
            graphics.DrawString("NOTARY", slantedFont, textBrush, notaryLabel, centered);
            DrawCenterOrnament(graphics, bounds, stampColor);

            graphics.DrawString("PUBLIC", slantedFont, textBrush, publicLabel, centered);
            // Centered at 104 degrees rather than 90, so this arc sits a little left of the bottom
            // center, off the state name's center line.
            DrawCircularText(graphics, GetCommissionLine(data), slantedCommissionFont, textBrush, center, commissionRadius, 104, true);
            DrawCircularText(graphics, GetSealState(data), slantedFont, textBrush, center, innerRadius, 90, true);
        }

        /// <summary>
        /// Laid out like the round notary seal but with a thicker outer ring: the upper-cased name
        /// runs across the top, a logo or an empty circle sits in the middle, and a year line plus
        /// the state run along the bottom. The wider maximum sweeps and the angle scales above 1
        /// spread the letters further around the ring.
        /// </summary>
        private static void DrawCorporateSeal(Graphics graphics, NotaryStampData data, RectangleF bounds)
        {
            Color stampColor = GetStampColor(data);
            using Pen outerPen = new Pen(stampColor, 3.0f);
            using Pen innerPen = new Pen(stampColor, 1.3f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
            using SolidBrush textBrush = new SolidBrush(stampColor);
            using Font titleFont = new Font("Segoe UI Semibold", 10.0f, FontStyle.Regular);
            using Font detailFont = new Font("Segoe UI Semibold", 5.0f, FontStyle.Regular);
            using StringFormat centered = CenteredFormat();

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            RectangleF outerCircle = Inflate(bounds, -4);
            graphics.DrawEllipse(outerPen, outerCircle);

            RectangleF innerBorder = Inflate(bounds, -28);
            graphics.DrawEllipse(innerPen, innerBorder);

            PointF center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
            // For a 150 square the name and state ride at radius 56, and the year line rides at
            // radius 43.
            float textRadius = Math.Min(bounds.Width, bounds.Height) / 2f - 19;
            float commissionRadius = Math.Min(bounds.Width, bounds.Height) / 2f - 32;
            string corporateName = TrimValue(data.NotaryName);
            DrawCircularText(graphics, corporateName.ToUpperInvariant(), titleFont, textBrush, center, textRadius, -90, false, 250, 1.15f);

            // Twenty millimeters is about 78.7 hundredths of an inch, centered on the seal.
            float logoDiameter = MillimetersToHundredths(20);
            RectangleF logoBounds = new RectangleF(
                center.X - logoDiameter / 2f,
                center.Y - logoDiameter / 2f,
                logoDiameter,
                logoDiameter);
            using Image? stampLogo = LoadSelectedStampLogo(data);
            // Without a usable logo an empty dotted circle marks the logo area instead.
            if (stampLogo is not null)
                DrawMonochromeImageInCircle(graphics, stampLogo, logoBounds, stampColor);
            else
                graphics.DrawEllipse(innerPen, logoBounds);

            DrawCircularText(graphics, GetCorporateYearLine(data), detailFont, textBrush, center, commissionRadius, 90, true, 145, 1.08f);
            DrawCircularText(graphics, GetSealState(data), titleFont, textBrush, center, textRadius, 90, true, 190, 1.15f);
        }

        /// <summary>
        /// Draws a double border, a logo square on the left, and three centered text rows to its
        /// right. The rows sit at fixed offsets of 12, 37 and 62 from the top and do not scale with
        /// the stamp height.
        /// </summary>
        private static void DrawRectangularCommissionStamp(Graphics graphics, NotaryStampData data, RectangleF bounds)
        {
            Color stampColor = GetStampColor(data);
            using Pen borderPen = new Pen(stampColor, 1.5f);
            using Pen insetPen = new Pen(stampColor, 1f);
            using SolidBrush textBrush = new SolidBrush(stampColor);
            using Font titleFont = new Font("Times New Roman", 11f, FontStyle.Bold);
            using Font bodyFont = new Font("Times New Roman", 9f, FontStyle.Regular);
            using StringFormat centered = CenteredFormat();

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            graphics.DrawRectangle(insetPen, bounds.X + 5, bounds.Y + 5, bounds.Width - 10, bounds.Height - 10);

            // For the default height of 140 the logo is min(60, 112) = 60 square, centered
            // vertically 40 from the top. A height under 88 shrinks it below 60.
            float logoWidth = Math.Min(60, bounds.Height - 28);
            RectangleF logoBounds = new RectangleF(
                bounds.X + 14,
                bounds.Y + (bounds.Height - logoWidth) / 2f,
                logoWidth,
                logoWidth);
            using Image? stampLogo = LoadSelectedStampLogo(data);
            // A selected logo is fitted inside the square keeping its aspect ratio; otherwise the
            // seal image file, or the center ornament if that file is missing, fills the square.
            if (stampLogo is not null)
                DrawMonochromeImage(graphics, stampLogo, GetContainedImageBounds(stampLogo, logoBounds), stampColor);
            else
                DrawConnecticutSealImage(graphics, logoBounds, stampColor);

            // With bounds 300 wide, text starts 84 in from the left and is 206 wide. The floor of
            // 10 keeps the width positive when the logo takes most of the stamp.
            float textLeft = logoBounds.Right + 10;
            float textWidth = Math.Max(10, bounds.Right - textLeft - 10);
            RectangleF nameBounds = new RectangleF(textLeft, bounds.Y + 12, textWidth, 22);
            RectangleF stateBounds = new RectangleF(textLeft, bounds.Y + 37, textWidth, 22);
            RectangleF commissionLineBounds = new RectangleF(textLeft, bounds.Y + 62, textWidth, 22);

            graphics.DrawString(data.NotaryName, titleFont, textBrush, nameBounds, centered);
            graphics.DrawString("Notary Public, State of " + GetDisplayState(data), bodyFont, textBrush, stateBounds, centered);
            // The date is formatted with MM/dd/yyyy under the current culture's date separator;
            // with no date the label is printed alone, leaving room to write one in.
            string commissionLine = data.CommissionExpires.HasValue
                ? "My Commission Expires " + data.CommissionExpires.Value.ToString("MM/dd/yyyy")
                : "My Commission Expires";
            graphics.DrawString(commissionLine, bodyFont, textBrush, commissionLineBounds, centered);
        }

        /// <summary>
        /// Despite the member names, CommissionNumber is used as the bold header and Jurisdiction
        /// as the wrapped body text. The signature line and signer name sit at fixed offsets from
        /// the top, not from the bottom.
        /// </summary>
        private static void DrawCertifiedCopyStamp(Graphics graphics, NotaryStampData data, RectangleF bounds)
        {
            Color stampColor = GetStampColor(data);
            using Pen borderPen = new Pen(stampColor, 2f);
            using Pen thinPen = new Pen(stampColor, 1f);
            using SolidBrush textBrush = new SolidBrush(stampColor);
            using Font headerFont = new Font("Times New Roman", 13f, FontStyle.Bold);
            using Font bodyFont = new Font("Times New Roman", 8.5f, FontStyle.Regular);
            using Font smallFont = new Font("Times New Roman", 8f, FontStyle.Regular);
            using StringFormat centered = CenteredFormat();
            using StringFormat wrapped = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.Word,
                FormatFlags = StringFormatFlags.LineLimit
            };

            // Set after DrawStamp's Save, so it is reset by DrawStamp's Restore.
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            graphics.DrawRectangle(thinPen, bounds.X + 6, bounds.Y + 6, bounds.Width - 12, bounds.Height - 12);

            RectangleF headerBounds = new RectangleF(bounds.X + 12, bounds.Y + 10, bounds.Width - 24, 24);
            RectangleF commissionBounds = new RectangleF(bounds.X + 18, bounds.Y + 38, bounds.Width - 36, 46);
            RectangleF dateBounds = new RectangleF(bounds.X + 18, bounds.Y + 88, bounds.Width - 36, 18);
            // For a width of 300 the signature line runs from 102 to 252 across, at 122 below the
            // top.
            float lineStart = bounds.X + bounds.Width * .34f;
            float lineEnd = bounds.Right - bounds.Width * .16f;
            float lineY = bounds.Y + 122;

            string header = TrimValue(data.CommissionNumber);
            // A blank header is skipped entirely, leaving its band empty.
            if (header.Length > 0)
                graphics.DrawString(header, headerFont, textBrush, headerBounds, centered);

            // Word trimming with LineLimit shows only the lines that fit whole in the 46-high box.
            graphics.DrawString(TrimValue(data.Jurisdiction), bodyFont, textBrush, commissionBounds, wrapped);
            graphics.DrawString("Date " + data.StampDate.ToString("MM/dd/yyyy"), smallFont, textBrush, dateBounds, centered);
            graphics.DrawLine(thinPen, lineStart, lineY, lineEnd, lineY);
            // The label box spans 18 to 90 across, left of the line start at 34 percent of the
            // width, and straddles the line vertically.
            graphics.DrawString("Signature", smallFont, textBrush, new RectangleF(bounds.X + 18, lineY - 10, 72, 16), centered);
            string signerName = TrimValue(data.NotaryName);
            graphics.DrawString(signerName, smallFont, textBrush, new RectangleF(bounds.X + 18, lineY + 8, bounds.Width - 36, 18), centered);
        }

        /// <summary>
        /// Draws a fixed TAX DOCUMENT header and then spreads between two and six single-line rows
        /// evenly over the remaining height.
        /// </summary>
        private static void DrawTaxDocumentStamp(Graphics graphics, NotaryStampData data, RectangleF bounds)
        {
            Color stampColor = GetStampColor(data);
            using Pen borderPen = new Pen(stampColor, 2f);
            using Pen thinPen = new Pen(stampColor, 1f);
            using SolidBrush textBrush = new SolidBrush(stampColor);
            using Font headerFont = new Font("Times New Roman", 12f, FontStyle.Bold);
            using Font bodyFont = new Font("Times New Roman", 7.5f, FontStyle.Regular);
            using StringFormat centered = CenteredFormat();
            using StringFormat wrapped = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            };

            // Set after DrawStamp's Save, so DrawStamp's Restore resets it.
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            graphics.DrawRectangle(thinPen, bounds.X + 6, bounds.Y + 6, bounds.Width - 12, bounds.Height - 12);

            RectangleF headerBounds = new RectangleF(bounds.X + 12, bounds.Y + 9, bounds.Width - 24, 24);
            graphics.DrawString("TAX DOCUMENT", headerFont, textBrush, headerBounds, centered);

            // The jurisdiction row is always added, with its default label when it is empty. The
            // labelled rows are added only when their value is not blank.
            List<string> lines = new List<string>
            {
                GetStampLine(data, "Received / Filed")
            };
            // Despite the member names, NotaryName fills the preparer row, CommissionNumber the
            // reference row and County the office row.
            AddTaxStampLine(lines, "Prepared by", data.NotaryName);
            AddTaxStampLine(lines, "Reference no.", data.CommissionNumber);
            AddTaxStampLine(lines, "Office / Dept.", data.County);
            AddTaxStampLine(lines, "State", data.State);
            // The date row is always present, so the list always holds at least two rows.
            lines.Add("Received date: " + data.StampDate.ToString("MM/dd/yyyy"));

            // Rows begin 34 below the top, under the header band.
            float lineTop = bounds.Y + 34;
            // With a height of 140 and all six rows, each row gets (140 - 34 - 8) / 6, about 16.3.
            // With only the two fixed rows each gets 49. The floor of 12 lets rows run past the
            // bottom on very short stamps.
            float lineHeight = Math.Max(12, (bounds.Bottom - lineTop - 8) / Math.Max(1, lines.Count));
            for (int i = 0; i < lines.Count; i++)
            {
                RectangleF lineBounds = new RectangleF(bounds.X + 12, lineTop + i * lineHeight, bounds.Width - 24, lineHeight);
                // NoWrap with ellipsis trimming keeps each value on one line and cuts long values
                // with an ellipsis.
                graphics.DrawString(lines[i], bodyFont, textBrush, lineBounds, wrapped);
            }
        }

        /// <summary>
        /// The label is dropped together with a blank or null value, so empty fields leave no
        /// orphan label.
        /// </summary>
        private static void AddTaxStampLine(List<string> lines, string label, string value)
        {
            string trimmed = TrimValue(value);
            if (trimmed.Length > 0)
                lines.Add(label + ": " + trimmed);
        }

        /// <summary>
        /// Draws three horizontal strokes and two arrowheads centered on the bounds, 60 wide in
        /// all, independent of the bounds size.
        /// </summary>
        private static void DrawCenterOrnament(Graphics graphics, RectangleF bounds, Color stampColor)
        {
            float centerY = bounds.Y + bounds.Height / 2f;
            float centerX = bounds.X + bounds.Width / 2f;
            using Pen ornamentPen = new Pen(stampColor, 1.2f);
            graphics.DrawLine(ornamentPen, centerX - 28, centerY, centerX + 28, centerY);
            graphics.DrawLine(ornamentPen, centerX - 13, centerY - 3, centerX + 13, centerY - 3);
            graphics.DrawLine(ornamentPen, centerX - 13, centerY + 3, centerX + 13, centerY + 3);

            using SolidBrush brush = new SolidBrush(stampColor);
            graphics.FillPolygon(brush, new[]
            {
                new PointF(centerX - 30, centerY),
                new PointF(centerX - 22, centerY - 4),
                new PointF(centerX - 22, centerY + 4)
            });
            graphics.FillPolygon(brush, new[]
            {
                new PointF(centerX + 30, centerY),
                new PointF(centerX + 22, centerY - 4),
                new PointF(centerX + 22, centerY + 4)
            });
        }

        /// <summary>
        /// Looked up on every draw, so adding or removing the file takes effect at the next render.
        /// </summary>
        private static void DrawConnecticutSealImage(Graphics graphics, RectangleF bounds, Color stampColor)
        {
            if (File.Exists(ConnecticutSealPath))
            {
                using Image seal = Image.FromFile(ConnecticutSealPath);
                DrawMonochromeImage(graphics, seal, bounds, stampColor);
            }
            else
            {
                // Without the seal image, the ornament is centered in the logo square instead.
                DrawCenterOrnament(graphics, bounds, stampColor);
            }
        }

        /// <summary>
        /// Source names are matched after trimming and ignoring case. The caller disposes whatever
        /// is returned, and a null result sends each caller to its own fallback.
        /// </summary>
        private static Image? LoadSelectedStampLogo(NotaryStampData data)
        {
            string source = (data.StampLogoSource ?? string.Empty).Trim();
            // The repository's result is passed back unchanged.
            if (source.Equals("Company main logo", StringComparison.OrdinalIgnoreCase))
                return CustomerSettingsRepository.LoadConfiguredLogoOrDefault();

            // A custom source whose path is missing or unreadable returns null rather than the
            // company logo.
            if (source.Equals("Custom stamp logo", StringComparison.OrdinalIgnoreCase)
                && LoadImageCopy(data.StampLogoPath) is Image customLogo)
            {
                return customLogo;
            }

            return null;
        }

        /// <summary>
        /// Returns an independent Bitmap so the file opened by Image.FromFile is released when the
        /// using block ends. A blank path, a missing file or any load failure yields null.
        /// </summary>
        private static Image? LoadImageCopy(string? path)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return null;

            try
            {
                using Image source = Image.FromFile(path);
                return new Bitmap(source);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the default maximum sweep of 170 degrees.
        /// </summary>
        private static void DrawCircularText(
            Graphics graphics,
            string text,
            Font font,
            Brush brush,
            PointF center,
            float radius,
            float centerAngle,
            bool drawBottomArc)
        {
            DrawCircularText(graphics, text, font, brush, center, radius, centerAngle, drawBottomArc, 170);
        }

        /// <summary>
        /// Uses an angle scale of 1, so the sweep follows the measured text width alone.
        /// </summary>
        private static void DrawCircularText(
            Graphics graphics,
            string text,
            Font font,
            Brush brush,
            PointF center,
            float radius,
            float centerAngle,
            bool drawBottomArc,
            float maxAngle)
        {
            DrawCircularText(graphics, text, font, brush, center, radius, centerAngle, drawBottomArc, maxAngle, 1);
        }

        /// <summary>
        /// Places each character separately around a circle, turned so its baseline follows the
        /// curve. The sweep is the arc the measured text would cover, scaled up by angleScale and
        /// clamped to between 28 degrees and maxAngle. Top arcs read clockwise from left to right;
        /// bottom arcs run counter-clockwise so they also read left to right, with letters flipped
        /// to stay upright.
        /// </summary>
        private static void DrawCircularText(
            Graphics graphics,
            string text,
            Font font,
            Brush brush,
            PointF center,
            float radius,
            float centerAngle,
            bool drawBottomArc,
            float maxAngle,
            float angleScale)
        {
            text = (text ?? string.Empty).Trim();
            // Blank text or a non-positive radius draws nothing; a radius can fall to zero or
            // below when a small stamp is reduced by the fixed offsets.
            if (text.Length == 0 || radius <= 0)
                return;

            using StringFormat centered = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };

            float textWidth = Math.Max(1, graphics.MeasureString(text, font).Width);
            float circumference = (float)(2 * Math.PI * radius);
            // Radius 58 gives a circumference of about 364.4. Text measuring 100 wide covers 100 /
            // 364.4 * 360, about 98.8 degrees. Scales below 1 count as 1, so they never narrow the
            // arc.
            float requestedSweep = Math.Min(maxAngle, Math.Max(28, textWidth / circumference * 360 * Math.Max(1, angleScale)));
            // For six letters over 98.8 degrees the step is about 19.8. A single letter has no
            // step and sits at the start angle, 14 or more degrees off center, because the sweep
            // is never below 28.
            float step = text.Length == 1 ? 0 : requestedSweep / (text.Length - 1);
            // Centered at -90 with a 98.8 sweep, a top arc starts at -139.4 and ends at -40.6.
            // Centered at 90, a bottom arc starts at 139.4 on the lower left and moves down to
            // 40.6 on the lower right.
            float startAngle = drawBottomArc
                ? centerAngle + requestedSweep / 2
                : centerAngle - requestedSweep / 2;

            for (int i = 0; i < text.Length; i++)
            {
                float angle = drawBottomArc
                    ? startAngle - step * i
                    : startAngle + step * i;
                double radians = Math.PI * angle / 180d;
                PointF position = new PointF(
                    center.X + (float)Math.Cos(radians) * radius,
                    center.Y + (float)Math.Sin(radians) * radius);

                // Each letter gets its own saved state, so the translate and rotate never add up
                // from one letter to the next.
                System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
                graphics.TranslateTransform(position.X, position.Y);
                // The extra 90 degrees puts the letter tangent to the circle. At the top, -90 + 90
                // = 0 leaves it upright; at the bottom, 90 + 90 + 180 = 360 also leaves it
                // upright.
                graphics.RotateTransform(angle + 90 + (drawBottomArc ? 180 : 0));
                graphics.DrawString(text[i].ToString(), font, brush, 0, 0, centered);
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// Rounding to whole units can collapse tiny bounds to zero size, which are skipped.
        /// </summary>
        private static void DrawMonochromeImage(Graphics graphics, Image image, RectangleF bounds, Color stampColor)
        {
            Rectangle destination = Rectangle.Round(bounds);
            if (destination.Width <= 0 || destination.Height <= 0)
                return;

            using Bitmap coloredImage = CreateStampColorImage(image, stampColor);
            graphics.DrawImage(coloredImage, destination);
        }

        /// <summary>
        /// Each pixel keeps only a strength: fully transparent pixels and pixels with brightness of
        /// 0.9 or more become transparent, and darker pixels take the stamp color with alpha scaled
        /// by (0.9 - brightness) / 0.9. An opaque pixel of brightness 0.45 gets alpha 128, and
        /// black stays fully opaque. The caller must dispose the returned bitmap.
        /// </summary>
        private static Bitmap CreateStampColorImage(Image image, Color stampColor)
        {
            Color stroke = stampColor.IsEmpty ? Color.Black : stampColor;
            using Bitmap source = new Bitmap(image);
            Bitmap output = new Bitmap(source.Width, source.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    Color pixel = source.GetPixel(x, y);
                    if (pixel.A == 0)
                    {
                        output.SetPixel(x, y, Color.Transparent);
                        continue;
                    }

                    float brightness = pixel.GetBrightness();
                    if (brightness >= .9f)
                    {
                        output.SetPixel(x, y, Color.Transparent);
                        continue;
                    }

                    int alpha = (int)Math.Round(pixel.A * Math.Min(1f, (.9f - brightness) / .9f));
                    output.SetPixel(x, y, Color.FromArgb(alpha, stroke.R, stroke.G, stroke.B));
                }
            }

            return output;
        }

        /// <summary>
        /// The clip is the circle itself, while the image is fitted to a slightly smaller inset
        /// square. With a diameter of 78.7 the inset is about 6.3, leaving about 66.1 for the
        /// image; the 2-unit floor keeps a margin on tiny circles.
        /// </summary>
        private static void DrawMonochromeImageInCircle(Graphics graphics, Image image, RectangleF bounds, Color stampColor)
        {
            float diameter = Math.Min(bounds.Width, bounds.Height);
            RectangleF circle = new RectangleF(
                bounds.X + (bounds.Width - diameter) / 2f,
                bounds.Y + (bounds.Height - diameter) / 2f,
                diameter,
                diameter);

            float inset = Math.Max(2f, diameter * .08f);
            RectangleF imageBounds = Inflate(circle, -inset);
            System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
            using (System.Drawing.Drawing2D.GraphicsPath clipPath = new System.Drawing.Drawing2D.GraphicsPath())
            {
                clipPath.AddEllipse(circle);
                graphics.SetClip(clipPath);
                DrawMonochromeImage(graphics, image, GetContainedImageBounds(image, imageBounds), stampColor);
                // Restore removes the clip as well, so later drawing is not confined to the logo
                // circle.
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// Fits the image inside the bounds without distortion and centers it on the short axis. A
        /// 200 by 100 image in a 60 square becomes 60 by 30, moved down 15; a 100 by 200 image
        /// becomes 30 by 60, moved right 15. Empty sizes return the bounds unchanged.
        /// </summary>
        private static RectangleF GetContainedImageBounds(Image image, RectangleF bounds)
        {
            if (image.Width <= 0 || image.Height <= 0 || bounds.Width <= 0 || bounds.Height <= 0)
                return bounds;

            float imageRatio = image.Width / (float)image.Height;
            float boundsRatio = bounds.Width / bounds.Height;
            if (imageRatio > boundsRatio)
            {
                float height = bounds.Width / imageRatio;
                return new RectangleF(bounds.X, bounds.Y + (bounds.Height - height) / 2f, bounds.Width, height);
            }

            float width = bounds.Height * imageRatio;
            return new RectangleF(bounds.X + (bounds.Width - width) / 2f, bounds.Y, width, bounds.Height);
        }

        /// <summary>
        /// Each call returns a new StringFormat, which the caller disposes.
        /// </summary>
        private static StringFormat CenteredFormat()
        {
            return new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };
        }

        /// <summary>
        /// Positive amounts grow the rectangle and negative amounts shrink it, on all four sides at
        /// once.
        /// </summary>
        private static RectangleF Inflate(RectangleF bounds, float amount)
        {
            return new RectangleF(
                bounds.X - amount,
                bounds.Y - amount,
                bounds.Width + amount * 2,
                bounds.Height + amount * 2);
        }

        /// <summary>
        /// A corporate purpose counts as round whatever the style is.
        /// </summary>
        private static bool IsRoundSeal(NotaryStampData data)
        {
            return data.StampStyle.Equals("Round Seal", StringComparison.OrdinalIgnoreCase)
                || IsCorporateSeal(data);
        }

        /// <summary>
        /// Both the purpose and the style must match; a Round Seal style with another purpose keeps
        /// its entered size, squared up in DrawStamp.
        /// </summary>
        private static bool IsNotaryPublicSeal(NotaryStampData data)
        {
            return data.StampPurpose.Equals("Notary", StringComparison.OrdinalIgnoreCase)
                && data.StampStyle.Equals("Round Seal", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Either the purpose or the style is enough, and both compare without regard to case.
        /// </summary>
        private static bool IsCertifiedCopy(NotaryStampData data)
        {
            return data.StampPurpose.Equals("CertifiedCopy", StringComparison.OrdinalIgnoreCase)
                || data.StampStyle.Equals("Certified Copy", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// As with certified copies, either field selects this style, but DrawStamp checks
        /// certified copy first.
        /// </summary>
        private static bool IsTaxDocument(NotaryStampData data)
        {
            return data.StampPurpose.Equals("TaxDocument", StringComparison.OrdinalIgnoreCase)
                || data.StampStyle.Equals("Tax Document", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsCorporateSeal(NotaryStampData data)
        {
            return data.StampPurpose.Equals("CorporateSeal", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only the tax stamp uses this; when Jurisdiction is blank its first row shows the default
        /// label.
        /// </summary>
        private static string GetStampLine(NotaryStampData data, string defaultValue)
        {
            string jurisdiction = TrimValue(data.Jurisdiction);
            return jurisdiction.Length > 0 ? jurisdiction : defaultValue;
        }

        private static string GetCommissionLine(NotaryStampData data)
        {
            return data.CommissionExpires.HasValue
                ? "My Comm. Exp. " + data.CommissionExpires.Value.ToString("MM/dd/yyyy")
                : "My Comm. Exp.";
        }

        /// <summary>
        /// Joins a founding word taken from CommissionNumber with the Jurisdiction text.
        /// CommissionNumber "LLC" with Jurisdiction "2015" gives "Organized 2015", and a blank
        /// CommissionNumber leaves Jurisdiction alone.
        /// </summary>
        private static string GetCorporateYearLine(NotaryStampData data)
        {
            string qualifier = TrimValue(data.Jurisdiction);
            string prefix = GetCorporateYearPrefix(data);
            if (prefix.Length == 0)
                return qualifier;

            return qualifier.Length == 0
                ? prefix
                : prefix + " " + qualifier;
        }

        private static string GetCorporateYearPrefix(NotaryStampData data)
        {
            // Upper-casing the value once lets every keyword test use ordinal comparison.
            string commissionNumber = (data.CommissionNumber ?? string.Empty).Trim().ToUpperInvariant();
            if (commissionNumber.Length == 0)
                return string.Empty;

            // Matches are substrings and the first hit wins, so the explicit words come before the
            // LLC and CORP/INC abbreviations. "LIMITED LIABILITY CORP" therefore gives Organized
            // before CORP is tested.
            if (commissionNumber.Contains("INCORPORATED", StringComparison.Ordinal))
                return "Incorporated";
            if (commissionNumber.Contains("ORGANIZED", StringComparison.Ordinal))
                return "Organized";
            if (commissionNumber.Contains("ESTABLISHED", StringComparison.Ordinal))
                return "Established";
            if (commissionNumber.Contains("FOUNDED", StringComparison.Ordinal))
                return "Founded";
            if (commissionNumber.Contains("FORMED", StringComparison.Ordinal))
                return "Formed";
            if (commissionNumber.Contains("CHARTERED", StringComparison.Ordinal))
                return "Chartered";
            if (commissionNumber.Contains("REGISTERED", StringComparison.Ordinal))
                return "Registered";
            if (commissionNumber.Contains("LLC", StringComparison.Ordinal)
                || commissionNumber.Contains("LIMITED LIABILITY", StringComparison.Ordinal))
                return "Organized";
            if (commissionNumber.Contains("CORP", StringComparison.Ordinal)
                || commissionNumber.Contains("INC", StringComparison.Ordinal))
                return "Incorporated";

            // Reached only when CommissionNumber is not blank but contains none of the keywords;
            // the trailing period is removed so "Acme LLC." still counts as ending in LLC.
            string signerName = (data.NotaryName ?? string.Empty).Trim().TrimEnd('.').ToUpperInvariant();
            if (signerName.EndsWith("LLC", StringComparison.Ordinal)
                || signerName.EndsWith("LIMITED LIABILITY CORP", StringComparison.Ordinal))
                return "Organized";

            // Any remaining case defaults to Incorporated.
            return "Incorporated";
        }

        private static Color GetStampColor(NotaryStampData data)
        {
            // An unset color falls back to black, so every stamp has visible ink.
            return data.StampColor.IsEmpty ? Color.Black : data.StampColor;
        }

        /// <summary>
        /// The round seals print the state upper-cased, while GetDisplayState keeps the case as
        /// entered for the rectangular stamp.
        /// </summary>
        private static string GetSealState(NotaryStampData data)
        {
            return TrimValue(data.State).ToUpperInvariant();
        }

        private static string GetDisplayState(NotaryStampData data)
        {
            return TrimValue(data.State);
        }

        /// <summary>
        /// Null, empty and whitespace-only values all become an empty string, so callers can test
        /// Length instead of checking for null.
        /// </summary>
        private static string TrimValue(string? value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
        }

        /// <summary>
        /// Multiplies by 100 in decimal before converting, so 1.50 becomes exactly 150.
        /// </summary>
        private static float ToHundredths(decimal inches)
        {
            return (float)(inches * 100m);
        }

        /// <summary>
        /// One inch is 25.4 millimeters, so 20 mm is 20 / 25.4 * 100, about 78.74 hundredths.
        /// </summary>
        private static float MillimetersToHundredths(float millimeters)
        {
            return millimeters / 25.4f * 100f;
        }
    }
}
