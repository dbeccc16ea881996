/*
 * Shows one selected patient in three tabs: contact details, medical data and the patient file. It
 * also lets the user add patient file entries by type or by camera photo. A load runs in two
 * stages. LoadAndShowPatient sets the period and patient id on the view model and starts
 * LoadPatient; the LoadPatientCompleted handler starts LoadPatientFile, and the
 * LoadPatientFileCompleted handler fills the views or clears them. The view fields are assigned in
 * OnCreateView, so the fill and clear helpers depend on that having run, and they post their work
 * to the UI thread. OnStart and OnResume choose between redrawing data the view model already
 * holds, reloading, and clearing.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using System;
using Android.Views;
using System.Linq;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;
using Android.Net;
using System.IO;
using VALVIVEX.Norroza.M1.Mobile.Common.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common;
using VALVIVEX.Norroza.M1.Mobile.Common.ExtensionMethods;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Provider;
using Android.Support.Design.Widget;
using System.Collections.Generic;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// The ViewModel property comes from the generic base class and is created in OnCreate.
    /// FirstStart and Reset also come from that base and are used by OnStart and the Reset
    /// override.
    /// </summary>
    public class PatientDetailFragment : ViewModelFragment<PatientDetailsViewModel>
    {
        float buttonRotationValue = 135f;

        /// <summary>
        /// Text views for the header and contact tab. ShowPatientInfo fills them and ClearView
        /// blanks them; the description labels get fixed captions in OnCreateView.
        /// </summary>
        TextView textViewPatientName;
        TextView textViewPersonalInfo;
        TextView textViewDescription;
        /// <summary>
        /// textViewPhone, textViewPhoneDescription and symbolPhone start out pointing at the views
        /// in the main layout. ShowPatientInfo repoints them to each phone row it inflates, so
        /// after a patient with phone numbers is shown they refer to the last row added.
        /// </summary>
        TextView textViewPhone;
        TextView textViewPhoneDescription;
        TextView textViewAddress;
        TextView textViewAddressDescription;
        TextView textViewEmail;
        TextView textViewEmailDescription;
        TextView textViewInsurance;
        TextView textViewInsuranceDescription;
        TextView textViewInsuranceCard;
        TextView textViewInsuranceCardDescription;
        TextView textViewBillingCertificates;
        SymbolView symbolPhone;
        SymbolView symbolEMail;
        SymbolView symbolAddress;
        SymbolView symbolInsuranceCard;

        /// <summary>
        /// Shows either the context's default person image or the image ImageLoader fetches for the
        /// patient id. imageProgressBar is visible only while a patient or patient file load is
        /// running.
        /// </summary>
        ImageView imageViewPatientImage;
        ProgressBar imageProgressBar;

        /// <summary>
        /// These radio buttons select tabs 0, 1 and 2 through ShowTab. If none is checked when the
        /// view is built, the contact tab is forced on.
        /// </summary>
        RadioButton buttonContact;
        RadioButton buttonMedicalData;
        RadioButton buttonPatientFile;

        /// <summary>
        /// The medical data list gets the entries that pass the type filter in
        /// ShowPatientFileEntries. The file data list gets every sorted entry.
        /// </summary>
        ExpandableListView listViewMedicalData;
        ExpandableListView listViewFileData;

        Drawable groupIndicator;

        /// <summary>
        /// Tab containers. ShowTab hides all three and then shows the one that matches the tab
        /// number.
        /// </summary>
        View viewContact;
        View viewMedicalData;
        View viewPatientFile;

        /// <summary>
        /// Optional in the layout. When it is present, a click opens the timespan dialog.
        /// </summary>
        TextView textViewTime;
        /// <summary>
        /// Info panes that show a "no data" message over the medical data and patient file lists.
        /// SetInfoTextMedicalData and SetInfoTextPatientFile toggle them.
        /// </summary>
        protected TextView textViewInfoMedicalData;
        protected View infoPaneMedicalData;
        protected TextView textViewInfoPatientFile;
        protected View infoPanePatientFile;

        /// <summary>
        /// The card holding the patient file type list. It is opened from the bottom toolbar's type
        /// item and closed whenever the toolbar or FAB is hidden.
        /// </summary>
        CardView cardViewTypes;
        ListView patientFileTypeList;
        Android.Support.V7.Widget.Toolbar bottomToolBar;
        View fragmentView;

        /// <summary>
        /// Maps the integer Tag placed on a phone row's views to the formatted number that row
        /// displays. For example, two callable numbers get keys 0 and 1, and clicking either view
        /// of the second row dials the text stored under key 1.
        /// </summary>
        Dictionary<int, string> phoneDictionary = new Dictionary<int, string>();

        /// <summary>
        /// The floating button toggles the bottom toolbar. It is shown only on the patient file tab
        /// and only when the Documentation module is activated.
        /// </summary>
        FloatingActionButton buttonAddMedicalData;
        /// <summary>
        /// Last tab passed to ShowTab, re-applied in OnResume. Its default of 0 is the contact tab.
        /// </summary>
        int lastActiveTab;
        /// <summary>
        /// Target file for a camera capture. It is chosen in BottomToolBar_MenuItemClick and read,
        /// then deleted, in OnActivityResult.
        /// </summary>
        Java.IO.File imageFile;

        /// <summary>
        /// Creates and initializes the view model before any view exists. It then subscribes the
        /// four load events, which chain the patient load into the patient file load and into the
        /// display.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel = new PatientDetailsViewModel();
            ViewModel.Initialize(ServiceFactory.GetDataServiceConnection(),
                                 ServiceFactory.GetInstance(),
                                (VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels.ApplicationContext)GlobalContext.CurrentContext);

            ViewModel.LoadPatientStarted += ViewModel_LoadPatientStarted;
            ViewModel.LoadPatientCompleted += ViewModel_LoadPatientCompleted;
            ViewModel.LoadPatientFileStarted += ViewModel_LoadPatientFileStarted;
            ViewModel.LoadPatientFileCompleted += ViewModel_LoadPatientFileCompleted;
        }

        /// <summary>
        /// Does nothing until OnCreateView has found both views. The UI work is posted to the UI
        /// thread because the load handlers that call it may not run there. When showing, the pane
        /// is made visible before the fade-in starts; when hiding, the fade-out is started before
        /// the pane is set to Gone.
        /// </summary>
        protected void SetInfoTextPatientFile(bool visible, string text)
        {
            if (infoPanePatientFile != null && textViewInfoPatientFile != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    textViewInfoPatientFile.Text = text;

                    if (visible)
                    {
                        infoPanePatientFile.Visibility = ViewStates.Visible;
                        var animation = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Android.Resource.Animation.FadeIn);
                        infoPanePatientFile.StartAnimation(animation);
                    }
                    else
                    {
                        var animation = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Android.Resource.Animation.FadeOut);
                        infoPanePatientFile.StartAnimation(animation);
                        infoPanePatientFile.Visibility = ViewStates.Gone;
                    }
                });
            }
        }

        /// <summary>
        /// Same pattern as SetInfoTextPatientFile, applied to the medical data pane.
        /// ShowPatientFileEntries uses it to report when the type filter leaves no entries.
        /// </summary>
        void SetInfoTextMedicalData(bool visible, string text)
        {
            if (infoPaneMedicalData != null && textViewInfoMedicalData != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    textViewInfoMedicalData.Text = text;

                    if (visible)
                    {
                        infoPaneMedicalData.Visibility = ViewStates.Visible;
                        var animation = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Android.Resource.Animation.FadeIn);
                        infoPaneMedicalData.StartAnimation(animation);
                    }
                    else
                    {
                        var animation = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Android.Resource.Animation.FadeOut);
                        infoPaneMedicalData.StartAnimation(animation);
                        infoPaneMedicalData.Visibility = ViewStates.Gone;
                    }
                });
            }
        }

        /// <summary>
        /// Inflates the layout, stores every view the other methods use, and wires the click
        /// handlers. It must complete before any fill or clear method runs, because they
        /// dereference these fields.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            fragmentView = inflater.Inflate(Resource.Layout.Fragment_PatientDetail, container, false);

            viewContact = fragmentView.FindViewById<View>(Resource.Id.viewContact);

            viewMedicalData = fragmentView.FindViewById<View>(Resource.Id.viewMedicalData);
            viewPatientFile = fragmentView.FindViewById<View>(Resource.Id.viewPatientFile);

            infoPaneMedicalData = fragmentView.FindViewById<View>(Resource.Id.infoPaneMedicalData);
            textViewInfoMedicalData = fragmentView.FindViewById<TextView>(Resource.Id.textViewInfoMedicalData);

            infoPanePatientFile = fragmentView.FindViewById<View>(Resource.Id.infoPanePatientFile);
            textViewInfoPatientFile = fragmentView.FindViewById<TextView>(Resource.Id.textViewInfoPatientFile);

            buttonContact = fragmentView.FindViewById<RadioButton>(Resource.Id.buttonContact);
            buttonMedicalData = fragmentView.FindViewById<RadioButton>(Resource.Id.buttonMedicalData);
            buttonPatientFile = fragmentView.FindViewById<RadioButton>(Resource.Id.buttonPatientFile);
            buttonContact.Click += buttonContact_Click;
            buttonMedicalData.Click += buttonMedicalData_Click;
            buttonPatientFile.Click += buttonPatientFile_Click;

            // On first creation no radio button is checked, so the contact tab is shown and
            // checked. On recreation an existing checked state is kept.
            if (!buttonContact.Checked && !buttonMedicalData.Checked && !buttonPatientFile.Checked)
            {
                viewMedicalData.Visibility = ViewStates.Gone;
                viewPatientFile.Visibility = ViewStates.Gone;
                viewContact.Visibility = ViewStates.Visible;
                buttonContact.Checked = true;
            }

            // The time label is looked up with a null check because this layout may not contain
            // it. ShowTimeSpan still passes it to Control.SetText.
            textViewTime = fragmentView.FindViewById<TextView>(Resource.Id.textViewTime);
            if (textViewTime != null)
            {
                textViewTime.Click += textViewTime_Click;
            }

            imageProgressBar = fragmentView.FindViewById<ProgressBar>(Resource.Id.imageProgressBar);
            // Hidden until a load's Started event shows it.
            imageProgressBar.Visibility = ViewStates.Gone;

            symbolAddress = fragmentView.FindViewById<SymbolView>(Resource.Id.symbolAddress);
            // The address symbol and the address text share location_handler, so either one opens
            // the map for the first address.
            symbolAddress.SetClickHandler(location_handler);

            symbolEMail = fragmentView.FindViewById<SymbolView>(Resource.Id.symbolEMail);
            symbolEMail.SetClickHandler(mail_handler);

            symbolPhone = fragmentView.FindViewById<SymbolView>(Resource.Id.symbolPhone);
            // These phone views have no Tag until ShowPatientInfo sets one, so until then
            // phonecall_handler ignores clicks on them.
            symbolPhone.SetClickHandler(phonecall_handler);

            symbolInsuranceCard = fragmentView.FindViewById<SymbolView>(Resource.Id.symbolInsuranceCard);

            textViewPatientName = fragmentView.FindViewById<TextView>(Resource.Id.textViewPatientName);
            textViewPersonalInfo = fragmentView.FindViewById<TextView>(Resource.Id.textViewPersonalInfo);
            textViewDescription = fragmentView.FindViewById<TextView>(Resource.Id.labelDescription);

            textViewPhone = fragmentView.FindViewById<TextView>(Resource.Id.textViewPhone);
            textViewPhone.SetClickHandler(phonecall_handler);
            textViewPhoneDescription = fragmentView.FindViewById<TextView>(Resource.Id.labelPhoneDescription);

            textViewAddress = fragmentView.FindViewById<TextView>(Resource.Id.textViewAddress);
            textViewAddress.SetClickHandler(location_handler);
            textViewAddressDescription = fragmentView.FindViewById<TextView>(Resource.Id.labelAddressDescription);

            textViewInsurance = fragmentView.FindViewById<TextView>(Resource.Id.textViewInsurance);
            textViewInsuranceDescription = fragmentView.FindViewById<TextView>(Resource.Id.labelInsuranceDescription);

            textViewEmail = fragmentView.FindViewById<TextView>(Resource.Id.textViewEmail);
            textViewEmail.SetClickHandler(mail_handler);
            textViewEmailDescription = fragmentView.FindViewById<TextView>(Resource.Id.labelEmailDescription);

            textViewInsuranceCard = fragmentView.FindViewById<TextView>(Resource.Id.textViewInsuranceCard);
            textViewInsuranceCardDescription = fragmentView.FindViewById<TextView>(Resource.Id.labelInsuranceCardDescription);

            textViewBillingCertificates = fragmentView.FindViewById<TextView>(Resource.Id.textViewBillingCertificates);

            imageViewPatientImage = fragmentView.FindViewById<ImageView>(Resource.Id.imageViewPatientImage);

            // One indicator drawable is shared by both expandable lists.
            groupIndicator = Resources.GetDrawable(Resource.Drawable.custom_mediadata_group_indicator);

            listViewMedicalData = fragmentView.FindViewById<ExpandableListView>(Resource.Id.listViewMedicalData);
            listViewMedicalData.SetGroupIndicator(groupIndicator);

            listViewFileData = fragmentView.FindViewById<ExpandableListView>(Resource.Id.listViewFileData);
            listViewFileData.SetGroupIndicator(groupIndicator);

            buttonAddMedicalData = fragmentView.FindViewById<FloatingActionButton>(Resource.Id.buttonAddMedicalData);
            // The FAB is optional in the layout and starts hidden. ShowTab(2) reveals it through
            // ShowFAB2.
            if (buttonAddMedicalData != null)
            {
                buttonAddMedicalData.Visibility = ViewStates.Gone;
                buttonAddMedicalData.Click += ButtonAddMedicalData_Click;
            }

            cardViewTypes = fragmentView.FindViewById<CardView>(Resource.Id.cardViewTypes);

            patientFileTypeList = fragmentView.FindViewById<ListView>(Resource.Id.patientFileTypeList);
            if (patientFileTypeList != null)
            {
                // The adapter lists the view model's DocumentationFileTypes. OpenCardView rebuilds
                // it each time the card opens, so later changes to that collection are picked up.
                patientFileTypeList.Adapter = new PatientFileTypeListViewAdapter(Activity, ViewModel.DocumentationFileTypes, false, false);
                patientFileTypeList.ItemClick += PatientFileTypeList_ItemClick;
            }

            bottomToolBar = fragmentView.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.bottomToolBar);
            // The toolbar starts hidden and its menu is inflated only here. OpenBottomToolBar and
            // CloseBottomToolBar then swap it with the FAB.
            if (bottomToolBar != null)
            {
                bottomToolBar.Visibility = ViewStates.Gone;
                bottomToolBar.InflateMenu(Resource.Menu.bottomtoolbarmenu);
                bottomToolBar.MenuItemClick += BottomToolBar_MenuItemClick;
            }

            // The caption labels are built from resource strings joined by ", ". For example, the
            // insurance card caption joins four labels: description, model, date and status.
            Control.SetText(textViewDescription, string.Format("{0}, {1}", Resources.GetString(Resource.String.labelDescription), Resources.GetString(Resource.String.labelPatientImageDescription)));
            Control.SetText(textViewPhoneDescription, string.Format("{0}", Resources.GetString(Resource.String.labelPhoneDescription)));
            Control.SetText(textViewAddressDescription, string.Format("{0}", Resources.GetString(Resource.String.labelAddressDescription)));
            Control.SetText(textViewEmailDescription, string.Format("{0}", Resources.GetString(Resource.String.labelEmailDescription)));
            Control.SetText(textViewInsuranceDescription, string.Format("{0}, {1}", Resources.GetString(Resource.String.labelInsuranceDescription), Resources.GetString(Resource.String.labelCompany)));
            Control.SetText(textViewInsuranceCardDescription, string.Format("{0}, {1}, {2}, {3}", Resources.GetString(Resource.String.labelInsuranceCardDescription), Resources.GetString(Resource.String.labelModel), Resources.GetString(Resource.String.labelDate), Resources.GetString(Resource.String.labelStatus)));

            return fragmentView;
        }

        /// <summary>
        /// Handles the bottom toolbar menu. The type item opens the type card. The image item
        /// closes the toolbar and starts a camera capture into a private file. Any other item only
        /// closes the toolbar.
        /// </summary>
        void BottomToolBar_MenuItemClick(object sender, Android.Support.V7.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.itemtype:
                    OpenCardView();
                    break;
                case Resource.Id.itemimage:
                    {
                        CloseBottomToolBar();

                        var intent = new Intent(MediaStore.ActionImageCapture);
                        // If no app can handle the capture intent, nothing happens after the
                        // toolbar closes.
                        if (intent.ResolveActivity(Activity.PackageManager) != null)
                        {
                            try
                            {
                                // Photos go to an "images" folder under the app's private files
                                // directory, which is created if it is missing.
                                var imagesDirectory = new Java.IO.File(Activity.FilesDir, "images");
                                if (!imagesDirectory.Exists())
                                {
                                    imagesDirectory.Mkdirs();
                                }
                                // A GUID name with a .dat extension gives each capture its own
                                // path.
                                imageFile = new Java.IO.File(imagesDirectory, Guid.NewGuid().ToString() + ".dat");
                            }
                            catch (Exception e1)
                            {
                                throw e1;
                            }
                            finally
                            {
                                // If a file already exists at the chosen path, it is removed
                                // before the camera app is asked to write there.
                                if (imageFile != null && imageFile.Exists())
                                {
                                    imageFile.Delete();
                                }
                            }

                            // FileProvider resolves the private file to a content URI under the
                            // authority package name plus ".provider". That authority must match a
                            // provider declared for the app, or GetUriForFile throws.
                            var photo = Android.Support.V4.Content.FileProvider.GetUriForFile(Activity, Activity.PackageName + ".provider", imageFile);
                            // The grant flags let the camera app write to the content URI passed
                            // as ExtraOutput.
                            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
                            intent.PutExtra(MediaStore.ExtraOutput, photo);

                            // The request goes through the activity. The request code lets
                            // OnActivityResult recognise the capture when the result reaches this
                            // fragment.
                            Activity.StartActivityForResult(intent, GlobalContext.REQUEST_CODE_PATIENT_FILE_IMAGE);
                        }
                        break;
                    }
                default:
                    CloseBottomToolBar();
                    break;
            }
        }

        /// <summary>
        /// Any result other than OK, whatever the request code, deletes a pending capture file and
        /// stops. An OK capture result is converted to JPEG bytes and handed to
        /// PatientFileEntryActivity as a new entry.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode != (int)Result.Ok)
            {
                if (imageFile != null && imageFile.Exists())
                {
                    imageFile.Delete();
                }

                return;
            }

            if (requestCode == GlobalContext.REQUEST_CODE_PATIENT_FILE_IMAGE && resultCode == (int)Result.Ok)
            {
                var file = imageFile;
                if (file != null && file.Exists())
                {
                    try
                    {
                        // The captured file is decoded and re-encoded as JPEG bytes. The bytes are
                        // then passed on with the MIME type "image/jpg", the name "image.jpg" and
                        // the context's current time.
                        var bitmapBytes = GraphicsHelper.DecodeImageFromFileAsJpgWithQuality(file.AbsolutePath, 10);

                        PatientFileEntryActivity.NavigateTo(Activity, ViewModel.Context.Now, "image/jpg", "image.jpg", bitmapBytes);
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // The capture file is deleted whether navigation succeeded or threw.
                        file.Delete();
                        GC.Collect();
                    }
                }
            }
        }

        void CloseCardView()
        {
            Control.CloseViewAnimated(cardViewTypes, null);
        }

        /// <summary>
        /// Opens the type card and rebuilds its adapter, so the list matches the current
        /// DocumentationFileTypes.
        /// </summary>
        void OpenCardView()
        {
            Control.OpenViewAnimated(cardViewTypes, null);

            if (patientFileTypeList != null)
            {
                patientFileTypeList.Adapter = new PatientFileTypeListViewAdapter(Activity, ViewModel.DocumentationFileTypes, false, false);
            }
        }

        /// <summary>
        /// Closes the type card first if it is showing, then animates the toolbar closed. The FAB
        /// is reopened from the callback passed to CloseViewAnimated.
        /// </summary>
        void CloseBottomToolBar()
        {
            if (cardViewTypes.Visibility == ViewStates.Visible)
            {
                CloseCardView();
            }

            Control.CloseViewAnimated(bottomToolBar, (sender, args) =>
                {
                    Control.OpenViewAnimated(buttonAddMedicalData, null);
                });
        }

        /// <summary>
        /// Hides the FAB and opens the toolbar. Both animations are started back to back, and the
        /// FAB's callback does nothing.
        /// </summary>
        void OpenBottomToolBar()
        {
            Control.CloseViewAnimated(buttonAddMedicalData, (sender, args) =>
                {
                });
            Control.OpenViewAnimated(bottomToolBar, null);
        }

        void ShowFAB()
        {
            if (GlobalContext.CurrentContext.GetActivationState(ApplicationModule.Documentation) != ActivationState.Activated)
            {
                return;
            }
            
            Control.OpenViewAnimated(buttonAddMedicalData, null);
        }

        void HideFAB()
        {
            if (cardViewTypes.Visibility == ViewStates.Visible)
            {
                CloseCardView();
            }

            Control.CloseViewAnimated(buttonAddMedicalData, null);
        }

        /// <summary>
        /// Reveals the FAB only when the Documentation module's activation state is Activated;
        /// otherwise the FAB is left as it is.
        /// </summary>
        void ShowFAB2()
        {
            if (GlobalContext.CurrentContext.GetActivationState(ApplicationModule.Documentation) != ActivationState.Activated)
            {
                return;
            }
            
            Control.OpenViewAnimated(buttonAddMedicalData, null);
        }

        /// <summary>
        /// If the toolbar is showing, it is collapsed first, which also closes the type card. Then
        /// the FAB is animated closed.
        /// </summary>
        void HideFAB2()
        {
            if (bottomToolBar.Visibility == ViewStates.Visible)
            {
                CloseBottomToolBar();
            }

            Control.CloseViewAnimated(buttonAddMedicalData, null);
        }

        /// <summary>
        /// Gets the type at the clicked position from the current adapter and closes the card. If
        /// the type is not null, it opens PatientFileEntryActivity for a new entry of that type at
        /// the context's current time.
        /// </summary>
        void PatientFileTypeList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            PatientFileType type = (patientFileTypeList.Adapter as PatientFileTypeListViewAdapter)[e.Position];

            if (cardViewTypes.Visibility == ViewStates.Visible)
            {
                CloseCardView();
            }

            if (type != null)
            {
                PatientFileEntryActivity.NavigateTo(Activity, ViewModel.Context.Now, type);
            }
        }

        /// <summary>
        /// Toggles the toolbar. A click while it is showing closes it. Otherwise it opens only when
        /// the view model holds a global patient with a loaded Patient.
        /// </summary>
        void ButtonAddMedicalData_Click(object sender, EventArgs e)
        {
            if (bottomToolBar.Visibility == ViewStates.Visible)
            {
                CloseBottomToolBar();
                return;
            }

            if (ViewModel.GlobalPatient != null && ViewModel.GlobalPatient.Patient != null)
            {
                OpenBottomToolBar();
            }
        }

        /// <summary>
        /// Reads the stored timespan preference, defaulting to the string form of Period.Day13, and
        /// opens the configuration dialog with it. When the dialog's callback runs and a patient is
        /// selected, LoadAndShowPatient reloads that patient and re-reads the preference.
        /// </summary>
        void textViewTime_Click(object sender, EventArgs e)
        {
            string preferenceValue = GlobalContext.CurrentContext.GetPreference(Activity, OptionsActivity.PREFERENCE_KEY__MEDICAL_DATA_TIMESPAN, VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels.Period.Day13.ToString());

            AppDialogs.ShowPatientFileTimespanConfiguration(
                Activity,
                "",
                preferenceValue,
                new Action<AlertDialog>((dialog) =>
                {
                    if (GlobalContext.CurrentContext.SelectedPatientId.HasValue)
                        LoadAndShowPatient(GlobalContext.CurrentContext.SelectedPatientId.Value);
                }),
                null);
        }

        /// <summary>
        /// Acts only on the base class's first start. If the view model's global patient matches
        /// the selected patient id, the cached patient, time span and file entries are drawn
        /// without loading. If another patient is selected and a practice is set, that patient is
        /// loaded. In every other case the view is cleared. For example, a cached Id 42 with
        /// selected id 42 redraws from cache, while a selected id of 7 with a practice calls
        /// LoadAndShowPatient(7).
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            if (FirstStart)
            {
                if (ViewModel.GlobalPatient.Patient != null)
                {
                    if (GlobalContext.CurrentContext.SelectedPatientId.HasValue)
                    {
                        if (ViewModel.GlobalPatient.Patient.Id == GlobalContext.CurrentContext.SelectedPatientId.Value)
                        {
                            ShowTimeSpan(ViewModel.From, ViewModel.To);
                            ShowPatientInfo(ViewModel.GlobalPatient.Patient);
                            ShowPatientFileEntries(ViewModel.GlobalPatient.FileEntries);

                            // The patient image is requested only when PatientImageUpdate has a
                            // value, with the default person image as the placeholder. Otherwise
                            // the default image is crossfaded in.
                            if (ViewModel.GlobalPatient.Patient.PatientImageUpdate.HasValue)
                            {
                                Bitmap bitmap = GlobalContext.CurrentContext.GetDefaultPersonImage(Activity);
                                ImageLoader.LoadImage(Activity, ImageLoader.ImageType.Patient, ViewModel.GlobalPatient.Patient.Id, ViewModel.GlobalPatient.Patient.PatientImageUpdate, false, imageViewPatientImage, bitmap);
                            }
                            else
                            {
                                ClearImage();
                            }
                        }
                        else
                        {
                            if (GlobalContext.CurrentContext.SelectedPractice != null)
                            {
                                LoadAndShowPatient(GlobalContext.CurrentContext.SelectedPatientId.Value);
                            }
                            else
                            {
                                ClearView();
                                ClearImage();
                            }
                        }
                    }
                    else
                    {
                        ClearView();
                        ClearImage();
                    }
                }
                else
                {
                    if (GlobalContext.CurrentContext.SelectedPatientId.HasValue && GlobalContext.CurrentContext.SelectedPractice != null)
                    {
                        LoadAndShowPatient(GlobalContext.CurrentContext.SelectedPatientId.Value);
                    }
                    else
                    {
                        ClearView();
                        ClearImage();
                    }
                }
            }
        }

        /// <summary>
        /// Hides all three tab containers, records the tab and shows the requested one. Tabs 0 and
        /// 1 hide the FAB and toolbar; tab 2 closes the toolbar and shows the FAB. A number outside
        /// 0 to 2 leaves every tab hidden but is still stored.
        /// </summary>
        void ShowTab(int tab)
        {
            viewMedicalData.Visibility = ViewStates.Gone;
            viewPatientFile.Visibility = ViewStates.Gone;
            viewContact.Visibility = ViewStates.Gone;

            lastActiveTab = tab;

            switch (tab)
            {
                case 0:
                    viewContact.Visibility = ViewStates.Visible;
                    HideFAB2();
                    break;
                case 1:
                    viewMedicalData.Visibility = ViewStates.Visible;
                    HideFAB2();
                    break;
                case 2:
                    viewPatientFile.Visibility = ViewStates.Visible;
                    Control.CloseViewAnimated(bottomToolBar, null);
                    ShowFAB2();
                    break;
            }
        }

        /// <summary>
        /// The three radio buttons map to tab numbers 0, 1 and 2.
        /// </summary>
        void buttonContact_Click(object sender, EventArgs e)
        {
            ShowTab(0);
        }

        void buttonMedicalData_Click(object sender, EventArgs e)
        {
            ShowTab(1);
        }

        void buttonPatientFile_Click(object sender, EventArgs e)
        {
            ShowTab(2);
        }

        /// <summary>
        /// Uses the view model's Patient and picks the address with the lowest OrderNr. The
        /// formatted address is passed to DeviceHelper.ShowLocation. Nothing happens if there is no
        /// patient or no address.
        /// </summary>
        void location_handler(object sender, EventArgs e)
        {
            if (ViewModel.Patient != null && ViewModel.Patient.Addresses != null)
            {
                var address = ViewModel.Patient.Addresses.OrderBy(x => x.OrderNr).FirstOrDefault();
                if (address != null)
                {
                    DeviceHelper.ShowLocation(Activity, Formatter.FormatAddress(AddressFormat.Standard, address.Street, address.City, address.ZipCode, address.Country, address.POBox, address.Number));
                }
            }
        }

        /// <summary>
        /// Looks up the number to dial from the Tag that ShowPatientInfo stored on the clicked
        /// view. A view without a Tag, a key missing from phoneDictionary, or a blank number means
        /// no call is made.
        /// </summary>
        void phonecall_handler(object sender, EventArgs e)
        {
            var view = sender as View;
            if (view != null)
            {
                int key = 0;
                if (view.Tag != null)
                {
                    key = (int)view.Tag;

                    var phonenumber = phoneDictionary.ContainsKey(key) ? phoneDictionary[key] : null;
                    if (!String.IsNullOrWhiteSpace(phonenumber))
                    {
                        DeviceHelper.MakePhoneCall(Activity, phonenumber);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to the e-mail symbol or text view. It sends to the address currently
        /// displayed in textViewEmail.
        /// </summary>
        void mail_handler(object sender, EventArgs e)
        {
            if (textViewEmail != null)
            {
                if (sender == symbolEMail || sender == textViewEmail)
                {
                    DeviceHelper.SendEMail(Activity, textViewEmail.Text, null, null);
                }
            }
        }

        /// <summary>
        /// Detaches both list adapters on the UI thread, in two separate posts, so the lists show
        /// nothing.
        /// </summary>
        void ClearPatientFileViews()
        {
            Activity.RunOnUiThread(() =>
            {
                listViewMedicalData.SetAdapter((IExpandableListAdapter)null);
            });
            Activity.RunOnUiThread(() =>
            {
                listViewFileData.SetAdapter((IExpandableListAdapter)null);
            });
        }

        /// <summary>
        /// Crossfades the patient image back to the context's default person image.
        /// </summary>
        void ClearImage()
        {
            Bitmap bitmap = GlobalContext.CurrentContext.GetDefaultPersonImage(Activity);
            ImageLoader.StartCrossfadeTransition(Activity, imageViewPatientImage, new BitmapDrawable(bitmap));
        }

        /// <summary>
        /// Blanks every patient text field on the UI thread. The phone frame's rows are replaced by
        /// a single freshly inflated, empty phone row layout, so rows from the previous patient do
        /// not remain.
        /// </summary>
        void ClearView()
        {
            Activity.RunOnUiThread(() =>
            {
                Control.SetText(textViewPersonalInfo, null);
                Control.SetText(textViewPatientName, null);
                Control.SetText(textViewPhone, null);
                Control.SetText(textViewAddress, null);
                Control.SetText(textViewEmail, null);
                Control.SetText(textViewInsurance, null);
                Control.SetText(textViewInsuranceCard, null);
                Control.SetText(textViewBillingCertificates, null);
                // Clear additinal phonenumber fields
                var frame = fragmentView.FindViewById<LinearLayout>(Resource.Id.framePhoneNumbers);
                if (frame != null)
                {
                    frame.RemoveAllViews();
                    var view = Activity.LayoutInflater.Inflate(Resource.Layout.Section_ContactPhoneNumber, null);
                    frame.AddView(view);
                }
            });

        }

        /// <summary>
        /// Maps the Sex value to a localized string. Unknown and any value not listed both produce
        /// the sexUnknown text.
        /// </summary>
        string GetSexText(Sex sex)
        {
            string text = string.Empty;

            switch (sex)
            {
                case Sex.Female:
                    text = Resources.GetString(Resource.String.sexFemale);
                    break;
                case Sex.Male:
                    text = Resources.GetString(Resource.String.sexMale);
                    break;
                case Sex.Undetermined:
                    text = Resources.GetString(Resource.String.sexOther);
                    break;
                case Sex.Divers:
                    text = Resources.GetString(Resource.String.sexDivers);
                    break;
                case Sex.Unknown:
                default:
                    text = Resources.GetString(Resource.String.sexUnknown);
                    break;
            }

            return text;
        }

        /// <summary>
        /// Shows the progress bar on the UI thread when the patient load begins.
        /// </summary>
        void ViewModel_LoadPatientStarted(object sender, EventArgs e)
        {
            if (imageProgressBar != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    imageProgressBar.Visibility = ViewStates.Visible;
                });
            }
        }

        /// <summary>
        /// On failure, the progress bar is hidden and the chain stops. On success, the second stage
        /// starts, and the progress bar stays visible until LoadPatientFileCompleted hides it.
        /// </summary>
        void ViewModel_LoadPatientCompleted(object sender, AsyncOperationEventArgs e)
        {
            if (e.Failed)
            {
                if (imageProgressBar != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        imageProgressBar.Visibility = ViewStates.Gone;
                    });
                }
            }
            else
            {
                ViewModel.LoadPatientFile();
            }
        }

        /// <summary>
        /// Shows the progress bar again for the patient file stage, in case it was hidden in
        /// between.
        /// </summary>
        void ViewModel_LoadPatientFileStarted(object sender, EventArgs e)
        {
            if (imageProgressBar != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    imageProgressBar.Visibility = ViewStates.Visible;
                });
            }
        }

        /// <summary>
        /// Always hides the progress bar. On success it renders the view model's Patient and
        /// PatientFile. The patient image is fetched only when PatientImageUpdate is set and the
        /// context's LoadPatientPreviewImages is true; otherwise the default image is shown. On
        /// failure the image, text fields and both lists are cleared.
        /// </summary>
        void ViewModel_LoadPatientFileCompleted(object sender, AsyncOperationEventArgs e)
        {
            if (imageProgressBar != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    imageProgressBar.Visibility = ViewStates.Gone;
                });
            }

            if (!e.Failed)
            {
                ShowPatientInfo(ViewModel.Patient);
                ShowPatientFileEntries(ViewModel.PatientFile);

                if (ViewModel.Patient != null)
                {
                    if (ViewModel.Patient.PatientImageUpdate.HasValue && GlobalContext.CurrentContext.LoadPatientPreviewImages)
                    {
                        Bitmap bitmap = GlobalContext.CurrentContext.GetDefaultPersonImage(Activity);
                        ImageLoader.LoadImage(Activity, ImageLoader.ImageType.Patient, ViewModel.Patient.Id, ViewModel.Patient.PatientImageUpdate, false, imageViewPatientImage, bitmap);
                    }
                    else
                    {
                        ClearImage();
                    }
                }
                else
                {
                    ClearImage();
                }
            }
            else
            {
                ClearImage();
                ClearView();
                ClearPatientFileViews();
            }
        }

        /// <summary>
        /// After the base reset, clears the image, text fields and both patient file lists.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            ClearImage();
            ClearView();
            ClearPatientFileViews();
        }

        /// <summary>
        /// Returns at once if the fragment is not attached to an activity. Otherwise it sets the
        /// view model's Period from the stored preference, shows From and To, and starts the load
        /// for patientId. Period is set before ShowTimeSpan so that the label shows the range of
        /// the new period.
        /// </summary>
        public void LoadAndShowPatient(long patientId)
        {
            if (Activity == null)
            {
                return;
            }

            string preferenceValue = GlobalContext.CurrentContext.GetPreference(Activity, OptionsActivity.PREFERENCE_KEY__MEDICAL_DATA_TIMESPAN, VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels.Period.Day13.ToString());

            Period period = Period.Day13;
            // Enum.TryParse leaves the default value in period when parsing fails. An unrecognised
            // stored string therefore falls back to Period.Day13 explicitly.
            if (!Enum.TryParse(preferenceValue, out period))
            {
                period = Period.Day13;
            }

            ViewModel.Period = period;

            ShowTimeSpan(ViewModel.From, ViewModel.To);

            // NextPatientId is set before LoadPatient, so the load targets this id. The handlers
            // subscribed in OnCreate then drive the display.
            ViewModel.NextPatientId = patientId;
            ViewModel.LoadPatient();
        }

        /// <summary>
        /// A null or empty sequence shows the "no data" message on both panes and detaches both
        /// lists. Otherwise the entries are sorted, filtered by the context's patient file types
        /// and bound to the two lists.
        /// </summary>
        void ShowPatientFileEntries(IEnumerable<PatientFileEntry> patientFileEntries)
        {
            if (patientFileEntries == null || patientFileEntries.Count() == 0)
            {
                SetInfoTextPatientFile(true, Resources.GetString(Resource.String.messageNoData));
                SetInfoTextMedicalData(true, Resources.GetString(Resource.String.messageNoData));

                ClearPatientFileViews();
            }
            else
            {
                SetInfoTextPatientFile(false, null);
                SetInfoTextMedicalData(false, null);

                // Entries are sorted newest EffectiveDate first, then by ascending OrderNr, then
                // by ascending Type. For example, an entry dated day 5 precedes one dated day 3,
                // and on the same day OrderNr 1 precedes 2. The query is deferred, so it is sorted
                // again each time it is enumerated.
                var entries = patientFileEntries.OrderByDescending(x => x.EffectiveDate).ThenBy(x => x.OrderNr).ThenBy(x => x.Type);

                var filteredEntries = new List<PatientFileEntry>();
                // When patient file types are configured, an entry is kept only if a type with the
                // same TypeInternal exists and is Visible. The kept entry's OrderNr is overwritten
                // with the type's OrderNr. Because entries is enumerated again for the file data
                // adapter, that second sort sees the overwritten OrderNr values.
                if (GlobalContext.CurrentContext.PatientFileTypes != null && GlobalContext.CurrentContext.PatientFileTypes.Count() > 0)
                {
                    foreach (var entry in entries)
                    {
                        var matchingType = GlobalContext.CurrentContext.PatientFileTypes.FirstOrDefault(y => y.TypeInternal == entry.TypeInternal);
                        if (matchingType != null && matchingType.Visible)
                        {
                            entry.OrderNr = matchingType.OrderNr;
                            filteredEntries.Add(entry);
                        }
                    }
                }
                else
                {
                    // With no configured types, every sorted entry passes through unfiltered.
                    filteredEntries.AddRange(entries);
                }

                // Only the medical data pane reflects the filter result. The patient file list
                // still receives every entry, even when the filter removes all of them.
                if (filteredEntries == null || filteredEntries.Count() == 0)
                {
                    SetInfoTextMedicalData(true, Resources.GetString(Resource.String.messageNoData));
                }
                else
                {
                    SetInfoTextMedicalData(false, null);
                }

                // Both adapters are bound on the UI thread, and the first group of each list is
                // expanded.
                Activity.RunOnUiThread(() =>
                {
                    var adapterMedicalData = new PatientMedicalDataAdapter(Activity, filteredEntries);
                    listViewMedicalData.SetAdapter(adapterMedicalData);
                    Control.ExpandGroup(listViewMedicalData, 0);

                    var adapterFileData = new PatientFileDataAdapter(Activity, entries);
                    listViewFileData.SetAdapter(adapterFileData);
                    Control.ExpandGroup(listViewFileData, 0);
                });
            }
        }

        /// <summary>
        /// Writes the timespan label followed by From and To as short dates in the current culture,
        /// posted to the UI thread.
        /// </summary>
        void ShowTimeSpan(DateTime from, DateTime to)
        {
            Activity.RunOnUiThread(() =>
            {
                Control.SetText(textViewTime, string.Format(Resources.GetString(Resource.String.labelTimespan) + ": {0} - {1}", from.ToShortDateString(), to.ToShortDateString()));
            });
        }

        /// <summary>
        /// The whole update runs on the UI thread. ClearView is called first; since the code is
        /// already on that thread, its posted work runs at once. Every field therefore starts
        /// blank, and fields this patient lacks stay empty. A null patient only produces a short
        /// toast.
        /// </summary>
        void ShowPatientInfo(PatientInfo patient)
        {
            Activity.RunOnUiThread(() =>
            {
                ClearView();

                if (patient != null)
                {
                    Control.SetText(textViewPersonalInfo, Formatter.FormatPerson(PersonFormat.Short, null, null, GetSexText(patient.Sex), patient.DateOfBirth, null));
                    Control.SetText(textViewPatientName, string.Format("{0} {1}", patient.Forename, patient.Surname));

                    // The phone map is rebuilt for each patient. Tags are counted only for
                    // callable numbers. For example, three non-blank numbers on a device that can
                    // call get tags 0, 1 and 2; on a device that cannot call, the map stays empty.
                    phoneDictionary.Clear();
                    int phoneNumberTag = 0;

                    if (patient.PhoneNumbers != null)
                    {
                        if (patient.PhoneNumbers.Length > 0 && fragmentView != null)
                        {
                            var frame = fragmentView.FindViewById<LinearLayout>(Resource.Id.framePhoneNumbers);
                            if (frame != null)
                            {
                                // This nested post also runs immediately, because the code is
                                // already on the UI thread.
                                Activity.RunOnUiThread(() =>
                                {
                                    // Removes the empty placeholder row that ClearView put into
                                    // the frame.
                                    frame.RemoveAllViews();

                                    foreach (var phoneNumber in patient.PhoneNumbers)
                                    {
                                        // Numbers whose formatted text is blank get no row at all.
                                        var phoneText = string.Format("{0}", Formatter.FormatPhoneNumber(PhoneNumberFormat.Standard, phoneNumber.Code, phoneNumber.AreaCode, phoneNumber.CountryCode));
                                        if (!string.IsNullOrWhiteSpace(phoneText))
                                        {
                                            var view = Activity.LayoutInflater.Inflate(Resource.Layout.Section_ContactPhoneNumber, null);
                                            if (view != null)
                                            {
                                                // The shared phone fields are repointed to this
                                                // row's views before the click handlers and texts
                                                // are set.
                                                symbolPhone = view.FindViewById<SymbolView>(Resource.Id.symbolPhone);
                                                symbolPhone.SetClickHandler(phonecall_handler);

                                                textViewPhone = view.FindViewById<TextView>(Resource.Id.textViewPhone);
                                                textViewPhone.SetClickHandler(phonecall_handler);

                                                textViewPhoneDescription = view.FindViewById<TextView>(Resource.Id.labelPhoneDescription);
                                                textViewPhoneDescription.SetClickHandler(phonecall_handler);

                                                // The row's label comes from the number type; any
                                                // type not listed gets an empty label.
                                                string phoneTypeText = string.Empty;
                                                switch (phoneNumber.Type)
                                                {
                                                    case PhoneNumberType.Phone:
                                                        phoneTypeText = Formatter.GetLocalizedString(StringType.Phone).ToUpperFirst();
                                                        break;
                                                    case PhoneNumberType.Fax:
                                                        phoneTypeText = Formatter.GetLocalizedString(StringType.Fax).ToUpperFirst();
                                                        break;
                                                    case PhoneNumberType.Cellphone:
                                                        phoneTypeText = Formatter.GetLocalizedString(StringType.Cellphone).ToUpperFirst();
                                                        break;
                                                    case PhoneNumberType.Modem:
                                                        phoneTypeText = Formatter.GetLocalizedString(StringType.Modem).ToUpperFirst();
                                                        break;
                                                    default:
                                                        phoneTypeText = string.Empty;
                                                        break;
                                                }

                                                Control.SetText(textViewPhoneDescription, Formatter.FormatPhoneNumberDescription(phoneTypeText, phoneNumber.Description));
                                                Control.SetText(textViewPhone, phoneText);

                                                var canMakePhoneCalls = DeviceHelper.CanMakePhoneCalls(Activity);
                                                // A row is callable only if the device can make
                                                // calls. Callable rows get the medium theme colour
                                                // and a Tag; others get the lighter colour and are
                                                // not clickable.
                                                if (canMakePhoneCalls && !string.IsNullOrWhiteSpace(phoneText))
                                                {
                                                    symbolPhone.Clickable = true;
                                                    textViewPhone.Clickable = true;
                                                    Control.SetTextColor(symbolPhone, Resources.GetColor(Resource.Color.theme_primary_medium));
                                                    Control.SetTextColor(textViewPhone, Resources.GetColor(Resource.Color.theme_primary_medium));
                                                    // The symbol and the text share the same tag, so a
                                                    // click on either looks up the same number.
                                                    symbolPhone.Tag = phoneNumberTag;
                                                    textViewPhone.Tag = phoneNumberTag;
                                                    phoneDictionary.Add(phoneNumberTag, phoneText);
                                                    phoneNumberTag++;
                                                }
                                                else
                                                {
                                                    symbolPhone.Clickable = false;
                                                    textViewPhone.Clickable = false;
                                                    Control.SetTextColor(symbolPhone, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                                                    Control.SetTextColor(textViewPhone, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                                                }

                                                frame.AddView(view);
                                            }
                                        }
                                    }
                                });
                            }
                        }
                    }

                    // Shows the address with the lowest OrderNr. The address is clickable and
                    // coloured only when its formatted text is not blank; with no addresses both
                    // views just get the lighter colour.
                    if (patient.Addresses != null && patient.Addresses.Length > 0)
                    {
                        ClientModel.Address currentAddress = patient.Addresses.OrderBy(x => x.OrderNr).First();

                        Control.SetText(textViewAddress, Formatter.FormatAddress(AddressFormat.Standard, currentAddress.Street, currentAddress.City, currentAddress.ZipCode, currentAddress.Country, currentAddress.POBox, currentAddress.Number));

                        if (!string.IsNullOrWhiteSpace(textViewAddress.Text))
                        {
                            symbolAddress.Clickable = true;
                            textViewAddress.Clickable = true;
                            Control.SetTextColor(symbolAddress, Resources.GetColor(Resource.Color.theme_primary_medium));
                            Control.SetTextColor(textViewAddress, Resources.GetColor(Resource.Color.theme_primary_medium));
                        }
                        else
                        {
                            symbolAddress.Clickable = false;
                            textViewAddress.Clickable = false;
                            Control.SetTextColor(symbolAddress, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                            Control.SetTextColor(textViewAddress, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                        }
                    }
                    else
                    {
                        Control.SetTextColor(symbolAddress, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                        Control.SetTextColor(textViewAddress, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                    }

                    // Shows the e-mail address with the lowest OrderNr. It is clickable and
                    // coloured only when the address is not blank.
                    if (patient.EMailAddresses != null && patient.EMailAddresses.Length > 0)
                    {
                        ClientModel.EMailAddress emailAddress = patient.EMailAddresses.OrderBy(x => x.OrderNr).First();

                        Control.SetText(textViewEmail, string.Format("{0}", emailAddress.Address));

                        if (!string.IsNullOrWhiteSpace(emailAddress.Address))
                        {
                            symbolEMail.Clickable = true;
                            textViewEmail.Clickable = true;
                            Control.SetTextColor(symbolEMail, Resources.GetColor(Resource.Color.theme_primary_medium));
                            Control.SetTextColor(textViewEmail, Resources.GetColor(Resource.Color.theme_primary_medium));
                        }
                        else
                        {
                            symbolEMail.Clickable = false;
                            textViewEmail.Clickable = false;
                            Control.SetTextColor(symbolEMail, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                            Control.SetTextColor(textViewEmail, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                        }
                    }
                    else
                    {
                        Control.SetTextColor(symbolEMail, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                        Control.SetTextColor(textViewEmail, Resources.GetColor(Resource.Color.theme_primary_mediumxlight));
                    }

                    // Shows the insurance company and number joined by ", ". string.Format writes
                    // a null part as empty, so a missing number gives "company, ".
                    Control.SetText(textViewInsurance, string.Format("{0}, {1}", patient.InsuranceCompany, patient.InsuranceNr));

                    // The card counts as current only if it was last read within the current
                    // calendar quarter of the context's Now, with both ends inclusive. For
                    // example, if Now is in quarter 2 and the card was read in quarter 1, the
                    // plain card symbol is shown and the card text stays blank from ClearView.
                    var quarter = Globalization.GetQuarterOfYear(GlobalContext.CurrentContext.Now);
                    DateTime begin = DateTime.MaxValue;
                    DateTime end = DateTime.MaxValue;
                    Globalization.GetBeginAndEndOfQuarterOfYear(quarter, GlobalContext.CurrentContext.Now.Year, out begin, out end);
                    if (patient.LastReadDateInsuranceCard.HasValue && (patient.LastReadDateInsuranceCard.Value.Date >= begin.Date && patient.LastReadDateInsuranceCard.Value.Date <= end.Date))
                    {
                        Control.SetText(symbolInsuranceCard, Resource.String.symbol_cards_insucarddesfault);
                        string status = string.Empty;

                        // EGK and KVK read modes map to the "read" status and Manual maps to the
                        // "manual" status. Any other read mode leaves the status empty.
                        if (patient.ReadModeInsuranceCard == InsuranceCardReadMode.EGK || patient.ReadModeInsuranceCard == InsuranceCardReadMode.KVK)
                        {
                            status = Resources.GetString(Resource.String.labelStatusRead);
                        } 
                        else if (patient.ReadModeInsuranceCard == InsuranceCardReadMode.Manual)
                        {
                            status = Resources.GetString(Resource.String.labelStatusManual);
                        }

                        // The optional DmpFlagInsuranceCard and
                        // SpecialPersonCategoryFlagInsuranceCard values are converted by
                        // PatientInfo helpers and become empty strings when absent. The read date
                        // uses the "D" format, the culture's long date pattern.
                        string dmpString = patient.DmpFlagInsuranceCard.HasValue ? PatientInfo.GetDmpKennzeichenNumber(patient.DmpFlagInsuranceCard.Value) : string.Empty;
                        string specialGroupsString = patient.SpecialPersonCategoryFlagInsuranceCard.HasValue ? PatientInfo.GetBesonderePersonenGruppeNumber(patient.SpecialPersonCategoryFlagInsuranceCard.Value) : string.Empty;
                        Control.SetText(textViewInsuranceCard, Formatter.FormatInsuranceCard(InsuranceCardFormat.Short, status, patient.LastReadDateInsuranceCard.Value.ToString("D"), dmpString, specialGroupsString));
                    } else
                    {
                        Control.SetText(symbolInsuranceCard, Resource.String.symbol_cards_insucard);
                    }

                    // Billing certificates are written only for a non-empty array; otherwise the
                    // field stays blank.
                    if (patient.BillingCertificates != null)
                    {
                        if (patient.BillingCertificates.Length > 0)
                        {
                            Control.SetText(textViewBillingCertificates, Formatter.FormatBillingCertificates(patient.BillingCertificates));
                        }
                    }
                }
                else
                {
                    Toast.MakeText(Activity, Resource.String.labelCouldNotBeLoaded, ToastLength.Short).Show();
                }
            });
        }

        /// <summary>
        /// Re-applies the last tab and refreshes the time label. It then checks the
        /// "reloadPatientFile" preference, resets it to false before reloading so that the reload
        /// happens only once per flag set, and reloads the selected patient.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            ShowTab(lastActiveTab);

            ShowTimeSpan(ViewModel.From, ViewModel.To);

            var reloadPatientFile = GlobalContext.CurrentContext.GetPreference(Activity, "reloadPatientFile", false, true);
            if (reloadPatientFile)
            {
                GlobalContext.CurrentContext.SetPreference(Activity, "reloadPatientFile", false);
                LoadAndShowPatient(GlobalContext.CurrentContext.SelectedPatientId.Value);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
