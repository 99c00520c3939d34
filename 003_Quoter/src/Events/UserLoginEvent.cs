/*
 * Prism event whose payload is the UserLogin of the user who logged in.
 */
using SytaBex.Models;
using Prism.Events;

namespace Quoter.Events
{
    public class UserLoginEvent : PubSubEvent<UserLogin>
    {

    }
}
