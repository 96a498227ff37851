using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TalneFen
{
    /// <summary>
    /// Shows what Read Document found, one row per suggested field. The user ticks the values to apply and may
    /// edit them; OK returns the ticked suggestions with their edited values, Cancel applies nothing.
    /// </summary>
    internal sealed class frmDocumentAnalysisReview : Form
    {
        private readonly List<DocumentFieldSuggestion> suggestions;
        private readonly DataGridView dgvSuggestions = new();

        public frmDocumentAnalysisReview(List<DocumentFieldSuggestion> suggestions)
        {
            this.suggestions = suggestions ?? [];
            BuildForm();
        }

        /// <summary>
        /// The ticked suggestions, each with the value as shown in the Proposed Value column when OK was pressed.
        /// </summary>
        public IEnumerable<DocumentFieldSuggestion> AcceptedSuggestions { get; private set; } = [];

        private void BuildForm()
        {
            Name = nameof(frmDocumentAnalysisReview);
            Text = "Review Document Analysis";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(1180, 620);
            BackColor = SystemColors.InactiveCaption;

            Controls.Add(new Label
            {
                Text = "Tick the values to apply to the record. Proposed values can be edited; a conflict means the form already holds a different value.",
                Location = new Point(20, 16),
                Size = new Size(1140, 24)
            });

            dgvSuggestions.Name = "dgvSuggestions";
            dgvSuggestions.Location = new Point(20, 48);
            dgvSuggestions.Size = new Size(1140, 500);
            dgvSuggestions.AllowUserToAddRows = false;
            dgvSuggestions.AllowUserToDeleteRows = false;
            dgvSuggestions.RowHeadersVisible = false;
            dgvSuggestions.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvSuggestions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvSuggestions.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Accept", HeaderText = "Apply", FillWeight = 40 });
            foreach (var (name, header, weight) in new[]
            {
                ("Field", "Field", 90), ("CurrentValue", "Current Value", 130), ("ProposedValue", "Proposed Value", 160),
                ("Confidence", "Confidence", 60), ("Band", "Band", 70), ("Source", "Source", 70), ("Evidence", "Evidence", 200),
                ("Conflict", "Conflict", 50)
            })
            {
                dgvSuggestions.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = name,
                    HeaderText = header,
                    FillWeight = weight,
                    ReadOnly = name != "ProposedValue"
                });
            }

            foreach (var suggestion in suggestions)
            {
                dgvSuggestions.Rows.Add(
                    suggestion.IsSelectedByDefault,
                    suggestion.FieldName,
                    suggestion.CurrentValue ?? string.Empty,
                    suggestion.Value ?? string.Empty,
                    suggestion.Confidence.ToString("P0", CultureInfo.CurrentCulture),
                    suggestion.ConfidenceBand.ToString(),
                    suggestion.SourceType.ToString(),
                    suggestion.Evidence ?? string.Empty,
                    suggestion.HasConflict ? "Yes" : string.Empty);
            }

            Controls.Add(dgvSuggestions);

            Button btnOk = new Button { Text = "Apply Selected", Name = "btnOk", Location = new Point(900, 566), Size = new Size(130, 36), BackColor = Color.Lavender };
            btnOk.Click += (_, _) => AcceptSelected();
            Controls.Add(btnOk);
            Button btnCancel = new Button { Text = "Cancel", Name = "btnCancel", Location = new Point(1040, 566), Size = new Size(120, 36), BackColor = Color.Lavender, DialogResult = DialogResult.Cancel };
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            HelpButtonHelper.AddHelpButton(this);
        }

        private void AcceptSelected()
        {
            dgvSuggestions.EndEdit();
            var accepted = new List<DocumentFieldSuggestion>();
            for (int i = 0; i < suggestions.Count; i++)
            {
                var row = dgvSuggestions.Rows[i];
                if (row.Cells["Accept"].Value is true)
                {
                    suggestions[i].Value = Convert.ToString(row.Cells["ProposedValue"].Value, CultureInfo.CurrentCulture);
                    accepted.Add(suggestions[i]);
                }
            }

            AcceptedSuggestions = accepted;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
