/*
 * Builds a borderless form that shows one archived document's fields beside green caption labels.
 * The parameterless constructor only calls InitializeComponent. The data constructor chains to it
 * first, then writes each ArchiveLabelData value over the text InitializeComponent gave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalneFen
{
    public class ArchiveLabel : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lblRecordID;
        private Label lblFileNumber;
        private Label lblRecordIDTitle;
        private Label lblFileNrTitle;
        private Label lblNote;
        private Label lblSubject;
        private Label lblOriginatingEntity;
        private Label lblFileName;
        private Label lblDocumentDate;
        private Label lblNoteTitle;
        private Label lblObjectTitle;
        private Label lblOriginTitle;
        private Label lblFileNameTitle;
        private Label lblDocumentDateTitle;
        private PictureBox picLogoMimeNia;
        private Label lblTitle;
        private Label txtArchiveReason;
        private Label lblArchiveReason;
        private TextBox lblArchiveDate;
        private Label lblArchDate;

        public ArchiveLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the label from the given archive data.
        /// </summary>
        public ArchiveLabel(ArchiveLabelData data) : this()
        {
            // Every control exists here because this() ran InitializeComponent first.
            lblTitle.Text = "Archived Document";
            lblFileNumber.Text = data.FileNumber;
            lblRecordID.Text = data.RecordID;
            // The date is written month/day/year, so 13 January 2026 gives 01/13/2026.
            lblDocumentDate.Text = data.DocumentDate.ToString("MM/dd/yyyy");
            lblFileName.Text = data.FileName;
            lblOriginatingEntity.Text = data.OriginatingEntity;
            lblSubject.Text = data.Subject;
            lblNote.Text = data.Note;
            txtArchiveReason.Text = data.ArchiveReason;
            // A null ArchivedDate leaves the date box empty instead of throwing.
            lblArchiveDate.Text = data.ArchivedDate?.ToString("MM/dd/yyyy") ?? String.Empty;
            // Without a logo, the PictureBox keeps the resource image set in InitializeComponent.
            if (data.Logo != null)
            {
                this.picLogoMimeNia.Image = data.Logo;
            }
        }

        /// <summary>
        /// Disposes components only when disposing and it is set, then lets the base form release
        /// itself and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit and SuspendLayout batch the settings, and EndInit, ResumeLayout and
        /// PerformLayout apply them once every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblRecordID = new Label();
            this.lblFileNumber = new Label();
            this.lblRecordIDTitle = new Label();
            this.lblFileNrTitle = new Label();
            this.lblNote = new Label();
            this.lblSubject = new Label();
            this.lblOriginatingEntity = new Label();
            this.lblFileName = new Label();
            this.lblDocumentDate = new Label();
            this.lblNoteTitle = new Label();
            this.lblObjectTitle = new Label();
            this.lblOriginTitle = new Label();
            this.lblFileNameTitle = new Label();
            this.lblDocumentDateTitle = new Label();
            this.picLogoMimeNia = new PictureBox();
            this.lblTitle = new Label();
            this.txtArchiveReason = new Label();
            this.lblArchiveReason = new Label();
            this.lblArchiveDate = new TextBox();
            this.lblArchDate = new Label();
            ((System.ComponentModel.ISupportInitialize)this.picLogoMimeNia).BeginInit();
            this.SuspendLayout();
            // 
            // lblRecordID
            // 
            this.lblRecordID.BorderStyle = BorderStyle.FixedSingle;
            this.lblRecordID.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblRecordID.ForeColor = Color.Blue;
            this.lblRecordID.Location = new Point(315, 113);
            this.lblRecordID.Name = "lblRecordID";
            this.lblRecordID.Size = new Size(96, 25);
            this.lblRecordID.TabIndex = 23;
            this.lblRecordID.Text = "282295575";
            // 
            // lblFileNumber
            // 
            this.lblFileNumber.BorderStyle = BorderStyle.FixedSingle;
            this.lblFileNumber.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblFileNumber.ForeColor = Color.Blue;
            this.lblFileNumber.Location = new Point(110, 113);
            this.lblFileNumber.Name = "lblFileNumber";
            this.lblFileNumber.Size = new Size(66, 25);
            this.lblFileNumber.TabIndex = 22;
            this.lblFileNumber.Text = "16-585";
            // 
            // lblRecordIDTitle
            // 
            this.lblRecordIDTitle.AutoSize = true;
            this.lblRecordIDTitle.BorderStyle = BorderStyle.FixedSingle;
            this.lblRecordIDTitle.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblRecordIDTitle.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblRecordIDTitle.Location = new Point(190, 114);
            this.lblRecordIDTitle.Name = "lblRecordIDTitle";
            this.lblRecordIDTitle.Size = new Size(111, 22);
            this.lblRecordIDTitle.TabIndex = 20;
            this.lblRecordIDTitle.Text = "Record ID:";
            // 
            // lblFileNrTitle
            // 
            this.lblFileNrTitle.AutoSize = true;
            this.lblFileNrTitle.BorderStyle = BorderStyle.FixedSingle;
            this.lblFileNrTitle.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblFileNrTitle.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblFileNrTitle.Location = new Point(7, 114);
            this.lblFileNrTitle.Name = "lblFileNrTitle";
            this.lblFileNrTitle.Size = new Size(91, 22);
            this.lblFileNrTitle.TabIndex = 19;
            this.lblFileNrTitle.Text = "File Nr:";
            // 
            // lblNote
            // 
            this.lblNote.BorderStyle = BorderStyle.FixedSingle;
            this.lblNote.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblNote.ForeColor = Color.Blue;
            this.lblNote.Location = new Point(84, 226);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new Size(327, 25);
            this.lblNote.TabIndex = 36;
            // 
            // lblSubject
            // 
            this.lblSubject.BorderStyle = BorderStyle.FixedSingle;
            this.lblSubject.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblSubject.ForeColor = Color.Blue;
            this.lblSubject.Location = new Point(84, 198);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new Size(327, 25);
            this.lblSubject.TabIndex = 35;
            // 
            // lblOriginatingEntity
            // 
            this.lblOriginatingEntity.BorderStyle = BorderStyle.FixedSingle;
            this.lblOriginatingEntity.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblOriginatingEntity.ForeColor = Color.Blue;
            this.lblOriginatingEntity.Location = new Point(84, 170);
            this.lblOriginatingEntity.Name = "lblOriginatingEntity";
            this.lblOriginatingEntity.Size = new Size(327, 25);
            this.lblOriginatingEntity.TabIndex = 34;
            // 
            // lblFileName
            // 
            this.lblFileName.BorderStyle = BorderStyle.FixedSingle;
            this.lblFileName.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblFileName.ForeColor = Color.Blue;
            this.lblFileName.Location = new Point(297, 142);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new Size(114, 25);
            this.lblFileName.TabIndex = 33;
            this.lblFileName.Text = "123456789123";
            // 
            // lblDocumentDate
            // 
            this.lblDocumentDate.BorderStyle = BorderStyle.FixedSingle;
            this.lblDocumentDate.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblDocumentDate.ForeColor = Color.Blue;
            this.lblDocumentDate.Location = new Point(97, 142);
            this.lblDocumentDate.Name = "lblDocumentDate";
            this.lblDocumentDate.Size = new Size(94, 25);
            this.lblDocumentDate.TabIndex = 32;
            this.lblDocumentDate.Text = "1/13/2026";
            // 
            // lblNoteTitle
            // 
            this.lblNoteTitle.AutoSize = true;
            this.lblNoteTitle.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblNoteTitle.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblNoteTitle.Location = new Point(7, 228);
            this.lblNoteTitle.Name = "lblNoteTitle";
            this.lblNoteTitle.Size = new Size(59, 20);
            this.lblNoteTitle.TabIndex = 31;
            this.lblNoteTitle.Text = "Note:";
            // 
            // lblObjectTitle
            // 
            this.lblObjectTitle.AutoSize = true;
            this.lblObjectTitle.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblObjectTitle.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblObjectTitle.Location = new Point(7, 200);
            this.lblObjectTitle.Name = "lblObjectTitle";
            this.lblObjectTitle.Size = new Size(79, 20);
            this.lblObjectTitle.TabIndex = 30;
            this.lblObjectTitle.Text = "Object:";
            // 
            // lblOriginTitle
            // 
            this.lblOriginTitle.AutoSize = true;
            this.lblOriginTitle.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblOriginTitle.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblOriginTitle.Location = new Point(7, 172);
            this.lblOriginTitle.Name = "lblOriginTitle";
            this.lblOriginTitle.Size = new Size(79, 20);
            this.lblOriginTitle.TabIndex = 29;
            this.lblOriginTitle.Text = "Origin:";
            // 
            // lblFileNameTitle
            // 
            this.lblFileNameTitle.AutoSize = true;
            this.lblFileNameTitle.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblFileNameTitle.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblFileNameTitle.Location = new Point(193, 144);
            this.lblFileNameTitle.Name = "lblFileNameTitle";
            this.lblFileNameTitle.Size = new Size(99, 20);
            this.lblFileNameTitle.TabIndex = 28;
            this.lblFileNameTitle.Text = "FileName:";
            // 
            // lblDocumentDateTitle
            // 
            this.lblDocumentDateTitle.AutoSize = true;
            this.lblDocumentDateTitle.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblDocumentDateTitle.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblDocumentDateTitle.Location = new Point(7, 144);
            this.lblDocumentDateTitle.Name = "lblDocumentDateTitle";
            this.lblDocumentDateTitle.Size = new Size(99, 20);
            this.lblDocumentDateTitle.TabIndex = 27;
            this.lblDocumentDateTitle.Text = "Doc Date:";
            // 
            // picLogoMimeNia
            // 
            this.picLogoMimeNia.Image = TalneFen.Properties.Resources.Stemma_Marina_Militare_Italiana;
            this.picLogoMimeNia.Location = new Point(-4, -3);
            this.picLogoMimeNia.Name = "picLogoMimeNia";
            this.picLogoMimeNia.Size = new Size(57, 58);
            this.picLogoMimeNia.SizeMode = PictureBoxSizeMode.Zoom;
            this.picLogoMimeNia.TabIndex = 26;
            this.picLogoMimeNia.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font("Segoe UI", 16.2F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblTitle.Location = new Point(71, -3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(305, 38);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "Archiveed Documents";
            // 
            // txtArchiveReason
            // 
            this.txtArchiveReason.BorderStyle = BorderStyle.FixedSingle;
            this.txtArchiveReason.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.txtArchiveReason.ForeColor = Color.Blue;
            this.txtArchiveReason.Location = new Point(168, 84);
            this.txtArchiveReason.Name = "txtArchiveReason";
            this.txtArchiveReason.Size = new Size(243, 25);
            this.txtArchiveReason.TabIndex = 40;
            this.txtArchiveReason.Text = "Testing Fonts";
            // 
            // lblArchiveReason
            // 
            this.lblArchiveReason.AutoSize = true;
            this.lblArchiveReason.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblArchiveReason.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblArchiveReason.Location = new Point(6, 86);
            this.lblArchiveReason.Name = "lblArchiveReason";
            this.lblArchiveReason.Size = new Size(159, 20);
            this.lblArchiveReason.TabIndex = 39;
            this.lblArchiveReason.Text = "Archive Reason:";
            // 
            // lblArchiveDate
            // 
            this.lblArchiveDate.BackColor = SystemColors.Control;
            this.lblArchiveDate.BorderStyle = BorderStyle.FixedSingle;
            this.lblArchiveDate.Font = new Font("Arial Narrow", 10.2F, FontStyle.Bold);
            this.lblArchiveDate.Location = new Point(71, 55);
            this.lblArchiveDate.Name = "lblArchiveDate";
            this.lblArchiveDate.Size = new Size(94, 27);
            this.lblArchiveDate.TabIndex = 41;
            // 
            // lblArchDate
            // 
            this.lblArchDate.AutoSize = true;
            this.lblArchDate.Font = new Font("Arial monospaced for SAP", 10.2F);
            this.lblArchDate.ForeColor = Color.FromArgb(0, 192, 0);
            this.lblArchDate.Location = new Point(6, 58);
            this.lblArchDate.Name = "lblArchDate";
            this.lblArchDate.Size = new Size(59, 20);
            this.lblArchDate.TabIndex = 42;
            this.lblArchDate.Text = "Date:";
            // 
            // ArchiveLabel
            // 
            this.AutoScaleDimensions = new SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(459, 272);
            this.Controls.Add(this.lblArchDate);
            this.Controls.Add(this.lblArchiveDate);
            this.Controls.Add(this.txtArchiveReason);
            this.Controls.Add(this.lblArchiveReason);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.lblOriginatingEntity);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.lblDocumentDate);
            this.Controls.Add(this.lblNoteTitle);
            this.Controls.Add(this.lblObjectTitle);
            this.Controls.Add(this.lblOriginTitle);
            this.Controls.Add(this.lblFileNameTitle);
            this.Controls.Add(this.lblDocumentDateTitle);
            this.Controls.Add(this.picLogoMimeNia);
            this.Controls.Add(this.lblRecordID);
            this.Controls.Add(this.lblFileNumber);
            this.Controls.Add(this.lblRecordIDTitle);
            this.Controls.Add(this.lblFileNrTitle);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ArchiveLabel";
            this.Text = "ArchiveLabel";
            ((System.ComponentModel.ISupportInitialize)this.picLogoMimeNia).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
