namespace Signiflow.SigniflowModels
{
    /// <summary>
    /// One recipient to be added when a document is created.
    /// </summary>
    public class NewParticipant
    {
        /// <summary>
        /// 0- Signature
        /// 3- Initial and Signature
        /// 4- Approval
        /// 13- Sign with a pin
        /// 18- Signature and view
        /// 19- Signature and approval
        /// 20- Initial and Signature for 1st and others refers to signature only
        /// 21- Initials and Signature for all
        /// 24- Mobile number verification
        /// 28- ID card verification
        /// 29- eKYC liveness check
        /// 30- FaceShield™ eKYC facial recognition
        /// 40- Approval
        /// 41- Initial
        /// 42- Signature
        /// Suggest to keep it as 0
        /// If anything other than 0, then documents sent via API may have unexpected behavior for the recipient or
        /// API may return an Error 400
        /// </summary>
        public int action { get; set; }

        public string? mobile { get; set; }
        public string? email { get; set; }
        public string? firstName { get; set; }
        public string? lastName { get; set; }
        /// <summary>
        /// Defaults to English when the caller does not set a language.
        /// </summary>
        public string? languageCode { get; set; } = "en";
        /// <summary>
        /// An int rather than a bool, so the value is sent to the service as a number.
        /// </summary>
        public int proxyAllowed { get; set; }
    }
}
