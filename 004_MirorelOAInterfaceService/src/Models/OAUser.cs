/*
 * Carries an OA user's id, login name and last name; OAUser2 adds the password.
 */
namespace Mirorel.OA.InterfaceService.Models
{
    public class OAUser
    {
        public int uid { get; set; }
        public string loginid { get; set; }
        public string lastname { get; set; }
    }

    public class OAUser2: OAUser
    {
        public string password { get; set; }
    }
}
