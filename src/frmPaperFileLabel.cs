using System.ComponentModel;

namespace TalneFen
{
    /// <summary>
    /// Form that displays a single paper file label with category, file name, and image.
    /// </summary>
    public class frmPaperFileLabel : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="frmPaperFileLabel"/> class.
        /// </summary>
        public frmPaperFileLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="frmPaperFileLabel"/> class with label data.
        /// </summary>
        /// <param name="data">The paper file label data to display.</param>
        public frmPaperFileLabel(PaperFileLabelData data) : this()
        {
            // Chaining to this() creates the controls first, because LoadLabelData writes to them.
            LoadLabelData(data);
        }

        /// <summary>
        /// Loads label data into the form controls.
        /// </summary>
        /// <param name="data">The paper file label data to load.</param>
        public void LoadLabelData(PaperFileLabelData data)
        {
            // data must not be null; it is read here without a check.
            lblCategory.Text = data.Category;
            lblFileName.Text = data.FileName;
            
            // A null Picture leaves the current image in place: the designer emblem on a new form,
            // or the previous label's picture if this is called again.
            if (data.Picture != null)
            {
                picLabelImage.Image = data.Picture;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picLabelImage;
        private System.Windows.Forms.Label lblCategory;
        private System.Windows.Forms.Label lblFileName;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method.
        /// </summary>
        private void InitializeComponent()
        {
            picLabelImage = new System.Windows.Forms.PictureBox();
            lblCategory = new System.Windows.Forms.Label();
            lblFileName = new System.Windows.Forms.Label();
            ((ISupportInitialize)picLabelImage).BeginInit();
            SuspendLayout();
            // 
            // picLabelImage
            // 
            picLabelImage.Image = Properties.Resources.Stemma_Marina_Militare_Italiana;
            picLabelImage.Location = new Point(18, 17);
            picLabelImage.Name = "picLabelImage";
            picLabelImage.Size = new Size(76, 76);
            picLabelImage.SizeMode = PictureBoxSizeMode.Zoom;
            picLabelImage.TabIndex = 0;
            picLabelImage.TabStop = false;
            // 
            // lblCategory
            // 
            lblCategory.BorderStyle = BorderStyle.FixedSingle;
            lblCategory.Font = new Font("Segoe UI", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblCategory.Location = new Point(112, 17);
            lblCategory.Name = "lblCategory";
            lblCategory.Size = new Size(430, 36);
            lblCategory.TabIndex = 1;
            lblCategory.Text = "Category";
            lblCategory.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblFileName
            // 
            lblFileName.BorderStyle = BorderStyle.FixedSingle;
            lblFileName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblFileName.Location = new Point(112, 57);
            lblFileName.Name = "lblFileName";
            lblFileName.Size = new Size(430, 36);
            lblFileName.TabIndex = 2;
            lblFileName.Text = "File Name";
            lblFileName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // frmPaperFileLabel
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(560, 110);
            Controls.Add(lblFileName);
            Controls.Add(lblCategory);
            Controls.Add(picLabelImage);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmPaperFileLabel";
            Text = "Paper File Label";
            ((ISupportInitialize)picLabelImage).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
