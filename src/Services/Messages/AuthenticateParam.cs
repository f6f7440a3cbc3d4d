/*
 * Lower-case username and password properties plus a vparams string, all settable.
 */
namespace commerce.Services.Messages
{
    public class AuthenticateParam
    {
        public string username
        { get; set; }
        public string password
        { get; set; }
        public string vparams
        { get; set; }
    }
}
