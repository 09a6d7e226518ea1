/*
 * Keeps login credentials with a logged-in flag and user ID in one mutable struct that is copied
 * on assignment.
 */
namespace NicoNico.API.Request
{
    public struct LoginDataSet
    {
        public string MailAddress;
        public string Password;
        public bool LoggedIn;
        public string UserId;
    }
}
