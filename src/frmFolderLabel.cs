/*
 * Fills a borderless form that shows a folder label: a bold file number on top, the file name in a
 * read-only rich text box below, and a small picture. A FolderLabelData object is applied at
 * construction or later through LoadLabelData. LoadLabelData sets both texts and replaces both
 * fonts with bold ones built from the data's font family and sizes. It replaces the picture only
 * when the data has one, and sets a category label only if a control named lblCategory is found.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TalneFen;

public class frmFolderLabel : Form
{
    private IContainer components;
    private Label lblFileNumber;
    private PictureBox picLabelImage;
    private RichTextBox rtbLabelLow;

    public frmFolderLabel()
    {
        InitializeComponent();
    }

    public frmFolderLabel(FolderLabelData data)
        : this()
    {
        LoadLabelData(data);
    }

    public void LoadLabelData(FolderLabelData data)
    {
        // On null only the two texts are cleared; the fonts, the picture and the category stay as
        // they were.
        if (data == null)
        {
            lblFileNumber.Text = string.Empty;
            rtbLabelLow.Text = string.Empty;
            return;
        }

        lblFileNumber.Text = data.FileNumber;
        rtbLabelLow.Text = data.FileName;
        // The fonts replaced here are this form's own, so they are released.
        var previousTopFont = lblFileNumber.Font;
        lblFileNumber.Font = CreateLabelFont(
            data.LabelFontFamily,
            data.TopFontSizePoints,
            previousTopFont);
        // The old font is disposed only after the new one is built, because CreateLabelFont reads
        // its family and size as fallbacks.
        previousTopFont.Dispose();

        var previousBottomFont = rtbLabelLow.Font;
        rtbLabelLow.Font = CreateLabelFont(
            data.LabelFontFamily,
            data.BottomFontSizePoints,
            previousBottomFont);
        previousBottomFont.Dispose();

        if (data.Picture != null)
        {
            picLabelImage.Image = data.Picture;
        }

        // Controls are searched by name, including nested children; when none matches, nothing is
        // set.
        if (Controls.Find("lblCategory", true).FirstOrDefault() is Label lblCategory)
        {
            lblCategory.Text = data.Category;
        }
    }

    private static Font CreateLabelFont(string fontFamily, float sizePoints, Font fallbackFont)
    {
        // A blank family or a size of zero or less takes the fallback font's value; for example,
        // size 0 with a 24-point fallback gives 24.
        var resolvedFamily = string.IsNullOrWhiteSpace(fontFamily)
            ? fallbackFont.FontFamily.Name
            : fontFamily.Trim();
        var resolvedSize = sizePoints > 0 ? sizePoints : fallbackFont.Size;

        try
        {
            return new Font(resolvedFamily, resolvedSize, FontStyle.Bold, GraphicsUnit.Point);
        }
        catch
        {
            // If building the font throws, the fallback font's family is used with the resolved
            // size.
            return new Font(fallbackFont.FontFamily, resolvedSize, FontStyle.Bold, GraphicsUnit.Point);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lblFileNumber = new Label();
        picLabelImage = new PictureBox();
        rtbLabelLow = new RichTextBox();
        ((ISupportInitialize)picLabelImage).BeginInit();
        SuspendLayout();
        // 
        // lblFileNumber
        // 
        lblFileNumber.Font = new Font("OCR A Extended", 24F, FontStyle.Bold, GraphicsUnit.Point, 0);
        lblFileNumber.Location = new Point(48, 9);
        lblFileNumber.Name = "lblFileNumber";
        lblFileNumber.Size = new Size(204, 43);
        lblFileNumber.TabIndex = 1;
        lblFileNumber.Text = "16-858";
        lblFileNumber.TextAlign = ContentAlignment.TopCenter;
        // 
        // picLabelImage
        // 
        picLabelImage.ErrorImage = null;
        picLabelImage.Image = Properties.Resources.PoliziaStradale1;
        picLabelImage.Location = new Point(12, 28);
        picLabelImage.Name = "picLabelImage";
        picLabelImage.Size = new Size(36, 36);
        picLabelImage.SizeMode = PictureBoxSizeMode.Zoom;
        picLabelImage.TabIndex = 2;
        picLabelImage.TabStop = false;
        // 
        // rtbLabelLow
        // 
        rtbLabelLow.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        rtbLabelLow.BackColor = SystemColors.Control;
        rtbLabelLow.BorderStyle = BorderStyle.None;
        rtbLabelLow.Font = new Font("Segoe UI Semibold", 10.2F, FontStyle.Bold, GraphicsUnit.Point, 0);
        rtbLabelLow.Location = new Point(54, 50);
        rtbLabelLow.Name = "rtbLabelLow";
        rtbLabelLow.ReadOnly = true;
        rtbLabelLow.Size = new Size(198, 48);
        rtbLabelLow.TabIndex = 3;
        rtbLabelLow.Text = "The File that is needed at the moment of request";
        // 
        // frmFolderLabel
        // 
        AutoScaleDimensions = new SizeF(8F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.ControlLight;
        ClientSize = new Size(264, 100);
        Controls.Add(rtbLabelLow);
        Controls.Add(picLabelImage);
        Controls.Add(lblFileNumber);
        FormBorderStyle = FormBorderStyle.None;
        Name = "frmFolderLabel";
        Text = "frmFolderLabel";
        ((ISupportInitialize)picLabelImage).EndInit();
        ResumeLayout(false);
    }
}
