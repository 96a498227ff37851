using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TalneFen
{
    public sealed class frmHelp : Form
    {
        private readonly string initialTopic;
        private readonly RichTextBox rtbManual = new RichTextBox();

        public frmHelp(string initialTopic = null)
        {
            this.initialTopic = initialTopic;
            BuildForm();
            LoadManual();
        }

        private void BuildForm()
        {
            Text = "TalneFen Help";
            StartPosition = FormStartPosition.CenterParent;
            WindowState = FormWindowState.Maximized;
            BackColor = SystemColors.InactiveCaption;

            var body = new Panel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(24),
                BackColor = Color.White
            };
            Controls.Add(body);

            var header = new Panel
            {
                Dock = DockStyle.Top,
                Height = 72,
                BackColor = Color.Navy
            };
            Controls.Add(header);

            var lblTitle = new Label
            {
                Text = "Help",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.Lavender,
                Font = new Font("Times New Roman", 26, FontStyle.Bold)
            };
            header.Controls.Add(lblTitle);

            var btnClose = new Button
            {
                Text = "Close",
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Location = new Point(Width - 118, 18),
                Size = new Size(92, 34),
                BackColor = Color.Gold,
                ForeColor = Color.Black,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };
            btnClose.Click += (_, _) => Close();
            header.Controls.Add(btnClose);

            rtbManual.Dock = DockStyle.Fill;
            rtbManual.ReadOnly = true;
            rtbManual.BackColor = Color.White;
            rtbManual.BorderStyle = BorderStyle.None;
            rtbManual.Font = new Font("Segoe UI", 11F);
            rtbManual.WordWrap = true;
            rtbManual.ScrollBars = RichTextBoxScrollBars.Vertical;
            body.Controls.Add(rtbManual);
            header.BringToFront();
        }

        private void LoadManual()
        {
            string manualPath = FindManualPath();
            if (manualPath == null)
            {
                rtbManual.Text = "The user manual was not found." + Environment.NewLine + Environment.NewLine +
                    "Expected location:" + Environment.NewLine +
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Documentation", "USER_MANUAL.md") + Environment.NewLine + Environment.NewLine +
                    "Re-publish the application or copy USER_MANUAL.md into the Documentation folder.";
                return;
            }

            string markdown = File.ReadAllText(manualPath);
            rtbManual.Text = ConvertMarkdownToReadableText(markdown);
            FormatHeadings();
            MoveToInitialTopic();
            rtbManual.SelectionLength = 0;
        }

        private static string FindManualPath()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            return new[]
            {
                Path.Combine(baseDir, "Documentation", "USER_MANUAL.md"),
                Path.Combine(baseDir, "USER_MANUAL.md"),
                Path.Combine(AppContext.BaseDirectory, "Documentation", "USER_MANUAL.md")
            }.FirstOrDefault(File.Exists);
        }

        private static string ConvertMarkdownToReadableText(string markdown)
        {
            string text = markdown.Replace("\r\n", "\n");
            text = Regex.Replace(text, @"^#{1,6}\s*", string.Empty, RegexOptions.Multiline);
            text = Regex.Replace(text, @"\*\*(.*?)\*\*", "$1");
            text = Regex.Replace(text, @"`([^`]*)`", "$1");
            return text.Replace("\n", Environment.NewLine).Trim();
        }

        private void FormatHeadings()
        {
            string[] headings = {
                "TalneFen",
                "Getting Started",
                "Main Menu",
                "Document Entry",
                "Master Data",
                "Import Utility",
                "Printing",
                "Printing a Document List",
                "Customization",
                "Notary and Stamp Printing",
                "Daily Login",
                "Creating the First User",
                "File Check Out / Check In",
                "Finding the File to Circulate",
                "Checking a File Back In",
                "Troubleshooting"
            };

            foreach (string heading in headings)
            {
                // The heading is the line that holds only its title, not the same words earlier in the text.
                Match line = Regex.Match(rtbManual.Text, "^" + Regex.Escape(heading) + "$", RegexOptions.Multiline);
                int start = line.Success ? line.Index : -1;
                if (start >= 0)
                {
                    rtbManual.Select(start, heading.Length);
                    rtbManual.SelectionFont = new Font("Segoe UI", 15F, FontStyle.Bold);
                    rtbManual.SelectionColor = Color.Navy;
                }
            }
        }

        private void MoveToInitialTopic()
        {
            if (string.IsNullOrWhiteSpace(initialTopic))
            {
                rtbManual.SelectionStart = 0;
                return;
            }

            int start = rtbManual.Find(initialTopic, RichTextBoxFinds.MatchCase);
            rtbManual.SelectionStart = start >= 0 ? start : 0;
            rtbManual.ScrollToCaret();
        }
    }
}
