/*
 * Holds a document read back through GetExistingDocumentAsync, filled from the JSON body by
 * property name. It carries its participants, status and step progress.
 */
using System;
using System.Collections.Generic;

namespace Signiflow.SigniflowModels
{
    public class ExistingDocument
    {
        public List<ExistingParticipant> participants { get; set; }
        public long id { get; set; }
        public string name { get; set; }
        public long ownerId { get; set; }
        public string status { get; set; }
        public string currentStep { get; set; }
        public string totalSteps { get; set; }
        public DateTime createdDate { get; set; }
        public DateTime lastModifiedDate { get; set; }
        public long portfolioId { get; set; }
    }
}
