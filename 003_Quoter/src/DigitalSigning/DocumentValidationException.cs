namespace Quoter.DigitalSigning;

using System;

/// <summary>
/// Represents an exception that occurs when document preparation or validation fails.
/// </summary>
public class DocumentValidationException : Exception
{
    /// <summary>
    /// Gets or sets the identifier of the document the exception is associated with.
    /// </summary>
    public string DocumentId { get; set; } = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentValidationException"/> class.
    /// </summary>
    public DocumentValidationException()
    {
        // This constructor is intentionally left blank.
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentValidationException"/> class with a specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public DocumentValidationException(string message)
        : base(message)
    {
        // This constructor is intentionally left blank.
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentValidationException"/> class with a specified error message
    /// and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="inner">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
    public DocumentValidationException(string message, Exception inner)
        : base(message, inner)
    {
        // This constructor is intentionally left blank.
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentValidationException"/> class with a specified error message
    /// and a reference to the document that is the cause of this exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="documentId">The identifier of the document the exception relates to.</param>
    public DocumentValidationException(string message, string documentId)
        : base(message)
    {
        // Records which document failed so that handlers can report it with the message.
        DocumentId = documentId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentValidationException"/> class with a specified error message,
    /// a reference to the document that is the cause of this exception, and a reference to the inner exception that is
    /// the cause of this exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="documentId">The identifier of the document the exception relates to.</param>
    /// <param name="inner">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
    public DocumentValidationException(string message, string documentId, Exception inner)
        : base(message, inner)
    {
        // Same as the two-argument form, and also keeps the underlying cause.
        DocumentId = documentId;
    }
}
