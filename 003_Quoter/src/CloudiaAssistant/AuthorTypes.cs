/*
 * Who wrote an assistant chat message: User is 0, Assistant is 1.
 */
using System.Linq.Expressions;

namespace Quoter.CloudiaAssistant
{
    public enum AuthorTypes
    {
        User = 0, Assistant
    }
}
