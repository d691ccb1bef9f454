// Stands for Card.IO.CreditCard: the card a CardIOActivity scan returns (a parcelable in its result intent).
// Fields the scan was not asked to collect are null (expiry: 0).
using Android.OS;

namespace Card.IO
{
    public class CreditCard : Java.Lang.Object, IParcelable
    {
        public CreditCard(string cardNumber, int expiryMonth, int expiryYear, string cardholderName, string postalCode, string cvv)
        {
            CardNumber = cardNumber;
            ExpiryMonth = expiryMonth;
            ExpiryYear = expiryYear;
            CardholderName = cardholderName;
            PostalCode = postalCode;
            Cvv = cvv;
        }

        public string CardNumber { get; private set; }
        public int ExpiryMonth { get; private set; }
        public int ExpiryYear { get; private set; }
        public string CardholderName { get; private set; }
        public string PostalCode { get; private set; }
        public string Cvv { get; private set; }
    }
}
