using System;
using System.Collections.Generic;

namespace Signiflow.SigniflowModels
{
    public class NewDocument
    {
        /// <summary>
        ///  This is the email address of the user who will be the owner of the document. 
        /// The owner is the sender of the document.
        /// </summary>
        public string? documentOwnerEmail { get; set; }
        public string? documentName { get; set; }
        public string? message { get; set; }
        /// <summary>
        /// The file content is sent inline as base64 text, so the JSON body grows by about a third
        /// over the raw file size, e.g. a 3 MB PDF becomes roughly 4 MB.
        /// </summary>
        public string? document { get; set; } // base64 encoded

        /// <summary>
        /// File extension of the contract. Set to 0 uploading the document in contract editor
        /// </summary>
        public int extension { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so if it is left unset the default minimum date is still
        /// serialised and sent.
        /// </summary>
        public DateTime dueDate { get; set; }

        /// <summary>
        /// How many hours before auto-expiring
        /// </summary>
        public int autoExpire { get; set; }

        /// <summary>
        /// How many hours before auto-reminding
        /// </summary>
        public int autoRemind { get; set; }

        /// <summary>
        /// Priority of the document. 0 - Low, 1 - Normal, 2 - High 
        /// </summary>
        public int priority { get; set; } = 1;
        /// <summary>
        /// Send email to participants
        /// </summary>
        public bool sendEmail { get; set; } = true;

        /// <summary>
        /// The participants of the document
        /// </summary>
        public List<NewParticipant> participants { get; set; }
    }
}
