/*
 * Carries login credentials along with an optional company id and details about the connecting
 * client: its type, version and computer name.
 */
using System;

namespace SytaBex.Models
{
    public class UserLogin
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public Guid? CompanyId { get; set; }
        public ClientType Client { get; set; }
        public string ClientVersion { get; set; }
        public string ComputerName { get; set; }
    }
}
