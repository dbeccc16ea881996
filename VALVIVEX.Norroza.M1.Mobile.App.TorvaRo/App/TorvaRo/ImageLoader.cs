using System;
using System.Threading.Tasks;

using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Java.Lang;
using VALVIVEX.Norroza.M1.Mobile.Common;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Loads user and patient images from the disk cache or the service and shows them in an
    /// ImageView, falling back to a default image.
    /// </summary>
    public static class ImageLoader
    {
        #region Nested classes

        public enum ImageType { User, Patient }

        private class ThreadParam
        {
            public long Id;
            public ImageView View;
            public Activity Context;
            public ImageType Type;
            public Bitmap DefaultBmp;
            public int? TargetWidth;
            public int? TargetHeight;
            public bool Animated;
	        /// <summary>
	        /// Passed on as freeResources to StartCrossfadeTransition.
	        /// </summary>
	        public bool freeMemory;
        }

        #endregion

        /// <summary>
        /// Every LoadImage task, including its service call, runs under this lock, so loads happen
        /// one at a time.
        /// </summary>
        public static object padlock = new object();

        #region neue APIs

        /// <summary>
        /// Startet den Cross Übergang des aktuellen Bildes im View IMAGEVIEW if current image != null, ansonsten erscheint das Bild mit einem fadeIn
        /// Ein gemeinsam genutztes Bild (<paramref name="sharedBitmap"/>, z.B. die Silhouette) wird nicht freigegeben.
        /// </summary>
        public static void StartCrossfadeTransition(Activity context, ImageView view, Drawable end, bool freeResources = false, Bitmap sharedBitmap = null)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (context == null) throw new ArgumentNullException("context");
     
            context.RunOnUiThread(() =>
            {
                // With no current drawable and no end drawable, nothing changes.
                Drawable start = view.Drawable;
				if (start == null)
				{
					if (end != null)
					{
						start = new Android.Graphics.Drawables.ColorDrawable(Color.Transparent);//falls kein Bild vorhanden ist, wird ein transparentes gewählt
					}
					else return;
				}

                BitmapDrawable oldSource = null;
                
                // Reusing a previous transition's last layer as the new start avoids nesting
                // transitions. Its first layer is the older image that can now be released.
                if (start is TransitionDrawable)
                {
                    TransitionDrawable transDrawable = (start as TransitionDrawable);

                    start = transDrawable.GetDrawable(transDrawable.NumberOfLayers - 1);
                    oldSource = transDrawable.GetDrawable(0) as BitmapDrawable;
                }


                try
                {
                    TransitionDrawable crossfader = new TransitionDrawable(new[] { start, end });
                    ImageView.ScaleType type = view.GetScaleType();

                    view.SetImageDrawable(crossfader);
                    view.SetScaleType(ImageView.ScaleType.CenterCrop);
                    crossfader.StartTransition(500);

                    // The shared bitmap is never freed because other views may show it. The 1000
                    // ms delay outlasts the 500 ms fade.
                    if (oldSource != null && freeResources && oldSource.Bitmap != sharedBitmap) // free memory for old
                    {
                        view.PostDelayed(() =>
                            {
                                FreeImageMemory(oldSource.Bitmap);
                            }
                            , 1000);
                    }
                }
				catch (System.Exception) //es fand keine Transition statt sondern ein normales setzen ohne weiteres        
                {
                    // If building the transition fails, the end drawable is set without a fade.
                    view.SetImageDrawable(end);
                }

            });
        }

        /// <summary>
        /// The type name comes first: Patient, 42 with thumbnail gives "patient_small_42". An
        /// unknown type gives "_42".
        /// </summary>
        private static string CreateImageName(ImageType type, long id, bool forThumbnail)
        {
            string name = string.Empty;

            if (type == ImageType.Patient)
                name = "patient";
            else if (type == ImageType.User)
                name = "user";

            if (forThumbnail)
            {
                name += "_small";
            }

            return string.Format("{1}_{0}", id, name);
        }

        public static void FreeImageMemory(Bitmap bmp)
        {
            // A null or already recycled bitmap is ignored, so a second call on the same bitmap
            // does nothing.
            if (bmp == null || bmp.IsRecycled)
                return;

            bmp.Recycle();
            bmp.Dispose();
        }

        /// <summary>
        /// Lädt ein Bild asynchron und zeigt es dann an.
        /// Das Bild wird im Cache gespeichert und beim nächsten Laden aus dem Cache entnommen. So wird ein Laden des Bildes vom Server verhindert.
        /// </summary>
        /// <param name="id">ID des Bildes</param>
        /// <param name="lastUpdate">Zeitstempel, ab wann das gecachte Bild gültig ist. Wenn <c>null</c> übergeben wird, werden die gecachten Daten auf jeden Fall verwendet.</param>
        /// <param name="type">gibt den Typ des Bildes an: ImageLoader.ImageType</param>
        /// <param name="createThumbnail">gibt an, ob ein kleines Bild erzeugt werden soll</param>
        /// <param name="context">gibt den Activity Kontext (Referenz) an</param>
        /// <param name="view">Referenz auf das View, in dem das Bild erscheinen soll, z.B. imageViewUserImage</param>
        /// <param name="defaultImage">Bild, das angezeigt wird, wenn das angeforderte Bild nicht verfügbar ist (können auch die Silhouetten sein)</param>
        /// <param name="targetWidth">Breite, in der das Bild in der View erscheinen soll</param>
        /// <param name="targetHeight">Höhe, in der das Bild im View erscheinen soll</param>
        public static void LoadImage(Activity context, ImageType type, long id, DateTime? lastUpdate,
                                    bool createThumbnail, ImageView view, Bitmap defaultImage,
                                    int? targetWidth = null, int? targetHeight = null, bool animated = true, bool freeResources = false)
        {
            ThreadParam threadParam = new ThreadParam
            {
                Id = id,
                View = view,
                Context = context,
                Type = type,
                DefaultBmp = defaultImage,
                TargetHeight = targetHeight,
                TargetWidth = targetWidth,
                Animated = animated,
		        freeMemory = freeResources
            };
            // The tag records the id last requested for this view. The task checks it, so an older
            // load finishing late does not overwrite a newer image.
            view.Tag = id; // der zuletzt angeforderte Patient gehört zum View

            Task.Factory.StartNew(x =>
            {
                lock (padlock)
                {
                    // 3650 days, ignoring leap days.
                    TimeSpan tenYears = new TimeSpan(365 * 10, 0, 0, 0);    // 10 Jahre

                    string imageName = string.Empty;

                    ThreadParam param = x as ThreadParam;
                    byte[] buffer = null;
                    Bitmap bmp = null;

                    // A 40 dp radius converted to pixels for the round image.
                    float r = DeviceHelper.GetDimension(context, Android.Util.ComplexUnitType.Dip, 40f);

                    //Angefragte größe der Grafik bestimmen
                    int w = param.TargetWidth ?? view.Width;
                    int h = param.TargetHeight ?? view.Height;

                    imageName = CreateImageName(param.Type, param.Id, createThumbnail);
                    
                    // Prüfen, ob ein passendes Bild im Cache liegt, um den Webserviceaufruf zu vermeiden
                    DateTime insertDate;
                    bool imageFromCache = false;
                    // With createThumbnail this reads the stored round PNG, otherwise the raw
                    // download.
                    if (GlobalContext.CurrentContext.PatientImageCache.TryGet(imageName, w, h, out bmp, out insertDate) && bmp != null)
                    {
                        // A null lastUpdate accepts any cached entry. insertDate is local time, so
                        // lastUpdate is compared as local time too.
                        if (lastUpdate == null || insertDate > lastUpdate)
                        {
                            imageFromCache = true;
                        }
                    } 

                    // If a stale cached bitmap was found and the download fails, bmp still holds
                    // that bitmap and it is shown.
                    if (!imageFromCache)
                    {
                        if (param.Type == ImageType.Patient)
                        {
                            var response = ServiceFactory.GetInstance().GetPatientImage(
                                ServiceFactory.GetDataServiceConnection(),
                                GlobalContext.CurrentContext.GetServiceCredentials(), param.Id);

                            // A failed response leaves buffer null, which leads to the default
                            // image.
                            if (!response.ResponseInfo.Failed)
                            {
                                buffer = response.Image;
                            }
                        }
                        else if (param.Type == ImageType.User)
                        {
                            var response = ServiceFactory.GetInstance().GetUserImage(
                                ServiceFactory.GetDataServiceConnection(),
                                GlobalContext.CurrentContext.GetServiceCredentials(), param.Id);

                            if (!response.ResponseInfo.Failed)
                            {
                                buffer = response.Image;
                            }
                        }

                        // Neues Bild aufbereiten und ggf. im Cache speichern
                        if (buffer != null && buffer.Length > 0)
                        {
                            // Errors while storing or decoding are swallowed. bmp keeps whatever
                            // it held, and null leads to the default image.
                            try
                            {
                                // erst Rohdaten speichern
                                imageName = CreateImageName(param.Type, param.Id, false);
                                // The raw data always goes under the non-thumbnail name, and the
                                // round version under the thumbnail name, so one download
                                // refreshes both entries.
                                GlobalContext.CurrentContext.PatientImageCache.AddOrUpdate(imageName, buffer, tenYears);

                                bmp = GraphicsHelper.DecodeRawImage(buffer, w, h);
                                if (bmp != null)
                                {
                                    // The round image is built from the bitmap scaled to w×h, so
                                    // the cached thumbnail's size depends on this call's view
                                    // size.
                                    var roundBitmap = GraphicsHelper.CreateCircleShape(bmp, r, context.Resources.GetColor(Resource.Color.patientportrait_border));
                                    
                                    imageName = CreateImageName(param.Type, param.Id, true);
                                    GlobalContext.CurrentContext.PatientImageCache.AddOrUpdate(imageName, roundBitmap, tenYears);

                                    // With createThumbnail, the round bitmap replaces the decoded
                                    // one, which is freed.
                                    if (createThumbnail)
                                    {
                                        FreeImageMemory(bmp);
                                        bmp = roundBitmap;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Bitmap ggf anzeigen
                    if (bmp != null && param.View.Tag != null && param.View.Tag.ToString().Equals(param.Id.ToString()))
                    {
                        if (param.Animated)
                        {
                            context.RunOnUiThread(() => {
                                // The default bitmap is passed as the shared one so the transition
                                // never frees it.
                                StartCrossfadeTransition(context, param.View, new BitmapDrawable(bmp), param.freeMemory, param.DefaultBmp);
                            });
                        }
                        else
                        {
                            context.RunOnUiThread(() =>
                            {
                                param.View.SetImageDrawable(new BitmapDrawable(bmp));
                            });
                        }
                    }
                    else //Bitmap konnte nicht geladen werden - silhouette einblenden:
                    {
                        context.RunOnUiThread(() => {
                            // Without a default image, the view keeps what it already shows.
                            if (defaultImage != null)
                            {
                                if (param.Animated)
                                {
                                    StartCrossfadeTransition(context, param.View, new BitmapDrawable(param.DefaultBmp), param.freeMemory, param.DefaultBmp);
                                } 
                                else
                                {
                                    param.View.SetImageDrawable(new BitmapDrawable(defaultImage));
                                }
                            }
                        });
                    }
                }
            }, threadParam).ContinueWith(task =>
            {
                // Exceptions escaping the task, such as from the service call, show the default
                // image without animation.
                if (task.IsFaulted && defaultImage != null) //Fehler beim Laden - silhouette einblenden
                    context.RunOnUiThread(() => view.SetImageDrawable(new BitmapDrawable(defaultImage)));
            });
        }

        #endregion
    }
}
