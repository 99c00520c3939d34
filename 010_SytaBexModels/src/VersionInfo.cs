/*
 * Summarizes one version of a quote: its number, the quote and user ids, timestamps, a revision
 * lock, an optional PDF generation time and a nullable approval flag.
 */
using SytaBex.Models.Exceptions;
using System;

namespace SytaBex.Models
{
    public class VersionInfo
    {
        public int idQuote { get; set; }
        public int idUser { get; set; }
        public int Version { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }
        public bool RevisionLocked { get; set; }
        public DateTime? PDFGenerated { get; set; }
        public bool? Approved { get; set; }
    }
}
