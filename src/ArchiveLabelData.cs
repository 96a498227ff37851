/*
 * Carries the fields of one archived document, which the ArchiveLabel constructor reads. Strings
 * default to empty and DocumentDate to today. ArchivedDate and Logo may stay null.
 */
using System;
using System.Drawing;

namespace TalneFen
{
    public sealed class ArchiveLabelData
    {
        public string CategoryCode { get; set; } = String.Empty;
        public string FolderNumber { get; set; } = String.Empty;
        public string FileNumber { get; set; } = String.Empty;
        public string RecordID { get; set; } = String.Empty;
        /// <summary>
        /// DateTime.Today is read as each instance is created, giving that day's local date at
        /// midnight.
        /// </summary>
        public DateTime DocumentDate { get; set; } = DateTime.Today;
        public string FileName { get; set; } = String.Empty;
        public string OriginatingEntity { get; set; } = String.Empty;
        public string Subject { get; set; } = String.Empty;
        public string Note { get; set; } = String.Empty;
        public string ArchiveReason { get; set; } = String.Empty;
        /// <summary>
        /// If this stays null, ArchiveLabel leaves its date box empty.
        /// </summary>
        public DateTime? ArchivedDate { get; set; }
        public Image? Logo { get; set; }
    }
}
