/*
 * A borderless cover sheet form with a fixed layout. InitializeComponent creates and places the
 * captions, value labels, barcode text and logo. LoadCoverSheetData then fills the value labels
 * from a CoverSheetData record. The data constructor chains to the parameterless one, so the
 * controls exist before loading, and LoadCoverSheetData can be called again to show another record
 * on the same form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalneFen
{
    public class frmCoverPage : Form
    {
        private IContainer components;
        private PictureBox picLogoMimeNia;
        private Label lblFileNrTitle;
        private Label lblRecordIDTitle;
        private Label lblPagesTitle;
        private Label lblDocumentDateTitle;
        private Label lblFileNameTitle;
        private Label lblOriginTitle;
        private Label lblObjectTitle;
        private Label lblNoteTitle;
        private Label lblFileNumber;
        private Label lblRecordID;
        private Label lblPages;
        private Label label1;
        private Label lblFileName;
        private Label lblOriginatingEntity;
        private Label lblSubject;
        private Label lblNote;
        private Label lblBarcodeText;
        private Label lblDateSequence;
        private Label lblDisposeDate;
        private Label txtDisposeDate;

        public frmCoverPage()
        {
            InitializeComponent();
        }

        public frmCoverPage(CoverSheetData data)
            : this()
        {
            LoadCoverSheetData(data);
        }

        public void LoadCoverSheetData(CoverSheetData data)
        {
            lblFileNumber.Text = data.FileNumber;
            lblRecordID.Text = data.RecordID;
            lblPages.Text = data.Pages.ToString();
            // The format is a two-digit year, then month and day with leading zeros, separated by
            // dashes.
            lblDateSequence.Text = data.DocumentDate.ToString("yy-MM-dd");
            // The record ID is wrapped in asterisks before it is shown in lblBarcodeText's barcode
            // font, so R12 becomes *R12*.
            lblBarcodeText.Text = "*" + data.RecordID + "*";
            // label1 shows the same document date without leading zeros on month or day.
            label1.Text = data.DocumentDate.ToString("M/d/yyyy");
            // DoNotDispose wins over any DisposeDate; when it is false and DisposeDate is null,
            // the text is empty.
            txtDisposeDate.Text = data.DoNotDispose
                ? "DO NOT DISPOSE"
                : data.DisposeDate?.ToString("MM/dd/yyyy") ?? string.Empty;
            // Setting both colours explicitly means a red from an earlier DoNotDispose record is
            // reset to the default purple.
            txtDisposeDate.ForeColor = data.DoNotDispose
                ? Color.Red
                : Color.FromArgb(64, 0, 64);
            // The style is replaced, not combined with the old one, so loading another record
            // clears an earlier bold. The replaced font is this form's own, so it is released.
            var previousDisposeFont = txtDisposeDate.Font;
            txtDisposeDate.Font = new Font(
                previousDisposeFont,
                data.DoNotDispose ? FontStyle.Bold : FontStyle.Regular);
            previousDisposeFont.Dispose();
            lblFileName.Text = data.FileName;
            lblOriginatingEntity.Text = data.Description;
            lblSubject.Text = data.Subject;
            lblNote.Text = data.Content;
            // A null Logo keeps whatever image is already shown, either the designer's resource
            // image or an earlier record's logo.
            if (data.Logo != null)
            {
                picLogoMimeNia.Image = data.Logo;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base Form disposes the child controls added in InitializeComponent.
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit and SuspendLayout bracket the setup, so the logo and the layout are finalised
        /// once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.picLogoMimeNia = new PictureBox();
            this.lblFileNrTitle = new Label();
            this.lblRecordIDTitle = new Label();
            this.lblPagesTitle = new Label();
            this.lblDocumentDateTitle = new Label();
            this.lblFileNameTitle = new Label();
            this.lblOriginTitle = new Label();
            this.lblObjectTitle = new Label();
            this.lblNoteTitle = new Label();
            this.lblFileNumber = new Label();
            this.lblRecordID = new Label();
            this.lblPages = new Label();
            this.label1 = new Label();
            this.lblFileName = new Label();
            this.lblOriginatingEntity = new Label();
            this.lblSubject = new Label();
            this.lblNote = new Label();
            this.lblBarcodeText = new Label();
            this.lblDateSequence = new Label();
            this.lblDisposeDate = new Label();
            this.txtDisposeDate = new Label();
            ((ISupportInitialize)this.picLogoMimeNia).BeginInit();
            this.SuspendLayout();
            //
            // picLogoMimeNia
            //
            this.picLogoMimeNia.Image = TalneFen.Properties.Resources.Stemma_Marina_Militare_Italiana;
            this.picLogoMimeNia.Location = new Point(12, 35);
            this.picLogoMimeNia.Name = "picLogoMimeNia";
            this.picLogoMimeNia.Size = new Size(75, 97);
            this.picLogoMimeNia.SizeMode = PictureBoxSizeMode.Zoom;
            this.picLogoMimeNia.TabIndex = 0;
            this.picLogoMimeNia.TabStop = false;
            //
            // lblFileNrTitle
            //
            this.lblFileNrTitle.AutoSize = true;
            this.lblFileNrTitle.Font = new Font("Arial Narrow", 14F);
            this.lblFileNrTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblFileNrTitle.Location = new Point(99, 33);
            this.lblFileNrTitle.Name = "lblFileNrTitle";
            this.lblFileNrTitle.Size = new Size(75, 29);
            this.lblFileNrTitle.TabIndex = 1;
            this.lblFileNrTitle.Text = "File Nr:";
            //
            // lblRecordIDTitle
            //
            this.lblRecordIDTitle.AutoSize = true;
            this.lblRecordIDTitle.Font = new Font("Arial Narrow", 14F);
            this.lblRecordIDTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblRecordIDTitle.Location = new Point(314, 33);
            this.lblRecordIDTitle.Name = "lblRecordIDTitle";
            this.lblRecordIDTitle.Size = new Size(105, 29);
            this.lblRecordIDTitle.TabIndex = 2;
            this.lblRecordIDTitle.Text = "Record ID:";
            //
            // lblPagesTitle
            //
            this.lblPagesTitle.AutoSize = true;
            this.lblPagesTitle.Font = new Font("Arial Narrow", 14F);
            this.lblPagesTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblPagesTitle.Location = new Point(631, 33);
            this.lblPagesTitle.Name = "lblPagesTitle";
            this.lblPagesTitle.Size = new Size(74, 29);
            this.lblPagesTitle.TabIndex = 3;
            this.lblPagesTitle.Text = "Pages:";
            //
            // lblDocumentDateTitle
            //
            this.lblDocumentDateTitle.AutoSize = true;
            this.lblDocumentDateTitle.Font = new Font("Arial Narrow", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblDocumentDateTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblDocumentDateTitle.Location = new Point(24, 236);
            this.lblDocumentDateTitle.Name = "lblDocumentDateTitle";
            this.lblDocumentDateTitle.Size = new Size(165, 29);
            this.lblDocumentDateTitle.TabIndex = 4;
            this.lblDocumentDateTitle.Text = "Document Date:";
            //
            // lblFileNameTitle
            //
            this.lblFileNameTitle.AutoSize = true;
            this.lblFileNameTitle.Font = new Font("Arial Narrow", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblFileNameTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblFileNameTitle.Location = new Point(24, 276);
            this.lblFileNameTitle.Name = "lblFileNameTitle";
            this.lblFileNameTitle.Size = new Size(107, 29);
            this.lblFileNameTitle.TabIndex = 5;
            this.lblFileNameTitle.Text = "FileName:";
            //
            // lblOriginTitle
            //
            this.lblOriginTitle.AutoSize = true;
            this.lblOriginTitle.Font = new Font("Arial Narrow", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblOriginTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblOriginTitle.Location = new Point(24, 316);
            this.lblOriginTitle.Name = "lblOriginTitle";
            this.lblOriginTitle.Size = new Size(77, 29);
            this.lblOriginTitle.TabIndex = 6;
            this.lblOriginTitle.Text = "Origin:";
            //
            // lblObjectTitle
            //
            this.lblObjectTitle.AutoSize = true;
            this.lblObjectTitle.Font = new Font("Arial Narrow", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblObjectTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblObjectTitle.Location = new Point(24, 356);
            this.lblObjectTitle.Name = "lblObjectTitle";
            this.lblObjectTitle.Size = new Size(81, 29);
            this.lblObjectTitle.TabIndex = 7;
            this.lblObjectTitle.Text = "Object:";
            //
            // lblNoteTitle
            //
            this.lblNoteTitle.AutoSize = true;
            this.lblNoteTitle.Font = new Font("Arial Narrow", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblNoteTitle.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblNoteTitle.Location = new Point(24, 466);
            this.lblNoteTitle.Name = "lblNoteTitle";
            this.lblNoteTitle.Size = new Size(64, 29);
            this.lblNoteTitle.TabIndex = 8;
            this.lblNoteTitle.Text = "Note:";
            //
            // lblFileNumber
            //
            this.lblFileNumber.Font = new Font("72 Monospace", 13.8F, FontStyle.Bold);
            this.lblFileNumber.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblFileNumber.Location = new Point(183, 35);
            this.lblFileNumber.Name = "lblFileNumber";
            this.lblFileNumber.Size = new Size(125, 25);
            this.lblFileNumber.TabIndex = 9;
            this.lblFileNumber.TextAlign = ContentAlignment.MiddleLeft;
            //
            // lblRecordID
            //
            this.lblRecordID.Font = new Font("72 Monospace", 13.8F, FontStyle.Bold);
            this.lblRecordID.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblRecordID.Location = new Point(432, 35);
            this.lblRecordID.Name = "lblRecordID";
            this.lblRecordID.Size = new Size(187, 25);
            this.lblRecordID.TabIndex = 10;
            //
            // lblPages
            //
            this.lblPages.Font = new Font("72 Monospace", 13.8F, FontStyle.Bold);
            this.lblPages.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblPages.Location = new Point(715, 35);
            this.lblPages.Name = "lblPages";
            this.lblPages.Size = new Size(58, 25);
            this.lblPages.TabIndex = 11;
            //
            // label1
            //
            this.label1.Font = new Font("Arial monospaced for SAP", 12F);
            this.label1.ForeColor = Color.FromArgb(64, 0, 64);
            this.label1.Location = new Point(195, 240);
            this.label1.Name = "label1";
            this.label1.Size = new Size(500, 25);
            this.label1.TabIndex = 12;
            //
            // lblFileName
            //
            this.lblFileName.Font = new Font("Arial monospaced for SAP", 12F);
            this.lblFileName.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblFileName.Location = new Point(195, 280);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new Size(500, 25);
            this.lblFileName.TabIndex = 13;
            //
            // lblOriginatingEntity
            //
            this.lblOriginatingEntity.Font = new Font("Arial monospaced for SAP", 12F);
            this.lblOriginatingEntity.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblOriginatingEntity.Location = new Point(195, 316);
            this.lblOriginatingEntity.Name = "lblOriginatingEntity";
            this.lblOriginatingEntity.Size = new Size(500, 25);
            this.lblOriginatingEntity.TabIndex = 14;
            //
            // lblSubject
            //
            this.lblSubject.Font = new Font("Arial monospaced for SAP", 12F);
            this.lblSubject.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblSubject.Location = new Point(195, 360);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new Size(500, 25);
            this.lblSubject.TabIndex = 15;
            //
            // lblNote
            //
            this.lblNote.Font = new Font("Arial monospaced for SAP", 12F);
            this.lblNote.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblNote.Location = new Point(195, 466);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new Size(500, 25);
            this.lblNote.TabIndex = 16;
            //
            // lblBarcodeText
            //
            this.lblBarcodeText.Font = new Font("CODE3X", 36F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblBarcodeText.Location = new Point(93, 116);
            this.lblBarcodeText.Name = "lblBarcodeText";
            this.lblBarcodeText.Size = new Size(366, 64);
            this.lblBarcodeText.TabIndex = 17;
            //
            // lblDateSequence
            //
            this.lblDateSequence.Font = new Font("OCR A Extended", 16.2F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblDateSequence.Location = new Point(113, 67);
            this.lblDateSequence.Name = "lblDateSequence";
            this.lblDateSequence.Size = new Size(238, 35);
            this.lblDateSequence.TabIndex = 18;
            //
            // lblDisposeDate
            //
            this.lblDisposeDate.AutoSize = true;
            this.lblDisposeDate.Font = new Font("Arial Narrow", 14F);
            this.lblDisposeDate.ForeColor = Color.FromArgb(64, 0, 64);
            this.lblDisposeDate.Location = new Point(385, 70);
            this.lblDisposeDate.Name = "lblDisposeDate";
            this.lblDisposeDate.Size = new Size(198, 29);
            this.lblDisposeDate.TabIndex = 19;
            this.lblDisposeDate.Text = "Dispose of doc. after:";
            //
            // txtDisposeDate
            //
            this.txtDisposeDate.Font = new Font("Arial monospaced for SAP", 12F);
            this.txtDisposeDate.ForeColor = Color.FromArgb(64, 0, 64);
            this.txtDisposeDate.Location = new Point(598, 72);
            this.txtDisposeDate.Name = "txtDisposeDate";
            this.txtDisposeDate.Size = new Size(155, 25);
            this.txtDisposeDate.TabIndex = 20;
            //
            // frmCoverPage
            //
            this.AutoScaleDimensions = new SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(832, 1053);
            this.Controls.Add(this.txtDisposeDate);
            this.Controls.Add(this.lblDisposeDate);
            this.Controls.Add(this.lblDateSequence);
            this.Controls.Add(this.lblBarcodeText);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.lblOriginatingEntity);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblPages);
            this.Controls.Add(this.lblRecordID);
            this.Controls.Add(this.lblFileNumber);
            this.Controls.Add(this.lblNoteTitle);
            this.Controls.Add(this.lblObjectTitle);
            this.Controls.Add(this.lblOriginTitle);
            this.Controls.Add(this.lblFileNameTitle);
            this.Controls.Add(this.lblDocumentDateTitle);
            this.Controls.Add(this.lblPagesTitle);
            this.Controls.Add(this.lblRecordIDTitle);
            this.Controls.Add(this.lblFileNrTitle);
            this.Controls.Add(this.picLogoMimeNia);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmCoverPage";
            this.Text = "frmCoverPage";
            ((ISupportInitialize)this.picLogoMimeNia).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
