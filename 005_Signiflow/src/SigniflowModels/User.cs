/*
 * Holds the account returned by GetUser from "User/{id}", filled by property name. The status,
 * role, department and team values stay raw integers with no mapping here.
 */
namespace Signiflow.SigniflowModels
{
    public class User
    {
        public int id { get; set; }
        public string userFullName { get; set; }
        public string userFirstName { get; set; }
        public string userLastName { get; set; }
        public string email { get; set; }
        public string accountType { get; set; }
        public int businessId { get; set; }
        public string license { get; set; }
        public string mobileNumber { get; set; }
        public int roleId { get; set; }
        public int departmentId { get; set; }
        public int teamId { get; set; }
        public int status { get; set; }
    }
}
