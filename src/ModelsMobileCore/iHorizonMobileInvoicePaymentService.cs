/*
 * Fetches an inspection's invoice info and pays the invoice with card details, returning a string.
 * It also exposes a basic-auth username and password.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IHorizonMobileInvoicePaymentService
    {
        Task<InvoiceInfo> GetInvoiceInfo(int inspectionID);
        Task<string> PayInvoice(int inspectionID, string cc, string expiryMonthYear, string name, string address, string zip, string cvv);

        string UsernameForBasicAuth { get; set; }
        string PasswordForBasicAuth { get; set; }
    }
}
