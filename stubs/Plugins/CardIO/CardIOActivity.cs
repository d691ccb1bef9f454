// Stands for Card.IO (the card.io scanner binding): CardIOActivity is started for a result and "scans" the card
// of the device setting Android.Host.Device.ScannedCard. It answers a CreditCard under ExtraScanResult with the
// fields the Extra... options asked for, or Canceled without data when no card is set (the user backed out).
using Android.App;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Card.IO
{
    [Activity(Label = "card.io")]
    public class CardIOActivity : Activity
    {
        public const string ExtraScanResult = "io.card.payment.scanResult";
        public const string ExtraRequireExpiry = "io.card.payment.requireExpiry";
        public const string ExtraRequireCardholderName = "io.card.payment.requireCardholderName";
        public const string ExtraRequireCvv = "io.card.payment.requireCVV";
        public const string ExtraRequirePostalCode = "io.card.payment.requirePostalCode";
        public const string ExtraUseCardioLogo = "io.card.payment.useCardIOLogo";
        public const string ExtraHideCardioLogo = "io.card.payment.hideLogo";
        /// <summary>The request code the app starts the scan with.</summary>
        public const int RequestScan = 100;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var card = Device.Current == null ? null : Device.Current.ScannedCard;
            if (card == null)
            {
                SetResult(Result.Canceled);
            }
            else
            {
                bool expiry = Intent.GetBooleanExtra(ExtraRequireExpiry, false);
                var scanned = new CreditCard(card.CardNumber,
                                             expiry ? card.ExpiryMonth : 0,
                                             expiry ? card.ExpiryYear : 0,
                                             Intent.GetBooleanExtra(ExtraRequireCardholderName, false) ? card.CardholderName : null,
                                             Intent.GetBooleanExtra(ExtraRequirePostalCode, false) ? card.PostalCode : null,
                                             Intent.GetBooleanExtra(ExtraRequireCvv, false) ? card.Cvv : null);
                var data = new Intent();
                data.PutExtra(ExtraScanResult, scanned);
                SetResult(Result.Ok, data);
            }
            Finish();
        }
    }
}
