/*
 * Lets the user tap circles onto a photo and hands the annotated photo back to the caller as JPEG
 * bytes. OnCreate loads the photo named in the intent into the image view through the bitmap
 * helpers with 1200 by 1200 limits. It then wires the buttons and the touch handler and restores
 * the last color and size kept in static fields on the application class. Each tap draws a circle
 * straight onto a copy of the displayed bitmap and records its position, scaled for a 640 by 640
 * bound, in _finalCirclePositions. Saving reloads the photo with 640 limits, redraws every
 * recorded circle, places the JPEG in the result intent and finishes. Clearing empties the list
 * and reloads the photo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonForAndroid
{
    /// <summary>
    /// Listing orientation, navigation and screen size changes routes them to
    /// OnConfigurationChanged instead of recreating the activity, which would otherwise throw away
    /// the drawn bitmap and the recorded circle list.
    /// </summary>
    [Activity(Label = "Annotate Photo",
              Theme = "@style/Theme.AppCompat",
              MainLauncher = false,
              ConfigurationChanges = ConfigChanges.Orientation |
                                     ConfigChanges.Navigation |
                                     ConfigChanges.ScreenSize)]
    public class PhotoEditorActivity : GlobalBaseActivity
    {
        /// <summary>
        /// Inspection entry for the application's current inspection ID, looked up in OnCreate.
        /// </summary>
        JSONInspectionData _currentInspection = null;

        /// <summary>
        /// Path taken from the PathToPhoto intent extra; both the on-screen load and the save
        /// reload read the photo from this path.
        /// </summary>
        string _pathToPhoto = string.Empty;
        CircleColor _selectedColor = CircleColor.Red;

        CircleSize _selectedSize = CircleSize.Large;

        /// <summary>
        /// Alpha values on the 0 to 255 scale: the fill is almost see-through and the outline is
        /// mostly opaque, so the circle reads as a ring over the photo.
        /// </summary>
        const int CIRCLEFILLTRANSPARENCY = 15;
        const int CIRCLESTROKETRANSPARENCY = 170;
        /// <summary>
        /// Outline width in pixels before it is multiplied by the circle's ScaleOfOriginal.
        /// </summary>
        const float CIRCLESTROKEWIDTH = 10;
        /// <summary>
        /// Diameters as a percentage of the bitmap's shorter side; GetCircleSize halves them to get
        /// the radius passed to DrawCircle.
        /// </summary>
        const float CIRCLESMALLSIZEDIAMETERASPERCENTAGE = 30;
        const float CIRCLELARGESIZEDIAMETERASPERCENTAGE = 56;

        /// <summary>
        /// Circles placed so far, in save-bitmap coordinates; the save pass replays them in order
        /// and the clear button replaces the list.
        /// </summary>
        List<FinalCircle> _finalCirclePositions = new List<FinalCircle>();
        /// <summary>
        /// Set first in OnDestroy so that a save click arriving during teardown does nothing.
        /// </summary>
        bool _isBeingDestroyed = false;

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// OnCreate returns to Android at the first await. Because the photo load is awaited, the
        /// button and touch handlers and the restored color and size are only applied after the
        /// load finishes.
        /// </summary>
        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LockActivityOrientationToStartup();

            SetContentView(Resource.Layout.annotate_photo_editor);

            // Indexes the data cache by the position of the current inspection ID, the same lookup
            // the node list adapter uses.
            _currentInspection = _app.DataCache.InspectionData[_app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID)];

            _pathToPhoto = Intent.GetStringExtra("PathToPhoto") ?? "what";

            // The image view must hold a BitmapDrawable before the touch handler runs, because
            // that handler casts the view's drawable to read and copy its bitmap.
            await SetPhotoOnImageView();

            using (Button saveToDiskButton = FindViewById<Button>(Resource.Id.saveToDiskButton))
            {
                // Removing the handler before adding it keeps exactly one subscription, even if
                // this runs again for the same view.
                saveToDiskButton.Click -= saveToDiskButton_Click;
                saveToDiskButton.Click += saveToDiskButton_Click;
            }

            using (ImageView imageView = FindViewById<ImageView>(Resource.Id.imageViewPhoto))
            {
                imageView.Touch -= imageView_Touch;
                imageView.Touch += imageView_Touch;
            }

            using (Button colorButton = FindViewById<Button>(Resource.Id.pointerButton))
            {
                colorButton.Click -= colorButton_Click;
                colorButton.Click += colorButton_Click;
            }

            using (Button pointerSizeButton = FindViewById<Button>(Resource.Id.pointerSizeButton))
            {
                pointerSizeButton.Click -= pointerSizeButton_Click;
                pointerSizeButton.Click += pointerSizeButton_Click;
            }

            using (Button clearButton = FindViewById<Button>(Resource.Id.clearButton))
            {
                clearButton.Click -= clearButton_Click;
                clearButton.Click += clearButton_Click;
            }

            //Once loaded, the Photo Editor should default (or cycle through) "pointers"
            //with the previously selected one.  e.g. 'previous' Selected Size = Large, 
            //'previous' Selected Color: Black
            _selectedColor = HorizonForAndroidApp.LastSelectedCircleColor;
            _selectedSize = HorizonForAndroidApp.LastSelectedCircleSize;

            // Going through the setters updates the button captions as well as the fields; a
            // restored value that matches no case leaves the caption as the layout defines it.
            switch (_selectedColor)
            {
                case CircleColor.Red:
                    SetSelectedColor(CircleColor.Red, Resources.GetString(Resource.String.RedCircleColor));
                    break;
                case CircleColor.White:
                    SetSelectedColor(CircleColor.White, Resources.GetString(Resource.String.WhiteCircleColor));
                    break;
            }
            switch (_selectedSize)
            {
                case CircleSize.Small:
                    SetSelectedSize(CircleSize.Small, Resources.GetString(Resource.String.SmallCircleSize));
                    break;
                case CircleSize.Large:
                    SetSelectedSize(CircleSize.Large, Resources.GetString(Resource.String.LargeCircleSize));
                    break;
            }
        }

        public async void clearButton_Click(object sender, System.EventArgs e)
        {
            // A new list forgets every recorded circle, and reloading from disk replaces the
            // drawn-on bitmap with an unmarked one.
            _finalCirclePositions = new List<FinalCircle>();
            await SetPhotoOnImageView();
        }

        private async System.Threading.Tasks.Task SetPhotoOnImageView()
        {
            // Options for the file are read first and passed to the scaled load; the result is
            // then resized against the same 1200 by 1200 limits before it is shown.
            using (var options = await HorizonPhotoBitmapUtils.GetBitmapOptionsOfImageAsync(_pathToPhoto))
            {
                using (var bmp = await HorizonPhotoBitmapUtils.LoadScaledDownPhotoFromPathForDisplayAsync(_pathToPhoto, options, 1200, 1200))
                {
                    using (var resizedBmp = HorizonPhotoBitmapUtils.ResizeImage(bmp, 1200, 1200))
                    {
                        using (ImageView imageView = FindViewById<ImageView>(Resource.Id.imageViewPhoto))
                        {
                            imageView.SetImageBitmap(resizedBmp);
                        }
                    }
                }
            }
        }

        void pointerSizeButton_Click(object sender, EventArgs e)
        {
            ToggleSelectedSize();
        }

        void colorButton_Click(object sender, EventArgs e)
        {
            ToggleSelectedColor();
        }

        /// <summary>
        /// A value other than Red or White falls back to red.
        /// </summary>
        Android.Graphics.Color GetColor(CircleColor color)
        {
            switch (color)
            {
                case CircleColor.Red: return Color.Red;
                case CircleColor.White: return Color.White;
                default: return Color.Red;
            }
        }

        /// <summary>
        /// Example: a 1200 by 900 bitmap gives min 900, so Large returns 56/100/2*900 = 252 and
        /// Small returns 30/100/2*900 = 135 as the radius. Because the radius follows the bitmap's
        /// own size, a circle covers the same share of the photo on the display bitmap and on the
        /// save bitmap. A size matching neither case returns a fixed 50.
        /// </summary>
        float GetCircleSize(CircleSize size, float width, float height)
        {
            float min = width;
            if (height < min)
                min = height;

            switch (size)
            {
                case CircleSize.Small: return (CIRCLESMALLSIZEDIAMETERASPERCENTAGE / 100 / 2) * min;
                case CircleSize.Large: return (CIRCLELARGESIZEDIAMETERASPERCENTAGE / 100 / 2) * min;
                default: return 50;
            }
        }

        /// <summary>
        /// Flips between the two colors. SetSelectedColor also writes the static field, so the next
        /// editor opened starts with this choice.
        /// </summary>
        void ToggleSelectedColor()
        {
            switch (_selectedColor)
            {
                case CircleColor.Red: SetSelectedColor(CircleColor.White, this.Resources.GetString(Resource.String.WhiteCircleColor)); break;
                case CircleColor.White: SetSelectedColor(CircleColor.Red, this.Resources.GetString(Resource.String.RedCircleColor)); break;
            }
        }

        /// <summary>
        /// Updates the field used for new taps, the static value restored by OnCreate, and the
        /// button caption together, keeping the three in step.
        /// </summary>
        void SetSelectedColor(CircleColor color, string text)
        {
            _selectedColor = color;
            HorizonForAndroidApp.LastSelectedCircleColor = color;
            using (Button button = FindViewById<Button>(Resource.Id.pointerButton))
            {
                button.Text = text;
            }
        }

        /// <summary>
        /// Flips between the two sizes. Circles already drawn or recorded keep the size they were
        /// placed with.
        /// </summary>
        void ToggleSelectedSize()
        {
            switch (_selectedSize)
            {
                case CircleSize.Small: SetSelectedSize(CircleSize.Large, this.Resources.GetString(Resource.String.LargeCircleSize)); break;
                case CircleSize.Large: SetSelectedSize(CircleSize.Small, this.Resources.GetString(Resource.String.SmallCircleSize)); break;
            }
        }

        /// <summary>
        /// Same pattern as SetSelectedColor: field, static value and button caption are updated
        /// together.
        /// </summary>
        void SetSelectedSize(CircleSize size, string text)
        {
            _selectedSize = size;
            HorizonForAndroidApp.LastSelectedCircleSize = size;
            using (Button button = FindViewById<Button>(Resource.Id.pointerSizeButton))
            {
                button.Text = text;
            }
        }

        /// <summary>
        /// Only the initial press of a gesture is handled, so move and release events do not add
        /// extra circles.
        /// </summary>
        void imageView_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action != MotionEventActions.Down)
                return;

            float x = e.Event.GetX();
            float y = e.Event.GetY();
            using (ImageView imageView = FindViewById<ImageView>(Resource.Id.imageViewPhoto))
            {
                // Canvas needs a mutable bitmap, so drawing happens on a mutable copy of the
                // displayed bitmap, and that copy then replaces it in the view.
                using (Bitmap srcBitmap = ((BitmapDrawable)imageView.Drawable).Bitmap.Copy(((BitmapDrawable)imageView.Drawable).Bitmap.GetConfig(), true))
                {
                    using (RectF rect = new RectF())
                    {
                        // The bitmap's intrinsic bounds are mapped through the view's image matrix
                        // to get the width and height the photo is drawn at on screen.
                        rect.Right = imageView.Drawable.IntrinsicWidth;
                        rect.Bottom = imageView.Drawable.IntrinsicHeight;

                        using (var matrix = imageView.ImageMatrix)
                        {
                            matrix.MapRect(rect);

                            float widthOffset = rect.Width();
                            float heightOffset = rect.Height();

                            using (Canvas canvas = new Canvas(srcBitmap))
                            {
                                float xCenterOffset = 0;
                                float yCenterOffset = 0;
                                // The photo is taken to be centred, so half the unused view width
                                // is removed from the tap. Example: in a 1080-wide view showing
                                // the photo 810 wide, the offset is (1080-810)/2 = 135, and a tap
                                // at x 500 becomes 365 within the photo.
                                if (imageView.Width - widthOffset == 0)
                                {
                                    xCenterOffset = 0;
                                }
                                else
                                {
                                    xCenterOffset = (imageView.Width - widthOffset) / 2;
                                }

                                if (imageView.Height - heightOffset == 0)
                                {
                                        yCenterOffset = 0;
                                }
                                else
                                {
                                    yCenterOffset = (imageView.Height - heightOffset) / 2;
                                }

                                // Converts the tap from on-screen photo coordinates into pixels of
                                // the bitmap being drawn on; the returned color and size are the
                                // current selections.
                                FinalCircle transposedCircle = GetTransposedPositionForCircle((int)widthOffset,
                                                                                    (int)heightOffset,
                                                                                    canvas.Width,
                                                                                    canvas.Height,
                                                                                    (int)x - (int)xCenterOffset,
                                                                                    (int)y - (int)yCenterOffset,
                                                                                    _selectedColor,
                                                                                    _selectedSize);

                                // Ratio returned by the helper for fitting this bitmap into a 640
                                // by 640 bound. The recorded circle stores bitmap coordinates
                                // multiplied by it, so the save pass can place it on the
                                // 640-limited reload.
                                float shrunkToScaleRatio = HorizonPhotoBitmapUtils.GetConstrainedImageShrunkRatio(canvas.Width, canvas.Height, 640, 640);

                                FinalCircle finalCircle = new FinalCircle
                                {
                                    ScaleOfOriginal = shrunkToScaleRatio,
                                    Color = _selectedColor,
                                    Size = _selectedSize,
                                    X = (int)(transposedCircle.X * shrunkToScaleRatio),
                                    Y = (int)(transposedCircle.Y * shrunkToScaleRatio),
                                };

                                //only add a circle if it's not an exact duplicate
                                if (!_finalCirclePositions.Contains(finalCircle))
                                {
                                    _finalCirclePositions.Add(finalCircle);
                                }

                                // The radius is computed from the drawn bitmap's size; the save
                                // pass recomputes it from its own bitmap instead of storing it.
                                float circleSize = GetCircleSize(_selectedSize, canvas.Width, canvas.Height);
                                Android.Graphics.Color fillColor = GetColor(_selectedColor);
                                // Alpha is set on a copy of the color value, so GetColor keeps
                                // returning the opaque color for the outline below.
                                fillColor.A = CIRCLEFILLTRANSPARENCY;

                                using (Paint fillPaint = new Paint
                                {
                                    AntiAlias = true,
                                    Color = fillColor
                                })
                                {
                                    // Fill and outline share the same center and radius; the fill
                                    // paint uses the default fill style.
                                    canvas.DrawCircle((float)transposedCircle.X, (float)transposedCircle.Y, circleSize, fillPaint);

                                        Android.Graphics.Color strokeColor = GetColor(_selectedColor);
                                        strokeColor.A = CIRCLESTROKETRANSPARENCY;

                                        Paint strokePaint = new Paint() { AntiAlias = true, Color = strokeColor };
                                        strokePaint.SetStyle(Paint.Style.Stroke);
                                        // The outline width scales with ScaleOfOriginal, the
                                        // display-to-bitmap ratio, so on screen it appears at
                                        // about the constant's width whatever the bitmap size.
                                        strokePaint.StrokeWidth = CIRCLESTROKEWIDTH * transposedCircle.ScaleOfOriginal;

                                        canvas.DrawCircle((float)transposedCircle.X, (float)transposedCircle.Y, circleSize, strokePaint);

                                }
                            }

                            //To optimize memory, recycle the recursive images.  Otherwise, memory gets
                            //used more and more, because our application can produce multiple, large files
                            //The URI and Sync approach is that we are going to cancel this dialog box, and 
                            //throw away this image (causing it to get reloaded in the parent).
                            ((BitmapDrawable)imageView.Drawable).Bitmap.Recycle();  
                            // The previous bitmap's pixel memory is freed right away, and the view
                            // is emptied before it receives the copy that carries every circle
                            // drawn so far.
                            imageView.SetImageBitmap(null);
                            imageView.SetImageDrawable(null);

                            //Now set the final image we draw on top of
                            imageView.SetImageBitmap(srcBitmap);
                            // Invalidate asks the view to redraw with the new bitmap.
                            imageView.Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches every handler attached in OnCreate before calling the base method; the flag is
        /// set first so that saveToDiskButton_Click sees it.
        /// </summary>
        protected override void OnDestroy()
        {
            _isBeingDestroyed = true;
            using (Button colorButton = FindViewById<Button>(Resource.Id.pointerButton))
            {
                colorButton.Click -= colorButton_Click;
            }

            using (Button pointerSizeButton = FindViewById<Button>(Resource.Id.pointerSizeButton))
            {
                pointerSizeButton.Click -= pointerSizeButton_Click;
            }

            using (Button saveToDiskButton = FindViewById<Button>(Resource.Id.saveToDiskButton))
            {
                saveToDiskButton.Click -= saveToDiskButton_Click;
            }

            using (ImageView imageView = FindViewById<ImageView>(Resource.Id.imageViewPhoto))
            {
                imageView.Touch -= imageView_Touch;
            }

            using (Button clearButton = FindViewById<Button>(Resource.Id.clearButton))
            {
                clearButton.Click -= clearButton_Click;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Builds the final image from the photo file, not from the on-screen bitmap. The photo is
        /// reloaded with 640 by 640 limits, and each recorded circle is drawn at its stored
        /// position with a radius worked out from this bitmap. The JPEG at quality 80 goes into the
        /// result intent under modifiedPhoto with result code Canceled, so a caller that checks
        /// only for OK will not take it.
        /// </summary>
        private async System.Threading.Tasks.Task SaveWithCircleRewriteToScaledBitmap()
        {
            using (var options = await HorizonPhotoBitmapUtils.GetBitmapOptionsOfImageAsync(_pathToPhoto))
            {
                var bmp = await HorizonPhotoBitmapUtils.LoadScaledDownPhotoFromPathForDisplayAsync(_pathToPhoto, options, 640, 640);

                // The loaded bitmap is copied as mutable before resizing; the Canvas below draws
                // on the resized result.
                using (var resizedBmp = HorizonPhotoBitmapUtils.ResizeImage(bmp.Copy(bmp.GetConfig(), true), 640, 640))
                {
                    using (Android.Graphics.Canvas canvas = new Android.Graphics.Canvas(resizedBmp))
                    {
                        foreach (var circle in _finalCirclePositions)
                        {
                            Android.Graphics.Color fillColor = GetColor(circle.Color);
                            fillColor.A = CIRCLEFILLTRANSPARENCY;

                            using (Paint fillPaint = new Paint
                            {
                                AntiAlias = true,
                                Color = fillColor
                            })
                            {
                                float circleSize = GetCircleSize(circle.Size, resizedBmp.Width, resizedBmp.Height);

                                // Stored X and Y are already in save-bitmap pixels, set by the
                                // touch handler through shrunkToScaleRatio.
                                canvas.DrawCircle((float)circle.X, (float)circle.Y, circleSize, fillPaint);

                                Android.Graphics.Color strokeColor = GetColor(circle.Color);
                                // The outline alpha here is 220, not the 170 used while editing,
                                // so saved outlines come out more opaque than they look on screen.
                                strokeColor.A = 220;

                                Paint strokePaint = new Paint() { AntiAlias = true, Color = strokeColor };
                                strokePaint.SetStyle(Paint.Style.Stroke);
                                // ScaleOfOriginal here is the 640 shrink ratio from the touch
                                // handler, so the saved outline narrows along with the smaller
                                // bitmap.
                                strokePaint.StrokeWidth = CIRCLESTROKEWIDTH * circle.ScaleOfOriginal;

                                canvas.DrawCircle((float)circle.X, (float)circle.Y, circleSize, strokePaint);
                            }
                        }

                        using (MemoryStream stream = new MemoryStream())
                        {
                            resizedBmp.Compress(Bitmap.CompressFormat.Jpeg, 80, stream);

                            Intent intent = new Intent(this, typeof(RWNoteEditActivity));

                            intent.PutExtra("modifiedPhoto", stream.ToArray());
                            // The result is attached before Finish, which saveToDiskButton_Click
                            // calls once this method completes.
                            SetResult(Result.Canceled, intent);

                            stream.Close();
                            stream.Dispose();

                            resizedBmp.Recycle();
                            resizedBmp.Dispose();
                        }

                        canvas.Dispose();
                    }

                    // The loaded bitmap is not in a using block, so it is recycled and disposed
                    // explicitly here.
                    bmp.Recycle();
                    bmp.Dispose();

                    return;
                }
            }
        }

        /// <summary>
        /// Does nothing once destruction has started. Otherwise Finish runs only after the save
        /// completes and the result has been set, so the caller receives the image as this activity
        /// closes.
        /// </summary>
        protected async void saveToDiskButton_Click(object sender, System.EventArgs e)
        {
            if (_isBeingDestroyed)
                return;

            await SaveWithCircleRewriteToScaledBitmap();
            this.Finish();
        }

        /// <summary>
        /// The circles to draw are positioned with the notion that the Photo takes up the WHOLE
        /// ImageView's width and height.  But in this Photo Editor, the photo scales down from its original
        /// size, and may not take up the entire ImageView's width nor height.
        /// </summary>
        /// <param name="sourceWidth">the width of the photo as displayed in the ImageView</param>
        /// <param name="sourceHeight">the height of the photo as displayed in the ImageView.  These values are known because in
        /// the OnTouch() method, when we convert from percentage to pixel value, we have to take into consideration 
        /// the imageView.Matrix</param>
        /// <param name="maxWidth">the Width of the bitmap being drawn on</param>
        /// <param name="maxHeight">The Height of the bitmap being drawn on</param>
        /// <param name="currentXcenter">the X position within the displayed photo</param>
        /// <param name="currentYcenter">the Y position within the displayed photo</param>
        FinalCircle GetTransposedPositionForCircle(int sourceWidth, int sourceHeight,
                                                   int maxWidth, int maxHeight,
                                                   int currentXcenter,
                                                   int currentYcenter,
                                                   CircleColor circleColor,
                                                   CircleSize circleSize)
        {
            // Without a positive width and height the unscaled sizes are kept; a zero height with
            // a positive width then gives a ratio of 1.
            int finalHeight = sourceHeight;
            int finalWidth = sourceWidth;
            //Should never happen for this particular app, but writing globally safe algorithm
            if ((sourceWidth > 0) && (sourceHeight > 0))
            {
                // First the height is scaled to maxHeight, then both sides are rescaled so the
                // width equals maxWidth, which leaves finalWidth at about maxWidth. Example:
                // displayed 800 by 600 and bitmap 1200 by 1200 give ratio 2 (1600 by 1200), then
                // 0.75 (1200 by 900).
                float ratio = 0;
                ratio = (float)maxHeight / (float)sourceHeight;
                finalHeight = (int)(ratio * sourceHeight);
                finalWidth = (int)(ratio * sourceWidth);

                ratio = (float)maxWidth / (float)finalWidth;
                finalWidth = (int)(ratio * finalWidth);
                finalHeight = (int)(ratio * finalHeight);
            }

            // The width ratio is applied to both axes. Example: displayed 800 by 600 and bitmap
            // 1200 by 900 give 1200/800 = 1.5, so a tap at (400, 300) maps to (600, 450).
            // Math.Round with 0 digits rounds halves to the even neighbour, so 2.5 becomes 2.
            float shrunkToScaleRatio = (float)finalWidth / (float)sourceWidth;
            int newXCenter = (int)System.Math.Round((double)(currentXcenter * shrunkToScaleRatio), 0);
            int newYCenter = (int)System.Math.Round((double)(currentYcenter * shrunkToScaleRatio), 0);

            return new FinalCircle
            {
                Color = circleColor,
                Size = circleSize,
                X = newXCenter,
                Y = newYCenter,
                ScaleOfOriginal = shrunkToScaleRatio
            };
        }
    }
}
