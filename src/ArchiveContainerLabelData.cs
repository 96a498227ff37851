/*
 * Holds data for a container label: the archive record ID, reason, archive date, an optional logo
 * and the documents it holds, one ArchiveLabelData each.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TalneFen
{
    public sealed class ArchiveContainerLabelData
    {
        public long ArchiveRecordID { get; set; }
        public string ArchiveReason { get; set; } = String.Empty;
        public DateTime ArchivedDate { get; set; }
        public Image? Logo { get; set; }

        /// <summary>
        /// Starts as an empty array, so it is never null unless null is assigned.
        /// </summary>
        public IReadOnlyList<ArchiveLabelData> Documents { get; set; } = Array.Empty<ArchiveLabelData>();
    }
}
