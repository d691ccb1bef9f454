/*
 * Sends an email with one attached file and returns a boolean.
 */
namespace ModelsMobileCore
{
    public interface ISystemEmailer
    {
        bool SendEmailWithAttachment(string targetEmail, string subject, string body, string pathToAttachment);
    }
}
