/*
 * Edits one inspection entry held in the app's data cache and the photos attached to it. OnCreate
 * finds the entry through RWContext, and PopulateFields copies its values into the form and hides
 * the fields that its edit mode does not use. Saving copies the form back into the same entry,
 * marks it unsynced, writes the cache to disk and returns to the item list. Deleting does the same
 * once the user confirms. Photos go from the camera or gallery (GetPhotoForEditor) through
 * PhotoEditorActivity to OnActivityResult, which stores each one; in the two "Plus" modes it then
 * asks for the next photo.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Plugin.Media;
using Plugin.Permissions;

namespace HorizonForAndroid
{
    /// <summary>
    /// Edits the entry that RWContext points at: a node with data when ClientSideNodeWithDataID is
    /// set, otherwise a custom note with data. The "addMode" extra (a NewItemAddMode as int) says
    /// whether a photo is taken or picked first; every photo passes through PhotoEditorActivity,
    /// which hands back the annotated JPEG in the "modifiedPhoto" extra.
    /// </summary>
    [Activity(Label = "Horizon Mobile", Theme = "@style/Theme.AppCompat", MainLauncher = false, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RWNoteEditActivity : GlobalBaseActivity
    {
        /// <summary>
        /// Request code for PhotoEditorActivity; OnActivityResult ignores any result that carries a
        /// different code.
        /// </summary>
        const int PHOTO_EDITOR_REQUEST = 20;

        /// <summary>
        /// The cache entry for the inspection in RWContext; _node or _note is looked up in its
        /// lists.
        /// </summary>
        JSONInspectionData _currentInspection;
        /// <summary>
        /// Once OnCreate passes its check, exactly one of _node and _note is set, because only one
        /// branch assigns and the check rejects both being null. Every other method picks its
        /// branch by testing _node for null.
        /// </summary>
        JSONNodeWithData _node;
        JSONCustomNoteWithData _note;

        /// <summary>
        /// Starts as the add mode. PhotoPlus and GalleryPlus ask for the next photo after each one
        /// is stored, until the camera, the picker or the photo editor is left without a photo; the
        /// buttons set it to a single Photo or Gallery.
        /// </summary>
        NewItemAddMode _photoMode;
        /// <summary>
        /// Set in OnDestroy. The save and delete handlers, and GetPhotoForEditor after its awaits,
        /// stop when it is true.
        /// </summary>
        bool _isBeingDestroyed = false;

        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.RWNoteEdit);
            SetTitlebar();

            // Without the extra the mode is NoNav, which matches none of the photo branches at the
            // end of OnCreate, so the screen opens on the form alone.
            _photoMode = (NewItemAddMode)Intent.GetIntExtra("addMode", (int)NewItemAddMode.NoNav);

            // The index from GetIndexForInspectionID is used directly as the list position of the
            // current inspection.
            _currentInspection = _app.DataCache.InspectionData[_app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID)];
            // A set ClientSideNodeWithDataID decides the kind; only when it is null is the custom
            // note looked up, by ClientSideCustomNotesWithDataID.
            if (_app.RWContext.ClientSideNodeWithDataID != null)
            {
                _node = _currentInspection.NodesWithData.GetNodeWithDataForClientID(_app.RWContext.ClientSideNodeWithDataID ?? Guid.NewGuid());
            }
            else
            {
                _note = _currentInspection.CustomNotesWithData.GetCustomNoteWithDataForClientID(_app.RWContext.ClientSideCustomNotesWithDataID ?? Guid.NewGuid());
            }
            // No entry was found for the IDs in RWContext, so the screen closes before any method
            // can touch the form.
            if (_node == null && _note == null)
            {
                //Invalid state
                Finish();
                return;
            }

            // Fills the form before the handlers are attached and before any photo flow starts, so
            // a photo result always lands on a populated screen.
            PopulateFields();

            using (var saveButton = FindViewById<Button>(Resource.Id.noteEditSaveButton))
            {
                saveButton.Click += saveButton_Click;
            }
            using (var deleteButton = FindViewById<Button>(Resource.Id.noteEditDeleteButton))
            {
                deleteButton.Click += deleteButton_Click;
            }
            using (var photoButton = FindViewById<Button>(Resource.Id.noteEditPhotoButton))
            {
                photoButton.Click += async (sender, e) => { _photoMode = NewItemAddMode.Photo; await GetPhotoForEditor(false); };
            }
            using (var galleryButton = FindViewById<Button>(Resource.Id.noteEditGalleryButton))
            {
                galleryButton.Click += async (sender, e) => { _photoMode = NewItemAddMode.Gallery; await GetPhotoForEditor(true); };
            }

            // PhotoPlus and GalleryPlus start exactly like Photo and Gallery; the difference only
            // shows in OnActivityResult, which keeps asking for photos.
            if (_photoMode == NewItemAddMode.Photo || _photoMode == NewItemAddMode.PhotoPlus)
            {
                await GetPhotoForEditor(false);
            }
            else if (_photoMode == NewItemAddMode.Gallery || _photoMode == NewItemAddMode.GalleryPlus)
            {
                await GetPhotoForEditor(true);
            }
        }

        protected override void OnDestroy()
        {
            _isBeingDestroyed = true;
            base.OnDestroy();
        }

        /// <summary>
        /// Custom notes are "my items"; FK_CustomNoteID 0 is one the user wrote, with no template
        /// text. Classification 3 holds the recommendations.
        /// </summary>
        EditNoteMode GetEditNoteMode()
        {
            // For example, a node under classification 3 gives EditItemReco. A note whose
            // FK_CustomNoteID is null reads as 0 through GetValueOrDefault, so it gives a blank
            // mode, EditMyItemRecoBlank under classification 3.
            var reco = _app.RWContext.ClassificationID == 3;
            if (_node != null)
            {
                return reco ? EditNoteMode.EditItemReco : EditNoteMode.EditItem;
            }
            if (_note.FK_CustomNoteID.GetValueOrDefault() == 0)
            {
                return reco ? EditNoteMode.EditMyItemRecoBlank : EditNoteMode.EditMyItemBlank;
            }
            return reco ? EditNoteMode.EditMyItemReco : EditNoteMode.EditMyItem;
        }

        void PopulateFields()
        {
            var mode = GetEditNoteMode();
            // True for the three recommendation modes; it decides below whether location, task,
            // timeframe and cost are shown.
            var isReco = mode == EditNoteMode.EditItemReco || mode == EditNoteMode.EditMyItemReco || mode == EditNoteMode.EditMyItemRecoBlank;

            string itemName;
            if (_node != null)
            {
                // A node's name comes from its drop-down item in the categories; when no item
                // matches, the name is empty.
                var dropDownItem = _app.Categories.GetNodeDropDownItemForID(_node.FK_NodeDropDownItemID);
                itemName = dropDownItem != null ? dropDownItem.DisplayText : string.Empty;
                SetFieldText(Resource.Id.noteEditNote, _node.Notes);
                SetFieldText(Resource.Id.noteEditLocation, _node.Location);
                SetFieldText(Resource.Id.noteEditTask, _node.Task);
                SetFieldText(Resource.Id.noteEditTime, _node.Timeframe);
                SetFieldText(Resource.Id.noteEditCost, _node.Cost);
                SetFieldText(Resource.Id.noteEditModelNumber, _node.ModelNumber);
                SetFieldText(Resource.Id.noteEditSerialNumber, _node.SerialNumber);
            }
            else
            {
                // A custom note's name is its template text, which is empty for a note the user
                // wrote.
                itemName = _note.TemplatedNote ?? string.Empty;
                SetFieldText(Resource.Id.noteEditNote, _note.FreeFormNote);
                SetFieldText(Resource.Id.noteEditLocation, _note.Location);
                SetFieldText(Resource.Id.noteEditTask, _note.Task);
                SetFieldText(Resource.Id.noteEditTime, _note.Timeframe);
                SetFieldText(Resource.Id.noteEditCost, _note.Cost);
                SetFieldText(Resource.Id.noteEditModelNumber, _note.ModelNumber);
                SetFieldText(Resource.Id.noteEditSerialNumber, _note.SerialNumber);
                SetFieldText(Resource.Id.noteEditImplications, _note.Implications);
            }

            using (var itemNameText = FindViewById<TextView>(Resource.Id.noteEditItemName))
            {
                itemNameText.SetText(itemName, TextView.BufferType.Normal);
                // The blank modes have no template text, so the name row is hidden rather than
                // shown empty.
                itemNameText.Visibility = (mode == EditNoteMode.EditMyItemBlank || mode == EditNoteMode.EditMyItemRecoBlank) ? ViewStates.Gone : ViewStates.Visible;
            }
            // Location, task, timeframe and cost belong to recommendations; implications only
            // exist on custom notes.
            foreach (var id in new[] { Resource.Id.noteEditLocation, Resource.Id.noteEditTask, Resource.Id.noteEditTime, Resource.Id.noteEditCost })
            {
                using (var field = FindViewById<EditText>(id))
                {
                    field.Visibility = isReco ? ViewStates.Visible : ViewStates.Gone;
                }
            }
            using (var implications = FindViewById<EditText>(Resource.Id.noteEditImplications))
            {
                implications.Visibility = _note != null ? ViewStates.Visible : ViewStates.Gone;
            }
            using (var bottomLine = FindViewById<CheckBox>(Resource.Id.noteEditAddToBottomLine))
            {
                // The checkbox starts from whichever entry is open, and saving reads it back.
                bottomLine.Checked = _node != null ? _node.IsInBottomLine : _note.IsInBottomLine;
            }
            ShowPhotoCount();
        }

        void SetFieldText(int id, string text)
        {
            using (var field = FindViewById<EditText>(id))
            {
                // A null value shows as an empty field, and saving then writes the field's text
                // back in place of the null.
                field.SetText(text ?? string.Empty, TextView.BufferType.Normal);
            }
        }

        string GetFieldText(int id)
        {
            using (var field = FindViewById<EditText>(id))
            {
                return field.Text;
            }
        }

        List<JSONPhoto> GetPhotos()
        {
            // Creates the list on first use and attaches it to the entry, so ShowPhotoCount and
            // OnActivityResult can Count and Add without null checks.
            if (_node != null)
            {
                if (_node.Photos == null)
                    _node.Photos = new List<JSONPhoto>();
                return _node.Photos;
            }
            if (_note.Photos == null)
                _note.Photos = new List<JSONPhoto>();
            return _note.Photos;
        }

        void ShowPhotoCount()
        {
            using (var photoCount = FindViewById<TextView>(Resource.Id.noteEditPhotoCount))
            {
                // For example, a new note shows "(0 photos)", and after one stored photo it shows
                // "(1 photos)".
                photoCount.SetText(string.Format("({0} photos)", GetPhotos().Count), TextView.BufferType.Normal);
            }
        }

        void MarkUnsynced()
        {
            // Clears IsSynced on whichever entry is open. Both saving and storing a photo call
            // this before writing the cache.
            if (_node != null)
                _node.IsSynced = false;
            else
                _note.IsSynced = false;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            //Preventing multiple clicks.
            if (_isBeingDestroyed)
            {
                return;
            }

            // The checkbox is read once, before the branch, so both kinds of entry get the same
            // value.
            bool isInBottomLine;
            using (var bottomLine = FindViewById<CheckBox>(Resource.Id.noteEditAddToBottomLine))
            {
                isInBottomLine = bottomLine.Checked;
            }

            if (_node != null)
            {
                // Every field is read back, including those PopulateFields hid, so a hidden field
                // keeps the value it was filled with.
                _node.Notes = GetFieldText(Resource.Id.noteEditNote);
                _node.Location = GetFieldText(Resource.Id.noteEditLocation);
                _node.Task = GetFieldText(Resource.Id.noteEditTask);
                _node.Timeframe = GetFieldText(Resource.Id.noteEditTime);
                _node.Cost = GetFieldText(Resource.Id.noteEditCost);
                _node.ModelNumber = GetFieldText(Resource.Id.noteEditModelNumber);
                _node.SerialNumber = GetFieldText(Resource.Id.noteEditSerialNumber);
                _node.IsInBottomLine = isInBottomLine;
            }
            else
            {
                _note.FreeFormNote = GetFieldText(Resource.Id.noteEditNote);
                _note.Location = GetFieldText(Resource.Id.noteEditLocation);
                _note.Task = GetFieldText(Resource.Id.noteEditTask);
                _note.Timeframe = GetFieldText(Resource.Id.noteEditTime);
                _note.Cost = GetFieldText(Resource.Id.noteEditCost);
                _note.ModelNumber = GetFieldText(Resource.Id.noteEditModelNumber);
                _note.SerialNumber = GetFieldText(Resource.Id.noteEditSerialNumber);
                _note.Implications = GetFieldText(Resource.Id.noteEditImplications);
                _note.IsInBottomLine = isInBottomLine;
            }
            // The entry is marked unsynced before the cache is written, so the saved copy on disk
            // already carries the flag.
            MarkUnsynced();

            _app.WriteDataCacheToDisk();
            BackToItemList();
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (_isBeingDestroyed)
            {
                return;
            }

            // Nothing is deleted until the Yes button is pressed; the No button does nothing and
            // leaves this screen open.
            var builder = new Android.App.AlertDialog.Builder(this);
            builder.SetMessage(Resource.String.DeleteItemDialogText);
            builder.SetPositiveButton(Resource.String.DeleteItemDialogYesButtonText, delegate
            {
                // Same as the item list's long-press: an entry the server never saw is removed,
                // one it has is marked pending delete until the next sync.
                var currentArea = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);
                // The delete methods return the updated inspection data, which replaces the cache
                // slot at the same index before the cache is written.
                if (_note != null)
                    _app.DataCache.InspectionData[currentArea] = _app.DataCache.InspectionData[currentArea].DeleteCustomNoteWithDataItem(_note.ClientSideCustomNotesWithDataID);
                else
                    _app.DataCache.InspectionData[currentArea] = _app.DataCache.InspectionData[currentArea].DeleteNodeWithDataItem(_node.ClientSideNodeWithDataID);

                _app.WriteDataCacheToDisk();
                Toast.MakeText(this, "Deleted", ToastLength.Short).Show();
                BackToItemList();
            });
            builder.SetNegativeButton(Resource.String.DeleteItemDialogNoButtonText, delegate { });
            builder.Show();
        }

        /// <summary>
        /// The item list may have finished itself when it opened this screen, so a fresh one is
        /// started; ClearTop drops an older one still on the stack.
        /// </summary>
        void BackToItemList()
        {
            // RWContext stops pointing at the entry, so the item list does not start with this
            // entry still selected.
            _app.RWContext.ClientSideCustomNotesWithDataID = null;
            _app.RWContext.ClientSideNodeWithDataID = null;

            var intent = new Intent(this, typeof(RWItemListActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }

        #region Photos

        /// <summary>
        /// Takes a photo with the camera or picks one from the gallery, then opens it in the photo
        /// editor. Leaving the camera or picker without a photo opens nothing.
        /// </summary>
        async Task GetPhotoForEditor(bool fromGallery)
        {
            // Stays null when the device can neither pick nor take a photo, or when camera or
            // storage permission is refused; the method then returns below without opening the
            // editor.
            Plugin.Media.Abstractions.MediaFile file = null;

            if (fromGallery)
            {
                if (CrossMedia.Current.IsPickPhotoSupported)
                {
                    await CrossMedia.Current.Initialize();

                    file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
                    {
                        CompressionQuality = 60
                    });
                }
            }
            else if (CrossMedia.Current.IsCameraAvailable)
            {
                // Both camera and storage are checked, and the user is only asked when at least
                // one of them is not yet granted.
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted || storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The answers replace both statuses, and a photo is taken only if both end up
                    // granted.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);
                    cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                    storageStatus = results[Plugin.Permissions.Abstractions.Permission.Storage];
                }

                if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted && storageStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossMedia.Current.Initialize();

                    // SaveToAlbum also keeps a copy in the device's gallery. Both paths ask the
                    // plugin for the same compression quality of 60.
                    file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions()
                    {
                        SaveToAlbum = true,
                        CompressionQuality = 60
                    });
                }
            }

            // Also stops when the screen was destroyed while the camera or picker was open, so no
            // editor is started for a finished screen.
            if (file == null || _isBeingDestroyed)
                return;

            // The editor gets only the file path; its answer arrives in OnActivityResult under
            // PHOTO_EDITOR_REQUEST.
            var intent = new Intent(this, typeof(PhotoEditorActivity));
            intent.PutExtra("PathToPhoto", file.Path);
            StartActivityForResult(intent, PHOTO_EDITOR_REQUEST);
        }

        /// <summary>
        /// PhotoEditorActivity answers with Result.Canceled whether it saved or not; a saved photo
        /// is told by the "modifiedPhoto" extra.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Returns when another request answers, or when the editor comes back with no intent
            // at all.
            if (requestCode != PHOTO_EDITOR_REQUEST || data == null)
                return;

            var photo = data.GetByteArrayExtra("modifiedPhoto");
            if (photo == null)
                return;

            // One Guid serves as both the photo's key and its file name, for example a key k gives
            // the name "k.jpg". IsDirty marks the photo as new.
            var photoID = Guid.NewGuid();
            GetPhotos().Add(new JSONPhoto()
            {
                PK_InspectionImageID = photoID,
                Photo = photo,
                Caption = string.Empty,
                Filename = photoID.ToString() + ".jpg",
                IsDirty = true
            });
            // The photo is added, the entry is marked, the cache is written and the count is
            // refreshed before the next photo is requested, so the stored photo is on disk before
            // the camera or picker opens again.
            MarkUnsynced();
            _app.WriteDataCacheToDisk();
            ShowPhotoCount();

            // This is the PhotoPlus and GalleryPlus loop: each stored photo asks for another,
            // until GetPhotoForEditor starts no editor or the editor returns without a photo.
            if (_photoMode == NewItemAddMode.PhotoPlus)
            {
                await GetPhotoForEditor(false);
            }
            else if (_photoMode == NewItemAddMode.GalleryPlus)
            {
                await GetPhotoForEditor(true);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Lets the awaited RequestPermissionsAsync in GetPhotoForEditor finish.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // The base handler still runs after the plugin has been given the permission result.
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        #endregion
    }
}
