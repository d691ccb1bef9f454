/*
 * Provides a shared base activity whose options menu drives the server work for the current
 * inspection: search and navigation, a quick sync that can be followed by opening a preview or
 * work-order PDF, template download, speed-write entry, title-page photo upload, and invoice
 * payment through card scanning. Menu choices flow through OnOptionsItemSelectedAsync, which shows
 * a tagged progress fragment, checks connectivity and then starts the chosen operation. Sync
 * outcomes arrive later as TinyMessenger messages whose subscription tokens live in instance
 * fields. The success handler merges and saves the data cache, then acts on the
 * _syncResultActionType recorded before the sync began. Card payment crosses an activity boundary:
 * PayInvoice launches the scanner and OnActivityResult hands the scanned details to
 * CCInfoCollectedComplete, while the static fields are shared by every activity deriving from this
 * class.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Card.IO;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Plugin.Media;
using Plugin.Permissions;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TinyMessenger;

namespace HorizonForAndroid
{
    /// <summary>
    /// Registered as a non-launcher activity, so it is only reached through subclasses or explicit
    /// intents; subclasses inherit the menu, sync, photo, payment and progress behaviour below.
    /// </summary>
    [Activity(Label = "Horizon Mobile", Theme = "@style/Theme.AppCompat", MainLauncher = false)]
    public class RWBaseActivity : GlobalBaseActivity
    {
        #region private declarations

        /// <summary>
        /// Records what to do once a menu-triggered sync succeeds; ExecuteActionOnSyncResult reads
        /// it and is the only place that resets it to None.
        /// </summary>
        enum MenuSyncResultAction
        {
            DownloadPreviewPDF = 1,
            DownloadWorkOrderPDF = 2,
            None = 3
        }

        /// <summary>
        /// Must be set before InspectionContextMenuSync starts, because the success handler reads
        /// it when the result message arrives, possibly well after the menu handler has returned.
        /// </summary>
        MenuSyncResultAction _syncResultActionType;

        /// <summary>
        /// Tokens for the current sync's success and failure subscriptions; every sync call
        /// overwrites both, and the result handlers dispose both when either message arrives.
        /// </summary>
        TinyMessageSubscriptionToken _syncReturnToken;
        TinyMessageSubscriptionToken _syncFailedToken;

        #endregion

        public const int MAX_ENTRIES_BEFORE_AUTOSYNC = 5;
        public const int MAX_SKIPS_BEFORE_RETRY = 10;
        /// <summary>
        /// Static, so the count is shared by all activities deriving from this class: it is
        /// incremented when an AutoSync upload fails and reset to zero on any successful upload,
        /// manual or automatic.
        /// </summary>
        protected static int _skippedAutoSyncs;
        /// <summary>
        /// Set only while AutoSync is handing a package to the sync service; it is cleared in
        /// AutoSync's finally block once SyncToRemoteServer returns, not when the result message
        /// arrives.
        /// </summary>
        protected static bool _inAutoSync;

        /// <summary>
        /// Holds the fragment found by HideProgressNew only while it is being dismissed; it is set
        /// back to null right after.
        /// </summary>
        public static ProgressDialogFragment _progressDialogFragment;

        #region Activity Overrides
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The cast throws InvalidCastException unless the app runs under HorizonForAndroidApp,
            // and every later call through _app depends on this assignment having happened.
            _app = (HorizonForAndroidApp)this.ApplicationContext;
            SetTitlebar();
        }
        #endregion

        #region ActionBar Methods
        /// <summary>
        /// Inflates the same shared menu for every subclass and always reports that the menu should
        /// be shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            this.MenuInflater.Inflate(Resource.Menu.RWBaseMenu, menu);

            // The search screen hides its own search item so the user cannot open another search
            // from inside it.
            if (this is RWSearchAllItemsListActivity) //prevent from putting if in itself
            {
                var itemToTurnOff = menu.FindItem(Resource.Id.menu_item_search);
                itemToTurnOff.SetVisible(false);
            }

            return true;
        }

        /// <summary>
        /// Starts the async handler without awaiting it and reports the item as handled at once;
        /// the chosen action then runs on its own and reports through its own toasts and dialogs.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            OnOptionsItemSelectedAsync(item);

            return true;
        }

        /// <summary>
        /// Renders the view into an ARGB bitmap of the view's current size and returns it as JPEG
        /// bytes at quality 60. The view must already be laid out, since a zero width or height
        /// makes CreateBitmap throw.
        /// </summary>
        public byte[] TakeScreenShot(View view)
        {

            Bitmap bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            view.Draw(canvas);

            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, stream);
                return stream.ToArray();
            }

        }

        /// <summary>
        /// Dispatches on the menu item id and returns true on every path. Five network items share
        /// one pattern: log the event, show progress, check connectivity, then start the work or
        /// hide progress and toast that the network is unavailable; any exception hides progress
        /// and toasts its message. For the sync items the progress fragment stays up until a sync
        /// result handler hides it.
        /// </summary>
        public async Task<bool> OnOptionsItemSelectedAsync(IMenuItem item)
        {
            // Closes the menu before the first await so it is not left open while the chosen
            // action runs.
            CloseOptionsMenu();

            switch (item.ItemId)
            {
                //search menu item
                case Resource.Id.menu_item_search:
                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.GoToSearch);
                    var intentSrch = new Intent(this.BaseContext, typeof(RWSearchAllItemsListActivity));
                    // ClearTop reuses a search activity already in the back stack and finishes the
                    // activities above it instead of stacking a new one.
                    intentSrch.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(intentSrch);
                    return true;

                //nav menu item
                case Resource.Id.menu_item_nav:
                    var intent = new Intent(this.BaseContext, typeof(RWNavActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    return true;

                //preview pdf
                case Resource.Id.menu_item_previewpdf:
                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.DownloadPreviewPdf);

                    // ShowProgressNew is run through Task.Run and awaited, so the fragment is
                    // committed before the connectivity check starts.
                    await Task.Run(() => ShowProgressNew(this.Resources.GetString(Resource.String.loading)));

                    try
                    {
                        var hasNetwork = await RequiredInternetConnectionExists();

                        if (hasNetwork)
                        {
                            // Recorded before the sync call because the success handler, not this
                            // method, opens the PDF.
                            _syncResultActionType = MenuSyncResultAction.DownloadPreviewPDF;
                            // Returns once the package has been handed to the sync service;
                            // progress is hidden later by SyncUploadFinishedResultReturned or
                            // SyncUploadFailed.
                            await InspectionContextMenuSync();
                        }
                        else
                        {
                            HideProgressNew();
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.network_unavailable_message), ToastLength.Short).Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        HideProgressNew();
                        Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                    }

                    return true;

                //download wo
                case Resource.Id.menu_item_downloadwo:

                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.DownloadWorkOrder);

                    await Task.Run(() => ShowProgressNew(this.Resources.GetString(Resource.String.loading)));

                    try
                    {
                        var hasNetwork = await RequiredInternetConnectionExists();

                        if (hasNetwork)
                        {
                            // Same flow as the preview PDF, but a successful sync opens the
                            // work-order PDF URL instead.
                            _syncResultActionType = MenuSyncResultAction.DownloadWorkOrderPDF;
                            await InspectionContextMenuSync();
                        }
                        else
                        {
                            HideProgressNew();
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.network_unavailable_message), ToastLength.Short).Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        HideProgressNew();
                        Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                    }


                    return true;

                //push sync
                case Resource.Id.menu_item_push_syncNow:
                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.PushSync);

                    await Task.Run(() => ShowProgressNew(this.Resources.GetString(Resource.String.loading)));
                    try
                    {
                        var hasNetwork = await RequiredInternetConnectionExists();

                        if (hasNetwork)
                        {
                            // None means the sync only uploads, merges and saves; nothing is
                            // opened afterward.
                            _syncResultActionType = MenuSyncResultAction.None;
                            await InspectionContextMenuSync();
                        }
                        else
                        {
                            HideProgressNew();
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.network_unavailable_message), ToastLength.Short).Show();
                        }


                    }
                    catch (Exception ex)
                    {
                        HideProgressNew();
                        Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                    }
                    return true;

                case Resource.Id.menu_item_get_templates:
                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.GetTemplates);

                    await Task.Run(() => ShowProgressNew(this.Resources.GetString(Resource.String.loading)));

                    try
                    {
                        var hasNetwork = await RequiredInternetConnectionExists();

                        if (hasNetwork)
                        {
                            // Resets any pending PDF action; the template request is started
                            // without awaiting it, and TemplateListReturned hides progress when
                            // the list arrives.
                            _syncResultActionType = MenuSyncResultAction.None;
                            GetTemplateList();
                        }
                        else
                        {
                            HideProgressNew();
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.network_unavailable_message), ToastLength.Short).Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        HideProgressNew();
                        Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                    }

                    return true;


                //speed write
                case Resource.Id.menu_item_speedwrite:
                    // Asks the speed-write logic for the inspection's missing required nodes; an
                    // empty list means every required item is filled in, so a dialog says so
                    // instead of opening the speed-write screen.
                    var missingRequiredNodes = _app.ConstructSpeedWriteLogic().GetAllFixedAndSortedMissingRequiredNodes(_app, _app.RWContext.Inspection.InspectionID);
                    
                    if(missingRequiredNodes.Count == 0)
                    {
                        // Posted to the UI thread, where the dialog must be built and shown.
                        RunOnUiThread(() =>
                        {
                            var builder = new Android.App.AlertDialog.Builder(this);
                            builder.SetMessage(GetString(Resource.String.all_items_complete));
                            builder.SetCancelable(false);
                            builder.SetPositiveButton(GetString(Resource.String.alert_dialog_ok), delegate { });
                            builder.Show();
                        });

                    }
                    else
                    { 
                        _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.GoToSpeedWrite);
                        Intent speedWrite = new Intent(this, typeof(RWSpeedWriteActivity));
                        speedWrite.PutExtra("nodeID", 0);
                        StartActivity(speedWrite);
                    }
                    
                    return true;

                //pay invoice
                case Resource.Id.menu_item_pay_invoice:
                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.PayInvoice);

                    await Task.Run(() => ShowProgressNew(this.Resources.GetString(Resource.String.loading_invoice)));

                    try
                    {
                        var hasNetwork = await RequiredInternetConnectionExists();

                        if (hasNetwork)
                        {
                            // PayInvoice hides progress itself right after fetching the invoice
                            // details, before it shows any dialog.
                            await PayInvoice();
                        }
                        else
                        {
                            HideProgressNew();
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.network_unavailable_message), ToastLength.Short).Show();
                        }

                    }
                    catch (Exception ex)
                    {
                        HideProgressNew();
                        Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                    }

                    return true;

                //set title page photo

                case Resource.Id.menu_item_set_title_page_photo:

                    // This item shows no progress fragment but still requires a network
                    // connection, because the chosen photo is uploaded as soon as it is processed.
                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.SetTitlePagePhoto);

                    try
                    {
                        var hasNetwork = await RequiredInternetConnectionExists();

                        if (hasNetwork)
                        {
                            // Waits for the user's choice of camera or gallery; false covers an
                            // unavailable camera or picker, denied permissions, a cancelled
                            // selection or an upload that reports failure.
                            var result = await TakeOrPickPhoto();

                            if (result)
                            {
                                Toast.MakeText(this, this.Resources.GetString(Resource.String.photo_set_as_title_page_photo), ToastLength.Short).Show();
                            }
                            else
                            {
                                Toast.MakeText(this, this.Resources.GetString(Resource.String.photo_failed_to_set_as_title_page_photo), ToastLength.Long).Show();
                            }
                        }
                        else
                        {
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.network_unavailable_message), ToastLength.Short).Show();
                        }

                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                    }

                    return true;

                default:
                    return true;
            }
        }
        #endregion

        /// <summary>
        /// Forwards permission results to the Permissions plugin so the RequestPermissionsAsync
        /// call in TakeTitlePagePhoto can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        #region CreditCard Pickers

        /// <summary>
        /// Turns the two-button dialog into an awaitable: each button completes the
        /// TaskCompletionSource with its path's result or exception. The dialog is not cancelable,
        /// so the returned task completes only through a button press.
        /// </summary>
        async Task<bool> TakeOrPickPhoto()
        {
            var tcs = new TaskCompletionSource<bool>();

            var builder = new Android.App.AlertDialog.Builder(this);
            builder.SetMessage(Resource.String.select_take_or_pick_new_title_photo);
            builder.SetCancelable(false);

            builder.SetNegativeButton(Resource.String.new_photo, async delegate
            {

                try
                {
                    tcs.SetResult(await TakeTitlePagePhoto());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            builder.SetPositiveButton(Resource.String.existing_photo, async delegate
            {

                try
                {
                    tcs.SetResult(await PickTitlePagePhoto());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            builder.Show();

            return await tcs.Task;
        }

        /// <summary>
        /// Picks an existing image, scales it down toward a 640 by 640 target, recompresses it as
        /// JPEG at quality 60 and uploads the bytes as the inspection's title-page photo. Returns
        /// false when picking is not supported or the user cancels and the file is null; otherwise
        /// returns the upload service's result.
        /// </summary>
        async Task<bool> PickTitlePagePhoto()
        {
            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                await CrossMedia.Current.Initialize();

                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
                {
                    CompressionQuality = 60
                });

                if (file == null)
                    return false;

                await CrossMedia.Current.Initialize();

                //first determine the sampling-factor:
                using (var options = await HorizonPhotoBitmapUtils.GetBitmapOptionsOfImageAsync(file.Path))
                {
                    // The options read from the file by the previous call are passed to the loader
                    // together with the 640 by 640 target, so the photo is loaded at reduced size
                    // rather than full resolution.
                    using (Bitmap bitmap = await HorizonPhotoBitmapUtils.LoadScaledDownPhotoFromPathForDisplayAsync(file.Path, options, 640, 640))
                    {
                        using (var stream = new MemoryStream())
                        {
                            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, stream);
                            return await _app.ConstructTitlePagePhotoService().SetTitlePagePhoto(stream.ToArray(), _app.RWContext.Inspection.InspectionID);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Captures a new photo, first checking camera and storage permissions and requesting both
        /// together only if either is missing. Returns false when no camera is available, either
        /// permission is denied or the capture is cancelled; otherwise the photo is scaled,
        /// compressed and uploaded the same way as in PickTitlePagePhoto.
        /// </summary>
        async Task<bool> TakeTitlePagePhoto()
        {
            if (CrossMedia.Current.IsCameraAvailable)
            {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted || storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);
                    // Both statuses are re-read from the request result so the check below
                    // reflects what the user just answered.
                    cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                    storageStatus = results[Plugin.Permissions.Abstractions.Permission.Storage];
                }

                if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted && storageStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossMedia.Current.Initialize();

                    var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions()
                    {
                        SaveToAlbum = true,
                        CompressionQuality = 60
                    });

                    if (file == null)
                        return false;
                    using (var options = await HorizonPhotoBitmapUtils.GetBitmapOptionsOfImageAsync(file.Path))
                    {
                        using (Bitmap bitmap = await HorizonPhotoBitmapUtils.LoadScaledDownPhotoFromPathForDisplayAsync(file.Path, options, 640, 640))
                        {
                            using (var stream = new MemoryStream())
                            {
                                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, stream);
                                return await _app.ConstructTitlePagePhotoService().SetTitlePagePhoto(stream.ToArray(), _app.RWContext.Inspection.InspectionID);
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Treats any non-null result Intent as a card scan, whatever the requestCode, and passes
        /// the scanned number, expiry, name, postal code and CVV to CCInfoCollectedComplete.
        /// Exceptions, including a result that carries no scan extra, are shown as a toast.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            try
            {
                if (data != null)
                {
                    CreditCard scanResult;

                    scanResult = data.GetParcelableExtra(CardIOActivity.ExtraScanResult).JavaCast<CreditCard>();

                    // The expiry is the month followed directly by the year with no separator or
                    // padding, so a single-digit month such as 7 is followed immediately by the
                    // year's digits.
                    await CCInfoCollectedComplete(scanResult.CardNumber, $"{scanResult.ExpiryMonth}{scanResult.ExpiryYear}", scanResult.CardholderName, scanResult.PostalCode, scanResult.Cvv);
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Shows payment progress, then sends the card details to the invoice payment service for
        /// the current inspection and displays the text it returns in an OK dialog. Without a
        /// network connection it shows the unavailable dialog instead; progress is hidden in the
        /// finally block whatever the outcome of the payment call.
        /// </summary>
        public async Task CCInfoCollectedComplete(string cardNumber, string expiryMonthYear, string name, string zip, string cvv)
        {
            ShowProgressNew(this.GetString(Resource.String.loading_payment_processor));

            var hasNetwork = await RequiredInternetConnectionExists();

            if (hasNetwork)
            {
                try
                {
                    var paymentResult = await _app.ConstructInvoicePaymentService().PayInvoice(_app.RWContext.Inspection.InspectionID, cardNumber, expiryMonthYear, name, "Not captured", zip, cvv);

                    HideProgressNew();

                    var builder = new Android.App.AlertDialog.Builder(this);
                    builder.SetMessage(paymentResult);
                    builder.SetCancelable(false);
                    builder.SetPositiveButton(this.GetString(Resource.String.alert_dialog_ok), delegate { });
                    builder.Show();
                }
                catch
                {

                }
                finally
                {
                    HideProgressNew();
                }

            } else
            {
                HideProgressNew();
                var builder = new Android.App.AlertDialog.Builder(this);
                builder.SetMessage(this.GetString(Resource.String.network_unavailable_message));
                builder.SetCancelable(false);
                builder.SetPositiveButton(this.GetString(Resource.String.alert_dialog_ok), delegate { });
                builder.Show();

            }
        }

        /// <summary>
        /// Fetches invoice details for the current inspection and offers payment only when an
        /// invoice exists, its total is above zero, it is not paid in full and online payment is
        /// enabled. Choosing yes launches the card scanner, whose result comes back through
        /// OnActivityResult; otherwise a dialog explains why payment is not offered.
        /// </summary>
        async Task PayInvoice()
        {
            var invoiceInfo = await _app.ConstructInvoicePaymentService().GetInvoiceInfo(_app.RWContext.Inspection.InspectionID);

            HideProgressNew();

            if (invoiceInfo != null && invoiceInfo.InvoiceTotal > 0 && !invoiceInfo.PaidInFull && invoiceInfo.OnlinePaymentEnabled)
            {
                var builder = new Android.App.AlertDialog.Builder(this);
                builder.SetTitle(this.GetString(Resource.String.pay_invoice));
                // C2 formats the total as currency with two decimals in the current culture, so
                // 125.5 shows as $125.50 under en-US.
                builder.SetMessage(String.Format(this.GetString(Resource.String.invoice_confirmation_message), invoiceInfo.InvoiceTotal.ToString("C2")));
                builder.SetPositiveButton(GetString(Resource.String.alert_dialog_yes), (senderAlert, args) => {
                    var scanIntent = new Intent(this, typeof(CardIOActivity));
                    scanIntent.PutExtra("io.card.payment.intentSenderIsPayPal", false);
                    // The scanner is told to require expiry, cardholder name, CVV and postal code,
                    // matching the fields OnActivityResult reads.
                    scanIntent.PutExtra(CardIOActivity.ExtraRequireExpiry, true);
                    scanIntent.PutExtra(CardIOActivity.ExtraRequireCardholderName, true);
                    scanIntent.PutExtra(CardIOActivity.ExtraRequireCvv, true);
                    scanIntent.PutExtra(CardIOActivity.ExtraRequirePostalCode, true);
                    scanIntent.PutExtra(CardIOActivity.ExtraUseCardioLogo, false);
                    scanIntent.PutExtra(CardIOActivity.ExtraHideCardioLogo, true);

                    StartActivityForResult(scanIntent, CardIOActivity.RequestScan);
                });

                builder.SetNegativeButton(GetString(Resource.String.alert_dialog_no), (senderAlert, args) => {
                });

                Dialog dialog = builder.Create();
                dialog.Show(); 
            }
            else
            {
                string message = string.Empty;

                // The checks run in this order, so an invoice that is both paid and not enabled
                // for online payment reports paid in full; reaching the last branch means the
                // total is zero or less.
                if(invoiceInfo == null)
                {
                    message = this.GetString(Resource.String.invoice_unavailable_message);
                } else if (invoiceInfo.PaidInFull)
                {
                    message = this.GetString(Resource.String.invoice_paid_in_full_message);
                } else if (!invoiceInfo.OnlinePaymentEnabled)
                {
                    message = this.GetString(Resource.String.online_payment_unavailable_message);
                } else
                {
                    message = this.GetString(Resource.String.invoice_total_zero_message);
                }

                var builder = new Android.App.AlertDialog.Builder(this);
                builder.SetMessage(message);
                builder.SetCancelable(false);
                builder.SetPositiveButton(this.GetString(Resource.String.alert_dialog_ok), delegate { });
                builder.Show();
            }
        }
        #endregion

        #region "data/context menu methods"
        /// <summary>
        /// Runs after a successful sync: for either PDF action it builds the report URL for the
        /// inspection and current user and opens it with an ACTION_VIEW intent, so whichever app
        /// handles the URL shows it; it then resets the action so a later sync does not reopen it.
        /// </summary>
        void ExecuteActionOnSyncResult()
        {
            if (_syncResultActionType == MenuSyncResultAction.DownloadPreviewPDF)
            {
                var pdfUrl = _app.ConstructRESTUrls().GetReportPreviewUrl(_app.RWContext.Inspection.InspectionID, _app.CurrentUserID);
                var intentPreview = new Intent(Intent.ActionView,
                                  Android.Net.Uri.Parse(pdfUrl));
                StartActivity(intentPreview);
            }
            else if (_syncResultActionType == MenuSyncResultAction.DownloadWorkOrderPDF)
            {
                var pdfUrl = _app.ConstructRESTUrls().GetWorkOrderPreviewUrl(_app.RWContext.Inspection.InspectionID, _app.CurrentUserID);
                var intentPreview = new Intent(Intent.ActionView,
                                  Android.Net.Uri.Parse(pdfUrl));
                StartActivity(intentPreview);
            }
            _syncResultActionType = MenuSyncResultAction.None;
        }

        /// <summary>
        /// Uploads pending changes for a menu-triggered sync: optionally logs the full inspections
        /// that own pending items as HTML, narrows the package to items awaiting sync, stamps user
        /// and device info, subscribes to the result messages and hands the package to the sync
        /// service in Quick mode. The subscriptions are made before the upload starts so an early
        /// reply is not missed.
        /// </summary>
        async Task InspectionContextMenuSync()
        {
            var dataCacheForSendToWeb = _app.DataCache;

            // Any value except FALSE enables logging, and ToUpper makes the check
            // case-insensitive, so false and False also turn it off.
            if (_app.ConstructAppConfigStringReaderWriter().ReadConfigString("UseAutoHtmlMobileLogging").ToUpper() != "FALSE") //allow for anything but "FALSE"
            {
                // Logging uses the full inspections, read before the local reference below is
                // replaced by the narrowed package.
                _app.LogAllMobileEntriesAsHtmlToRemoteServer(dataCacheForSendToWeb.GetPackageWithFullInspectionsOwningAnyItemsAwaitingSync().InspectionData);
            }

            // Reassigns only the local variable; _app.DataCache itself keeps its full contents
            // here.
            dataCacheForSendToWeb = dataCacheForSendToWeb.GetPackageWithItemsAwaitingSync();

            dataCacheForSendToWeb.UserID = _app.CurrentUserID;

            dataCacheForSendToWeb = _app.ConstructHardwareInfoGetter().AssignDeviceInfoToSyncPackage(dataCacheForSendToWeb);

            _syncReturnToken = _app.MessageHub.Subscribe<JSONSyncPackageMessage>((m) => SyncUploadFinishedResultReturned(m.Content));
            // false marks this as a manual sync, so its failure is not counted in
            // _skippedAutoSyncs.
            _syncFailedToken = _app.MessageHub.Subscribe<SyncUploadFailedMessage>((m) => SyncUploadFailed(m.Content, false));

            var syncLogic = _app.ConstructJSONSyncPackageService();

            await syncLogic.SyncToRemoteServer(dataCacheForSendToWeb, SyncMode.Quick);
        }

        /// <summary>
        /// Handles a failed upload: hides progress, counts the miss when it came from AutoSync,
        /// unsubscribes and disposes both tokens so neither handler fires again for this sync, then
        /// toasts the formatted error and posts a status-bar notification naming this activity.
        /// </summary>
        void SyncUploadFailed(string result, bool autoSyncCall)
        {
            HideProgressNew();
            if (autoSyncCall)
            {
                _skippedAutoSyncs++;
            }
            _app.MessageHub.Unsubscribe<SyncUploadFailedMessage>(_syncFailedToken);
            _app.MessageHub.Unsubscribe<JSONSyncPackageMessage>(_syncReturnToken);
            _syncReturnToken.Dispose();
            _syncFailedToken.Dispose();

            Toast.MakeText(this, String.Format(this.Resources.GetString(Resource.String.sync_failed_message), result), ToastLength.Long).Show();
            _app.ConstructSystemStatusBarNotifier().ShowStatusNotificationMessage(this.Resources.GetString(Resource.String.sync_error_title), this.Resources.GetString(Resource.String.sync_error_message), Resource.Drawable.Logo, this.LocalClassName);
            HideProgressNew();
        }

        /// <summary>
        /// Handles a successful upload: disposes both tokens, resets the skipped auto-sync count,
        /// clears the error notification, merges returned data only when some inspection carries
        /// custom notes or nodes with data, stamps device info, writes the cache to disk and
        /// finally runs the pending PDF action. Exceptions are logged through the error logger, not
        /// shown to the user.
        /// </summary>
        void SyncUploadFinishedResultReturned(JSONSyncPackage syncResults)
        {
            HideProgressNew();
            _syncReturnToken.Dispose();
            _syncFailedToken.Dispose();
            _skippedAutoSyncs = 0;

            try
            {

                _app.ConstructSystemStatusBarNotifier().CancelNotificationMessage();

                if (syncResults.InspectionData.Count > 0)
                {
                    bool mergeData = false;

                    // A single inspection with non-empty notes or nodes is enough to require a
                    // merge, so the loop stops at the first one found.
                    foreach (var data in syncResults.InspectionData)
                    {
                        if ((data.CustomNotesWithData != null && data.CustomNotesWithData.Count > 0) || (data.NodesWithData != null && data.NodesWithData.Count > 0))
                        {
                            mergeData = true;
                            break;
                        }
                    }

                    if (mergeData)
                    {
                        _app.DataCache = _app.DataCache.MergeSyncResults(syncResults);
                    }
                }

                _app.ConstructHardwareInfoGetter().AssignDeviceInfoToSyncPackage(_app.DataCache);

                // Written after the merge so the saved cache includes the data returned by the
                // server.
                _app.ConstructInspectionDataCacheWriter().WriteToDisk(_app.DataCache);

                ExecuteActionOnSyncResult();
            }
            catch (Exception ex)
            {
                _app.ConstructErrorLogger().LogException("Error in SyncUploadFinishedResultReturned", ex.Message, ex.StackTrace);
            }
            finally
            {
                HideProgressNew();
            }
        }

        /// <summary>
        /// Uploads a caller-supplied package without a progress indicator or the HTML logging step.
        /// Returns false when a call is already running, auto sync is turned off in config, or the
        /// hand-off throws; returns true once the sync service has accepted the package, before its
        /// result arrives. The outcome reaches the same handlers as a manual sync, with failures
        /// counted as skipped auto syncs.
        /// </summary>
        public async Task<bool> AutoSync(JSONSyncPackage packageForSync)
        {
            if (_inAutoSync) //stop recursive syncing chain...shouldn't be hit, but better safe than sorry...
            {
                return false;
            }

            // The config read runs off the UI thread; only FALSE, in any letter case, turns auto
            // sync off.
            var useAutoSync = await Task.Run(() => _app.ConstructAppConfigStringReaderWriter().ReadConfigString("UseAutoSync").ToUpper());
            if (useAutoSync == "FALSE")
            {
                return false;
            }

            // Set only after the early returns, and the finally block clears it on both the
            // success and the exception path.
            _inAutoSync = true;

            _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.AutoSync);

            try
            {
                packageForSync.UserID = _app.CurrentUserID;

                packageForSync = _app.ConstructHardwareInfoGetter().AssignDeviceInfoToSyncPackage(packageForSync);

                // Overwrites the token fields, including any left by a sync that is still waiting
                // for its result.
                _syncReturnToken = _app.MessageHub.Subscribe<JSONSyncPackageMessage>((m) => SyncUploadFinishedResultReturned(m.Content));
                _syncFailedToken = _app.MessageHub.Subscribe<SyncUploadFailedMessage>((m) => SyncUploadFailed(m.Content, true));

                var syncLogic = _app.ConstructJSONSyncPackageService();

                await syncLogic.SyncToRemoteServer(packageForSync, SyncMode.Quick);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                _inAutoSync = false;
            }

        }
        #endregion

        /// <summary>
        /// Hides any progress fragment when the activity is paused so it does not remain over the
        /// next screen.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            HideProgressNew();
        }

        #region ProgressIndicator

        /// <summary>
        /// Adds a new ProgressDialogFragment under the shared tag progressfragment.
        /// CommitAllowingStateLoss lets the commit go through even after the activity has saved its
        /// state, at the cost of the fragment not being restored. Each call adds another fragment,
        /// while HideProgressNew removes one per call.
        /// </summary>
        public void ShowProgressNew(string message)
        {
            Task.Delay(100);
            Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            ProgressDialogFragment newFragment = new ProgressDialogFragment(message);
            ft.Add(newFragment, "progressfragment");
            ft.CommitAllowingStateLoss();
        }

        public void HideProgressNew()
        {
            Task.Delay(100);
            try
            {
                // Pending commits are flushed first so a fragment added just before this call can
                // be found by its tag.
                this.SupportFragmentManager.ExecutePendingTransactions();
                _progressDialogFragment = (ProgressDialogFragment)this.SupportFragmentManager.FindFragmentByTag("progressfragment");
                if (_progressDialogFragment != null)
                {
                    _progressDialogFragment.Dismiss();
                    _progressDialogFragment.Dispose();
                    _progressDialogFragment = null;
                }
            }
            catch (Exception ex)
            {
                var m = ex.Message;
            }
        }

        #region Templates
        /// <summary>
        /// Subscribes to the template-list message before starting the request, moves the reply
        /// onto the UI thread and starts loading the current user's templates without awaiting it.
        /// </summary>
        void GetTemplateList()
        {
            _templateListReturnToken = _app.MessageHub.Subscribe<JSONTemplateListMessage>(m =>
                        RunOnUiThread(() => TemplateListReturned(m.Content)));

            var templateLogic = new TemplateLogic(_app.MessageHub, _app.ConstructHttpUtil(), _app.ConstructSerializer(), _app.ConstructRESTUrls());

            templateLogic.GetAllTemplatesUserIDAsync(_app.CurrentUserID);
        }

        /// <summary>
        /// Kept in a field so TemplateListReturned can dispose it after the first reply.
        /// </summary>
        TinyMessageSubscriptionToken _templateListReturnToken;

        /// <summary>
        /// Disposes the subscription so the handler runs only once, hides progress, and, when at
        /// least one template arrived, stores the list on the app before opening the apply-template
        /// screen that reads it; an empty list shows a toast instead.
        /// </summary>
        void TemplateListReturned(JSONTemplatePackage package)
        {

            _templateListReturnToken.Dispose();

            HideProgressNew();

            if (package.Templates.Count > 0)
            {
                _app.Templates = package.Templates;

                this.StartActivity(typeof(RWApplyTemplateListActivity));
            }
            else
            {
                Toast.MakeText(this, this.Resources.GetString(Resource.String.no_template_list_message), ToastLength.Long).Show();
            }
        }

        #endregion
        #endregion


    }
}
