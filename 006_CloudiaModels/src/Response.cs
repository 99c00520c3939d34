/*
 * Declares an empty response type with only a parameterless constructor.
 */
namespace CloudiaModels
{
    public class Response
    {
        public Response() { }
    }
}
