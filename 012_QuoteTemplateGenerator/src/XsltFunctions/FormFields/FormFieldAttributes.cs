namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    /// <summary>
    /// Parses and manages form field attributes (readonly, required, scripted, hidden).
    /// Attributes are separated by spaces or commas in the attributes string.
    /// </summary>
    public class FormFieldAttributes
    {
        /// <summary>
        /// Whether the field should be read-only (not editable by the user).
        /// </summary>
        public bool ReadOnly { get; set; } = false;

        /// <summary>
        /// Whether the field is required (must be filled in).
        /// </summary>
        public bool Required { get; set; } = false;

        /// <summary>
        /// Whether the field has JavaScript scripting applied.
        /// </summary>
        public bool Scripted { get; set; } = false;

        /// <summary>
        /// Whether the field is hidden from view.
        /// </summary>
        public bool Hidden { get; set; } = false;

        /// <summary>
        /// Whether the field is read-only only for digital signing.
        /// Format: "dsreadonly".
        /// </summary>
        public bool DigitalSigningReadOnly { get; set; } = false;

        public FormFieldAttributes()
        {
        }

        /// <summary>
        /// Parse attributes from a space- or comma-separated string.
        /// </summary>
        public FormFieldAttributes(string attributes)
        {
            // Null or empty input leaves every flag false.
            if (string.IsNullOrEmpty(attributes))
            {
                return;
            }

            // Runs of spaces and commas produce no empty tokens, so "readonly,, hidden" sets two
            // flags.
            var parts = attributes.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                // Lower-casing makes matching case-insensitive: "ReadOnly" and "READONLY" both set
                // ReadOnly.
                var trimmed = part.ToLower();
                // Unknown tokens fall through without error, and a repeated token just sets the
                // same flag again.
                switch (trimmed)
                {
                    case "readonly":
                        ReadOnly = true;
                        break;
                    case "required":
                        Required = true;
                        break;
                    case "scripted":
                        Scripted = true;
                        break;
                    case "hidden":
                        Hidden = true;
                        break;
                    // "dsreadonly" sets only DigitalSigningReadOnly, never ReadOnly.
                    case "dsreadonly":
                        DigitalSigningReadOnly = true;
                        break;
                }
            }
        }
    }
}
