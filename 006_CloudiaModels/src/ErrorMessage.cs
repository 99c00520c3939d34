/*
 * Step message that also carries an error text.
 */
namespace CloudiaModels
{
    public class ErrorMessage : StepMessage
    {
        public string Error { get; set; }
    }
}
