/*
 * Plain data holder for an invoice's payment state: a paid-in-full flag, subtotal and total as
 * doubles, and whether online payment is enabled. It carries no logic.
 */
namespace ModelsMobileCore
{
	public class InvoiceInfo
	{

        public bool PaidInFull
        {
            get;
            set;
        }

        public double InvoiceSubtotal
        {
            get;
            set;
        }

        public double InvoiceTotal
        {
            get;
            set;
        }
        public bool OnlinePaymentEnabled
        {
            get;
            set;
        }
    }
}
