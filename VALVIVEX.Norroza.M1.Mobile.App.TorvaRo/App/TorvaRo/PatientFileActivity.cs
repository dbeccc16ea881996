/*
 * Shows a patient's file entries for a date range and lets the user add, edit, view or delete
 * entries. NavigateTo packs the range and ids into intent extras, and OnCreate reads them into a
 * PatientFileViewModel, wires its events and looks up the views. Loading happens in OnResume on
 * every resume, and the view model's started and completed events switch the info pane, progress
 * dialog and list adapter. The floating button and bottom toolbar take turns on screen: the
 * toolbar opens the list of entry types or starts the camera, and a captured photo is compressed
 * and handed to PatientFileEntryActivity. A long press on an entry records it as the view model's
 * SelectedEntry, which the context menu actions then use.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;
using Java.IO;
using System;
using System.Linq;
using Uri = Android.Net.Uri;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Aktivität zum Anzeigen der Gesundheitsakte
    /// </summary>
    [Activity(Label = "PatientFile", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ParentActivity = typeof(MainActivity), Theme = "@style/AppTheme", Icon = "@drawable/Icon")]
    public class PatientFileActivity : ActivityBase
    {
        #region Fields

        /// <summary>
        /// Both range ends default to today's date, so a failed parse in OnCreate still leaves a
        /// one-day range.
        /// </summary>
        private DateTime from = GlobalContext.CurrentContext.Now.Date;
        private DateTime to = GlobalContext.CurrentContext.Now.Date;
        private long patientId;
        private long practiceId;
        private long configurationId;
        private ListView patientFileList;
        private ListView patientFileTypeList;
        /// <summary>
        /// Type name used for Up and Back navigation; GetParentActivityIntent falls back to
        /// MainActivity when Type.GetType cannot resolve it.
        /// </summary>
        private string parent = "MainActivity";
        private CardView cardViewTypes;
        private PatientFileViewModel viewModel;

        protected TextView textViewInfo;
        protected View infoPane;
        /// <summary>
        /// True when the caller reports that it just created an entry; OnCreate then sets the
        /// reloadPatientFile preference.
        /// </summary>
        private bool newEntryAdded = false;

        private Android.Support.V7.Widget.Toolbar bottomToolBar;
        private Android.Support.Design.Widget.FloatingActionButton buttonAddMedicalData;

        float buttonRotationValue = 135;

        #endregion

        #region Static Methods

        /// <summary>
        /// Navigiert zur Aktivität
        /// </summary>
        /// <param name="context">Kontext, von dem aus navigiert werden soll</param>
        /// <param name="parentType">Elterntyp der Aktivität</param>
        public static void NavigateTo(Context context, bool newEntryAdded, long patientId, long practiceId, long configurationId, DateTime effectiveDate, Type parentType)
        {
            // Both ends of the range get the same date in round-trip "O" format, so the activity
            // opens on a single day that OnCreate can parse back without loss.
            var intent = new Intent(context, typeof(PatientFileActivity));
            // FullName is namespace-qualified, which Type.GetType in GetParentActivityIntent can
            // resolve for types in this assembly.
            intent.PutExtra("parent", parentType.FullName);
            intent.PutExtra("newEntryAdded", newEntryAdded);
            intent.PutExtra("patientId", patientId);
            intent.PutExtra("practiceId", practiceId);
            intent.PutExtra("configurationId", configurationId);
            intent.PutExtra("from", effectiveDate.ToString("O"));
            intent.PutExtra("to", effectiveDate.ToString("O"));

            context.StartActivity(intent);
        }

        /// <summary>
        /// Starts the activity without extras, so OnCreate uses today's date, zero ids and
        /// MainActivity as the parent.
        /// </summary>
        public static void NavigateTo(Context context)
        {
            var intent = new Intent(context, typeof(PatientFileActivity));
            context.StartActivity(intent);
        }

        #endregion

        #region Method Overrides

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The view model must exist before the extras are applied and before any event handler
            // or OnResume refers to it.
            viewModel = new PatientFileViewModel();

            newEntryAdded = Intent.GetBooleanExtra("newEntryAdded", false);
            // A missing "parent" extra keeps the field's default.
            parent = Intent.GetStringExtra("parent") ?? parent;
            patientId = Intent.GetLongExtra("patientId", 0);
            practiceId = Intent.GetLongExtra("practiceId", 0);
            configurationId = Intent.GetLongExtra("configurationId", 0);

            // Both dates come in as strings and are parsed with DateTime.TryParse; a missing extra
            // gives null, which fails the parse.
            string fromString = this.Intent.GetStringExtra("from");
            string toString = this.Intent.GetStringExtra("to");

            // Prüfen, ob ein Start- bzw. Zieldatum übergeben wurde
            if (DateTime.TryParse(fromString, out from))
            {
                // A valid start with a missing or unreadable end gives a one-day range, for
                // example start and end both set to the parsed start.
                if (!DateTime.TryParse(toString, out to))
                {
                    to = from;
                }
            }
            else
            {
                // TryParse has set from to DateTime.MinValue on failure, so it is reset to today;
                // to keeps whatever value it already holds.
                from = GlobalContext.CurrentContext.Now.Date;
            }


            // Sicherstellen, dass das Zieldatum nicht vor dem Startdatum liegt
            if (from > to)
            {
                // Clamps an inverted range to one day: a start three days after the end moves the
                // end up to the start.
                to = from;
            }


            // Initialize runs before From, To and PracticeId are set, and all of these come before
            // OnResume calls LoadPatientFile.
            viewModel.Initialize(ServiceFactory.GetDataServiceConnection(), ServiceFactory.GetInstance(), GlobalContext.CurrentContext);
            viewModel.From = from;
            viewModel.To = to;
            viewModel.PracticeId = practiceId;
            


            // These handlers can run off the UI thread, so each one that touches views goes
            // through RunOnUiThread or SetInfoText.
            viewModel.PatientFileLoadingCompleted += ViewModel_PatientFileLoadingCompleted;
            viewModel.PatientFileLoadingStarted += ViewModel_PatientFileLoadingStarted;
            viewModel.PatientFileEntryDeleteStarted += ViewModel_PatientFileEntryDeleteStarted;
            viewModel.PatientFileEntryDeleteCompleted += ViewModel_PatientFileEntryDeleteCompleted;


            // The title shows the effective range, formatted as short dates from from to to.
            SupportActionBar.Title = Formatter.FormatTimeSpan(DateTimeFormat.ShortDate, from, to);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.fragment_patient_file);
            patientFileList = FindViewById<ListView>(Resource.Id.patient_file_fragment_list);
            patientFileTypeList = FindViewById<ListView>(Resource.Id.patient_file_fragment_types_list);
            cardViewTypes = FindViewById<CardView>(Resource.Id.patient_file_fragment_card_view_types);


            // Registering the list makes a long press call OnCreateContextMenu, which selects the
            // pressed entry.
            if (patientFileList != null)
            {
                RegisterForContextMenu(patientFileList);
            }

            if (patientFileTypeList != null)
            {
                // The type list is bound once to the view model's UseablePatientFileTypes and sits
                // inside cardViewTypes, which the toolbar's attributes action opens.
                patientFileTypeList.Adapter = new PatientFileTypeListViewAdapter(this, viewModel.UseablePatientFileTypes, false, false);
                patientFileTypeList.ItemClick += PatientFileTypeList_ItemClick;
            }

            buttonAddMedicalData = FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.patient_file_fragment_floating_action_button);
            if (buttonAddMedicalData != null)
            {
                // The button starts hidden; ShowFAB2 below reveals it only when the documentation
                // module is activated.
                buttonAddMedicalData.Visibility = ViewStates.Gone;


                buttonAddMedicalData.Click += ButtonAddMedicalData_Click;
            }

            bottomToolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.bottom_tool_bar);
            if (bottomToolBar != null)
            {
                // The toolbar starts hidden and is only opened from the floating button's click
                // handler.
                bottomToolBar.Visibility = ViewStates.Gone;

                bottomToolBar.InflateMenu(Resource.Menu.patient_file_fragment_menu);
                bottomToolBar.MenuItemClick += BottomToolBar_MenuItemClick;
            }


            infoPane = FindViewById<View>(Resource.Id.patient_file_fragment_layout_info);
            textViewInfo = FindViewById<TextView>(Resource.Id.patient_file_fragment_text_view_info);

            
            
            // Hides the info pane until loading starts.
            SetInfoText(false, null);

            ShowFAB2();

            if(newEntryAdded)
            {
                // Flags through the shared preferences that the patient file needs reloading after
                // the caller added an entry.
                GlobalContext.CurrentContext.SetPreference(this, "reloadPatientFile", true);
            }
        }

        /// <summary>
        /// Runs after viewModel.DeleteSelectedEntry finishes; it dismisses the dialog opened by
        /// ViewModel_PatientFileEntryDeleteStarted before it checks the result.
        /// </summary>
        private void ViewModel_PatientFileEntryDeleteCompleted(object sender, AsyncOperationEventArgs e)
        {
            if (progressDlg != null)
            {
                progressDlg.Dismiss();
                // Clearing the reference lets the next delete open a fresh dialog.
                progressDlg = null;
            }


            if (!e.Failed)
            {
                RunOnUiThread(() =>
                {
                    // On success the existing adapter is given the view model's updated entries
                    // instead of a new adapter being built.
                    var adapter = (PatientFileListViewAdapter)patientFileList.Adapter;
                    adapter.Items = viewModel.PatientFileEntries;
                    adapter.NotifyDataSetChanged();
                    // Marks the patient file for reloading because its contents changed.
                    GlobalContext.CurrentContext.SetPreference(this, "reloadPatientFile", true);
                });
            }
            else
            {
                // A failed delete leaves the list as it was and passes the response to
                // HandleResponseError.
                HandleResponseError(e.Response);
            }
        }

        VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools.ProgressDialog progressDlg;
        private void ViewModel_PatientFileEntryDeleteStarted(object sender, EventArgs e)
        {
            // The null check keeps repeated start events from stacking dialogs; the completed
            // handler resets the field.
            if (progressDlg == null)
            {
                progressDlg = Control.ShowProgress(FragmentManager, Resource.Drawable.info, Resources.GetString(Resource.String.language_processing), Resources.GetString(Resource.String.language_patient_file_entry_delete_wait));
            }
        }

        /// <summary>
        /// Toggles between the floating button and the bottom toolbar, using the toolbar's
        /// visibility as the current state.
        /// </summary>
        private void ButtonAddMedicalData_Click(object sender, EventArgs e)
        {
            // Wenn die Buttons sichtbar sind, ausblenden, ansonsten anzeigen
            if (bottomToolBar.Visibility == ViewStates.Visible)
            {
                CloseBottomToolBar();
            }
            else
            {
                OpenBottomToolBar();
            }
        }

        private void BottomToolBar_MenuItemClick(object sender, Android.Support.V7.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                // Opens the card with the entry types; a click on a type there leads to
                // PatientFileEntryActivity.
                case Resource.Id.action_medical_attributes:
                    OpenCardView();
                    break;

                case Resource.Id.action_add_image:
                    CloseBottomToolBar();
                    // Camera capture goes ahead only if some app can handle ActionImageCapture;
                    // otherwise the click does nothing beyond closing the toolbar.
                    var takePhoto = new Intent(MediaStore.ActionImageCapture);
                    if (takePhoto.ResolveActivity(PackageManager) != null)
                    {
                        Uri imageUri;

                        try
                        {
                            // Photos are written to an "images" folder under the app's internal
                            // files directory, created on first use.
                            var imagesDirectory = new Java.IO.File(FilesDir, "images");
                            if (!imagesDirectory.Exists())
                            {
                                imagesDirectory.Mkdirs();
                            }

                            // A GUID name keeps each capture apart; the path is kept in imageFile
                            // for OnActivityResult.
                            imageFile = new Java.IO.File(imagesDirectory, Guid.NewGuid().ToString() + ".dat");
                        }
                        catch (Exception exc)
                        {
                            throw exc;
                        }
                        finally
                        {
                            // Removes any file already at that path, so the camera writes its
                            // output to an empty location.
                            if (imageFile != null && imageFile.Exists())
                            {
                                imageFile.Delete();
                            }
                        }

                        // The FileProvider authority is the package name plus ".provider" and must
                        // match the provider declared for this app; the camera app receives a
                        // content URI, not a file path.
                        imageUri = FileProvider.GetUriForFile(this, this.PackageName + ".provider", imageFile);
                        // The read and write grants let the camera app write to that URI.
                        takePhoto.AddFlags(ActivityFlags.GrantReadUriPermission);
                        takePhoto.AddFlags(ActivityFlags.GrantWriteUriPermission);
                        takePhoto.PutExtra(MediaStore.ExtraOutput, imageUri);

                        // The request code tells OnActivityResult that the result belongs to the
                        // photo capture.
                        StartActivityForResult(takePhoto, GlobalContext.REQUEST_CODE_PATIENT_FILE_IMAGE);
                    }
                    break;

                default:
                    CloseBottomToolBar();
                    break;
            }
        }

        /// <summary>
        /// Shared between the capture start in BottomToolBar_MenuItemClick and OnActivityResult; if
        /// it is null when the result arrives, nothing is done with the photo.
        /// </summary>
        private Java.IO.File imageFile;

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            bool hasErrorOccured = false;


            // Any result other than Ok, such as the user cancelling the camera, counts as an error
            // and deletes the partly written photo file.
            if (resultCode != Result.Ok)
            {
                hasErrorOccured = true;
            }

            if (hasErrorOccured)
            {
                if (imageFile != null && imageFile.Exists())
                {
                    imageFile.Delete();
                }

                return;
            }

            if (requestCode == GlobalContext.REQUEST_CODE_PATIENT_FILE_IMAGE && resultCode == Result.Ok)
            {
                //Try to get the image from the file returned from ActionImageCapture
                var file = imageFile;

                if (file != null && file.Exists())
                {
                    try
                    {
                        // Re-encodes the captured photo as JPEG at quality 10 before handing its
                        // bytes to PatientFileEntryActivity with the view model's current time.
                        byte[] imageData = GraphicsHelper.DecodeImageFromFileAsJpgWithQuality(file.AbsolutePath, 10);

                        PatientFileEntryActivity.NavigateTo(this, viewModel.Context.Now, "image/jpg", "image.jpg", imageData);
                    }                  
                    catch
                    {
                        throw;

                    }
                    finally
                    {
                        // The temporary file is deleted whether or not decoding succeeds, and a
                        // garbage collection is forced after the large image buffer.
                        file.Delete();
                        System.GC.Collect();
                    }
                }
            }
        }

        /// <summary>
        /// Can be called from any thread, because the view changes run through RunOnUiThread; it
        /// does nothing if the layout has no info pane or text view.
        /// </summary>
        protected void SetInfoText(bool visible, string text)
        {
            if (infoPane != null && textViewInfo != null)
            {
                RunOnUiThread(() =>
                {
                    textViewInfo.Text = text;

                    if (visible)
                    {
                        infoPane.Visibility = ViewStates.Visible;
                        var inAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Android.Resource.Animation.FadeIn);
                        infoPane.StartAnimation(inAnimation);
                    }
                    else
                    {
                        // The fade-out starts, then the pane is set to Gone straight away.
                        var outAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Android.Resource.Animation.FadeOut);
                        infoPane.StartAnimation(outAnimation);
                        infoPane.Visibility = ViewStates.Gone;
                    }
                });
            }
        }

        private void CloseCardView()
        {
            Control.CloseViewAnimated(cardViewTypes);
        }

        private void OpenCardView()
        {
            Control.OpenViewAnimated(cardViewTypes);
        }

        /// <summary>
        /// Closes the type card first, then shows the floating button again once the toolbar's
        /// close animation has finished, so the two never show at the same time.
        /// </summary>
        private void CloseBottomToolBar()
        {
            if (cardViewTypes.Visibility == ViewStates.Visible)
            {
                CloseCardView();
            }

            Control.CloseViewAnimated(bottomToolBar, (sender, args) =>
            {
                Control.OpenViewAnimated(buttonAddMedicalData);
            });
        }

        private void OpenBottomToolBar()
        {
            // The button is hidden and the toolbar opened in one step.
            Control.CloseViewAnimated(buttonAddMedicalData, (sender, args) =>
            {
            });
            Control.OpenViewAnimated(bottomToolBar);
        }

        /// <summary>
        /// Blendet den floating action button ein.
        /// </summary>
        private void ShowFAB2()
        {
            // Without an activated documentation module the button stays Gone, so the toolbar and
            // its add actions cannot be reached.
            if (GlobalContext.CurrentContext.GetActivationState(ApplicationModule.Documentation) != ClientModel.ActivationState.Activated)
            {
                return;
            }

            Control.OpenViewAnimated(buttonAddMedicalData);
        }

        /// <summary>
        /// Blendet den floating action button aus.
        /// </summary>
        private void HideFAB2()
        {
            // Closing an open toolbar first also closes the type card and would show the button
            // again, before the button itself is closed.
            if (bottomToolBar.Visibility == ViewStates.Visible)
            {
                CloseBottomToolBar();
            }

            Control.CloseViewAnimated(buttonAddMedicalData);
        }

        /// <summary>
        /// Behandlung der Aktion zum Wechseln der Aktivität
        /// </summary>
        private void PatientFileTypeList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The clicked position indexes the adapter bound in OnCreate.
            var adapter = patientFileTypeList.Adapter as PatientFileTypeListViewAdapter;
            var patientFileType = adapter[e.Position];

            if (cardViewTypes.Visibility == ViewStates.Visible)
            {
                CloseCardView();
            }

            if (patientFileType != null)
            {
                // A type starts an entry on the range's end date; a null type starts
                // PatientFileEntryActivity without arguments.
                PatientFileEntryActivity.NavigateTo(this, viewModel.To, patientFileType);
            }
            else
            {
                PatientFileEntryActivity.NavigateTo(this);
            }
        }

        /// <summary>
        /// Behandlung der Aktion zum Hinzufügen von Gesundheitsdaten
        /// </summary>
        private void FloatingButton_Click(object sender, EventArgs e)
        {
            // Toggles the type card based on its current visibility.
            if (cardViewTypes.Visibility == ViewStates.Visible)
            {
                CloseCardView();
            }
            else
            {
                OpenCardView();
            }
        }

        /// <summary>
        /// Setzt den Wert für die Zurück-Navigation nach Oben.
        /// </summary>
        public override Intent ParentActivityIntent
        {
            get
            {
                return GetParentActivityIntent();
            }
        }

        /// <summary>
        /// Setzt den Wert für die Zurück-Navigation nach Oben.
        /// </summary>
        public override Intent SupportParentActivityIntent
        {
            get
            {
                return GetParentActivityIntent();
            }
        }

        /// <summary>
        /// Both parent intent properties use this, so Up and Back return to the type named in the
        /// "parent" extra.
        /// </summary>
        private Intent GetParentActivityIntent()
        {
            var type = Type.GetType(parent);
            if (type != null)
            {
                return new Intent(this, type);
            }
            else
            {
                return new Intent(this, typeof(MainActivity));
            }
        }

        /// <summary>
        /// Behandlung der Aktion zum Wechseln zur vorherigen Aktivität
        /// </summary>
        public override void OnBackPressed()
        {
            // Back behaves like Up: it navigates to ParentActivityIntent in the same task instead
            // of just finishing.
            NavUtils.NavigateUpFromSameTask(this);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Reloading on every resume refreshes the list when the user returns from adding or
            // editing an entry.
            viewModel.LoadPatientFile();
        }

        private void ViewModel_PatientFileLoadingStarted(object sender, EventArgs e)
        {
            SetInfoText(true, Resources.GetString(Resource.String.language_load_patient_file));
        }

        /// <summary>
        /// Does not check for failure: a null or empty entry list, whatever the reason, shows the
        /// no-data text and removes the adapter.
        /// </summary>
        private void ViewModel_PatientFileLoadingCompleted(object sender, AsyncOperationEventArgs e)
        {
            RunOnUiThread(() =>
            {
                if (viewModel.PatientFileEntries == null || viewModel.PatientFileEntries.Count() == 0)
                {
                    SetInfoText(true, Resources.GetString(Resource.String.language_exception_no_patient_file_data));
                    patientFileList.Adapter = null;
                }
                else
                {
                    SetInfoText(false, null);
                    // A new adapter is built on every successful load, unlike the delete handler,
                    // which reuses the current one.
                    var adapter = new PatientFileListViewAdapter(this, viewModel.PatientFileEntries, false);
                    patientFileList.Adapter = adapter;
                }
            });
        }

        private void DeleteSelectedEntry()
        {
            // The delete only runs after the user confirms; viewModel.DeleteSelectedEntry then
            // fires the delete started and completed events that drive the dialog and the list.
            Action<AlertDialog> onConfirmed = (x) =>
            {
                viewModel.DeleteSelectedEntry();
            };

            AppDialogs.ShowTwoButtonDialog(this, Resources.GetString(Resource.String.language_processing),
                                                Resources.GetString(Resource.String.language_remove_patient_file_entry_confirmation),
                                                Resources.GetString(Resource.String.language_yes),
                                                Resources.GetString(Resource.String.language_no),
                                                onConfirmed);

        }

        private void EditSelectedEntry()
        {
            // Relies on OnCreateContextMenu having set SelectedEntry; the entry goes to the edit
            // activity serialized by Converter under "patientFileEntry".
            if (viewModel.SelectedEntry != null)
            {
                var intent = new Intent(this, typeof(PatientFileEntryActivity));
                intent.PutExtra("patientFileEntry", Converter.Serialize(viewModel.SelectedEntry));
                StartActivity(intent);

                // The reload flag is set as soon as editing starts, before any change is saved.
                GlobalContext.CurrentContext.SetPreference(this, "reloadPatientFile", true);
            }
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, v, menuInfo);

            if (v == patientFileList)
            {
                var info = (AdapterView.AdapterContextMenuInfo)menuInfo;

                var adapter = patientFileList.Adapter as PatientFileListViewAdapter;

                // The long-pressed entry becomes the view model's SelectedEntry, which the delete,
                // edit and show-full actions in OnContextItemSelected use.
                var selectedEntry = adapter[info.Position];

                viewModel.SelectedEntry = selectedEntry;

                if (selectedEntry.Attributes != null)
                {
                    // The menu is inflated only for entries with attributes that allow editing or
                    // deleting; otherwise no menu items are added.
                    if (selectedEntry.Attributes.Deletable || selectedEntry.Attributes.Editable)
                    {
                        MenuInflater.Inflate(Resource.Menu.patient_file_activity_context_menu, menu);
                        menu.FindItem(Resource.Id.patient_file_fragment_context_menu_edit).SetVisible(selectedEntry.Attributes.Editable);
                        menu.FindItem(Resource.Id.patient_file_fragment_context_menu_delete).SetVisible(selectedEntry.Attributes.Deletable);
                    }
                }
            }
        }

        /// <summary>
        /// Each action works on viewModel.SelectedEntry, not on the menu info, so the entry must
        /// have been chosen in OnCreateContextMenu.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {

            var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;

            switch (item.ItemId)
            {

                case Resource.Id.patient_file_fragment_context_menu_delete:
                    DeleteSelectedEntry();
                    return true;

                case Resource.Id.patient_file_fragment_context_show_full:
                    // Shows the selected entry's full text in a message, titled with its type
                    // name.
                    if (viewModel.SelectedEntry != null)
                        ShowMessage(viewModel.SelectedEntry.TypeName, viewModel.SelectedEntry.Text);
                    return true;

                case Resource.Id.patient_file_fragment_context_menu_edit:
                    EditSelectedEntry();
                    return true;

                default:
                    return base.OnContextItemSelected(item);
            }
        }

        #endregion
    }
}
