/*
 * Shows a progress dialog that the user cannot cancel, with the message given to the constructor.
 * OnCreateView inflates the download progress layout and writes that message into its message
 * view.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace HorizonForAndroid
{
    public class ProgressDialogFragment : Android.Support.V4.App.DialogFragment
    {
        /// <summary>
        /// Handle constructor used by the runtime when it creates the managed object; on this path
        /// _message stays empty.
        /// </summary>
        public ProgressDialogFragment(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
        string _message = string.Empty;

        public ProgressDialogFragment(string message)
        {
            _message = message;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Don't allow user to cancel while waiting for data.
            Cancelable = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // Inflate the main view.
            View view = inflater.Inflate(Resource.Layout.download_progress_dialog, container, false);

            using (TextView txtView = view.FindViewById<TextView>(Resource.Id.message))
            {
                // Setting the text here means the message appears from the first time the dialog
                // is shown.
                txtView.Text = _message;
            }

            return view;
        }
    }
}
