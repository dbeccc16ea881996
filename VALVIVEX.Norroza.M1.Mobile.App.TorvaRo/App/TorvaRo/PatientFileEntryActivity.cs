/*
 * Lets a user create or edit one patient-file entry, either text or an image attachment, and save
 * it through a PatientFileEntryViewModel. The NavigateTo overloads put the entry's type, date and
 * optional attachment into Intent extras, and OnResume reads them on first start to create or load
 * the entry. Widgets push user input into the view-model, and ViewModel_PropertyChanged sends each
 * property change back to a Bind method that updates the matching widget on the UI thread. Load
 * events from the view-model share one progress dialog, which a lock-guarded counter keeps open
 * until every load has finished. Leaving goes through Leave and NavigateToParent, which reopens
 * PatientFileActivity with the patient, practice and configuration ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Widgets;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using Android.Support.V4.Content.Res;


namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// SingleTop reuses the instance already on top of the stack instead of stacking a second one.
    /// Declaring ScreenSize and Orientation changes means rotation does not recreate the activity,
    /// so the view-model, the loading counter and the open dialogs survive it.
    /// </summary>
    [Activity(Label = "PatientFileEntryActivity",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ParentActivity = typeof(PatientFileActivity),
        Icon = "@drawable/Icon",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class PatientFileEntryActivity : ViewModelActivity<PatientFileEntryViewModel>
    {
        /// <summary>
        /// Guards loadingTasks and loadingScreen, because load events may arrive off the UI thread.
        /// </summary>
        private object loadingLock = new object();
        private Spinner physicianSpinner;
        private Spinner medicalSpecialitiesSpinner;
        private Spinner billingCertSpinner;
        /// <summary>
        /// Optional in the layout, so every use checks for null. Its text is mirrored into
        /// ViewModel.Text.
        /// </summary>
        private TextModuleView textView;
        private Button buttonDate;
        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs, which is why SetMenuItemOkState returns early
        /// without it.
        /// </summary>
        private IMenuItem itemOk;
        private IMenuItem itemTextModules;
        /// <summary>
        /// Progress dialog shown while the entry is being saved. It is dismissed and cleared in
        /// ViewModel_PersistCompleted.
        /// </summary>
        private DialogFragment dlg;
        private ImageView imageView;
        /// <summary>
        /// Icon inside the custom action view of the text-module menu item. It is only assigned in
        /// OnCreateOptionsMenu, so it is null until the menu exists.
        /// </summary>
        private ImageView textModulesImageView;
        /// <summary>
        /// Number of view-model loads still running. LoadingStarted raises it and LoadingCompleted
        /// lowers it, never below zero.
        /// </summary>
        private int loadingTasks;
        /// <summary>
        /// One progress dialog shared by all concurrent loads. It is created by the first load and
        /// dismissed when the count returns to zero.
        /// </summary>
        private DialogFragment loadingScreen;


        /// <summary>
        /// Starts the activity without extras, so OnResume falls back to a new "TXT" entry dated
        /// today.
        /// </summary>
        public static void NavigateTo(Context context)
        {
            var intent = new Intent(context, typeof(PatientFileEntryActivity));
            context.StartActivity(intent);
        }

        /// <summary>
        /// The date is sent as an ISO string and read back in OnResume with DateTime.TryParse. Only
        /// the type's TypeInternal code travels, under the key "typeInternal".
        /// </summary>
        public static void NavigateTo(Context context, DateTime effectiveDate, PatientFileType type)
        {
            var intent = new Intent(context, typeof(PatientFileEntryActivity));
            intent.PutExtra("typeInternal", type.TypeInternal);
            intent.PutExtra("effectiveDate", effectiveDate.ToISOString());
            context.StartActivity(intent);
        }

        /// <summary>
        /// for image entry
        /// </summary>
        /// <param name="context"></param>
        /// <param name="effectiveDate"></param>
        /// <param name="attachmentMimeType"></param>
        /// <param name="attachmentFileName"></param>
        /// <param name="attachmentData"></param>
        public static void NavigateTo(Context context, DateTime effectiveDate, string attachmentMimeType, string attachmentFileName, byte[] attachmentData)
        {
            // Image entries are tagged with the type code "DAT". The raw bytes, file name and mime
            // type go along under "data", "dataName" and "mimeType", which OnResume needs to pick
            // the attachment path.
            var intent = new Intent(context, typeof(PatientFileEntryActivity));
            intent.PutExtra("typeInternal", "DAT");
            intent.PutExtra("effectiveDate", effectiveDate.ToISOString());
            intent.PutExtra("data", attachmentData);
            intent.PutExtra("dataName", attachmentFileName);
            intent.PutExtra("mimeType", attachmentMimeType);

            context.StartActivity(intent);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The layout must contain the three spinners, because they are used below without null
            // checks. The text view, date button and image view are checked before use.
            SetContentView(Resource.Layout.PatientFileEntryView);

            SupportActionBar.Title = string.Empty;
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            textView = FindViewById<TextModuleView>(Resource.Id.TEXT_MODULE_VIEW);
            if (textView != null)
            {
                textView.SelectionPlaceholder = Resources.GetString(Resource.String.TextModuleSelectionPlaceholder);
                textView.EditPlaceholder = Resources.GetString(Resource.String.TextModuleEditPlaceholder);
                textView.TextChanged += TextView_TextChanged;
                textView.NoModuleFound += TextView_NoModuleFound;
                // The activity passes itself to SetTimeoutListener, so it must satisfy whatever
                // listener type that method expects.
                textView.SetTimeoutListener(this);
            }

            physicianSpinner = FindViewById<Spinner>(Resource.Id.PHYSICIAN_SPINNER);
            // Each spinner handler reads the chosen item from its adapter and writes it into the
            // matching Selected* property of the view-model.
            physicianSpinner.SetItemSelectedHandler(PhysicianSpinner_ItemSelected);

            medicalSpecialitiesSpinner = FindViewById<Spinner>(Resource.Id.MEDICALSPECIALITIES_SPINNER);
            medicalSpecialitiesSpinner.SetItemSelectedHandler(MedicalSpecialitiesSpinner_ItemSelected);

            billingCertSpinner = FindViewById<Spinner>(Resource.Id.BILLINGCERTIFICATE_SPINNER);
            billingCertSpinner.SetItemSelectedHandler(BillingCertSpinner_ItemSelected);

            buttonDate = FindViewById<Button>(Resource.Id.BUTTON_DATE);
            if (buttonDate != null)
            {
                buttonDate.Click += ButtonDate_Click;
            }

            imageView = FindViewById<ImageView>(Resource.Id.IMAGEVIEW);
            if (imageView != null)
            {
                // Hidden until OnResume knows whether the entry is an image.
                imageView.Visibility = ViewStates.Gone;
            }


            // bind view-model
            ViewModel = new PatientFileEntryViewModel();
            // Handlers are attached before Initialize is called, so any property change or load
            // event raised during initialization already reaches the view.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.PersistStarted += ViewModel_PersistStarted;
            ViewModel.PersistCompleted += ViewModel_PersistCompleted;
            ViewModel.LoadRelatedPhysiciansStarted += ViewModel_LoadRelatedPhysiciansStarted;
            ViewModel.LoadRelatedPhysiciansCompleted += ViewModel_LoadRelatedPhysiciansCompleted;
            ViewModel.LoadTextModulesCompleted += ViewModel_LoadTextModulesCompleted;
            ViewModel.LoadTextModulesStarted += ViewModel_LoadTextModulesStarted;
            ViewModel.LoadBillingCertificatesStarted += ViewModel_LoadBillingCertificatesStarted;
            ViewModel.LoadBillingCertificatesCompleted += ViewModel_LoadBillingCertificatesCompleted;
            ViewModel.Initialize(ServiceFactory.GetDataServiceConnection(), ServiceFactory.GetInstance(), GlobalContext.CurrentContext);
            // Text modules are on unless the stored preference says otherwise. Setting this fires
            // a "TextModulesEnabled" change, which runs BindTextModuleVisibility.
            ViewModel.TextModulesEnabled = GlobalContext.CurrentContext.GetPreference<bool>(this, OptionsActivity.PREFERENCE_KEY__USE_TEXT_MODULES, true, true);
        }

        private void TextView_NoModuleFound(object sender, NoModuleFoundEventArgs e)
        {
            // The format string receives the typed code as argument 0 and the entry's type name as
            // argument 1.
            var msg = string.Format(Resources.GetString(Resource.String.TextModuleNotFound), e.Code, ViewModel.TypeName);
            Toast.MakeText(this, msg, ToastLength.Long).Show();
        }

        /// <summary>
        /// Routes view-model property changes to the widget that shows them. Property names not
        /// listed here are ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PersistRequired":
                case "IsBusy":
                    // Save is enabled only while changes are pending and no operation is running,
                    // so both properties refresh the same menu state.
                    SetMenuItemOkState();
                    break;
                case "TextModules":
                    BindTextModules(ViewModel.TextModules);
                    // A null module list is shown with the failure (red) indicator rather than the
                    // empty or loaded one.
                    if (ViewModel.TextModules == null)
                    {
                        SetTextModuleIndicatorState(true);
                    }
                    break;
                case "SelectedDate":
                    BindSelectedDate(ViewModel.SelectedDate);
                    break;
                case "BillingCertificates":
                    BindBillingCertificates(ViewModel.BillingCertificates);
                    break;
                case "MedicalSpecialities":
                    BindMedicalSpecialities(ViewModel.MedicalSpecialities);
                    break;
                case "SelectedSpeciality":
                    BindSelectedSpeciality(ViewModel.SelectedSpeciality);
                    break;
                case "RelatedPhysicians":
                    BindRelatedPhysicians(ViewModel.RelatedPhysicians);
                    break;
                case "SelectedPhysician":
                    BindSelectedPhysician(ViewModel.SelectedPhysician);
                    break;
                case "Text":
                    BindText(ViewModel.Text);
                    break;
                case "TextModulesEnabled":
                    BindTextModuleVisibility(ViewModel.TextModulesEnabled);
                    break;
            }
        }

        /// <summary>
        /// Turns the text-module feature on or off in both places it appears: the replacement
        /// behaviour of the text view and the icon in the action bar. When enabled, the icon is set
        /// to blue without checking whether any modules are loaded.
        /// </summary>
        private void BindTextModuleVisibility(bool visible)
        {
            if (textView != null)
            {
                textView.TextModulesEnabled = visible;
            }
            if (itemTextModules != null)
            {
                if (visible)
                {
                    Control.SetImageDrawable(textModulesImageView, ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_widgets_blue, null));
                }
                else
                {
                    Control.SetImageDrawable(textModulesImageView, null);
                }

                // Hides the whole action view, not just its icon, so a disabled feature leaves no
                // tappable area in the action bar.
                if (itemTextModules.ActionView != null)
                {
                    itemTextModules.ActionView.Visibility = (visible ? ViewStates.Visible : ViewStates.Gone);
                }
            }
        }

        private void BindText(string text)
        {
            RunOnUiThread(() =>
            {
                // Comparing first means a change that started in TextView_TextChanged does not
                // write the same text back into the view.
                if (textView != null
                    && textView.Text != ViewModel.Text)
                {
                    textView.Text = ViewModel.Text;
                }
            });
        }

        private void BindSelectedPhysician(EmployeeInfo physician)
        {
            RunOnUiThread(() =>
            {
                if (physician != null)
                {
                    // The physician is matched by Id against RelatedPhysicians, so GetPosition
                    // receives an item from the same list the adapter was built from. If no Id
                    // matches, the spinner keeps its current selection.
                    var relatedPhysician = ViewModel.RelatedPhysicians.Where(x => x.Id == physician.Id).FirstOrDefault();
                    if (relatedPhysician != null)
                    {
                        var adapter = physicianSpinner.Adapter as EmployeeSpinnerAdapter;
                        if (adapter != null)
                        {
                            physicianSpinner.SetSelection(adapter.GetPosition(relatedPhysician));
                        }
                    }
                }
            });

        }

        private void BindRelatedPhysicians(IEnumerable<EmployeeInfo> physicians)
        {
            RunOnUiThread(() =>
            {
                if (physicians == null)
                {
                    // A null list clears the adapter, and the item-selected handler then does
                    // nothing because its adapter cast yields null.
                    physicianSpinner.Adapter = null;
                    return;
                }
                // A new adapter is built on every change instead of refreshing the old one. Any
                // earlier selection is then reapplied through SelectedPhysician.
                var adapter = new EmployeeSpinnerAdapter(this, physicians, true);
                physicianSpinner.Adapter = adapter;
            });

        }

        private void BindSelectedSpeciality(MedicalSpeciality speciality)
        {
            RunOnUiThread(() =>
            {
                if (speciality != null)
                {
                    // This uses the same Id lookup as BindSelectedPhysician, here against
                    // MedicalSpecialities.
                    var specialty = ViewModel.MedicalSpecialities.Where(x => x.Id == speciality.Id).FirstOrDefault();
                    if (specialty != null)
                    {
                        var adapter = medicalSpecialitiesSpinner.Adapter as MedicalSpecialitiesSpinnerAdapter;
                        if (adapter != null)
                        {
                            medicalSpecialitiesSpinner.SetSelection(adapter.GetPosition(specialty));
                        }
                    }
                }
            });

        }

        private void BindMedicalSpecialities(IEnumerable<MedicalSpeciality> medicalSpecialities)
        {
            RunOnUiThread(() =>
            {
                if (medicalSpecialities == null)
                {
                    medicalSpecialitiesSpinner.Adapter = null;
                    return;
                }
                var adapter = new MedicalSpecialitiesSpinnerAdapter(this, medicalSpecialities);
                medicalSpecialitiesSpinner.Adapter = adapter;
            });

        }

        private void BindSelectedDate(DateTime date)
        {
            RunOnUiThread(() =>
            {
                // The date is shown with the current culture's short date pattern. The button is
                // the only place the date appears.
                Control.SetText(buttonDate, string.Format("{0:d}", date));
            });
        }


        private void BindTextModules(IEnumerable<TextModule> modules)
        {
            RunOnUiThread(() =>
            {
                // Only modules whose TypeInternal is blank (usable with any entry type) or equal
                // to the entry's type are offered. For an entry of type "TXT", modules typed "",
                // "TXT" and "DAT" give the first two. Each one becomes a ReplacementText keyed by
                // its Code.
                if (textView != null && modules != null)
                {
                    textView.SetReplacementList(modules.Where(x => string.IsNullOrWhiteSpace(x.TypeInternal) || x.TypeInternal == ViewModel.TypeInternal)
                                                        .Select(x => new ReplacementText() { Key = x.Code, Text = x.Text }));
                }
            });

        }

        private void BindBillingCertificates(IEnumerable<BillingCertificate> certificates)
        {
            RunOnUiThread(() =>
            {
                if (billingCertSpinner == null)
                {
                    return;
                }

                BillingCertificateSpinnerAdapter adapter = null;
                // The first call creates the adapter. Later calls reuse it and swap its items, so
                // the spinner keeps the same adapter object.
                if (billingCertSpinner.Adapter == null)
                {
                    billingCertSpinner.Adapter = adapter = new BillingCertificateSpinnerAdapter(this, certificates);
                }
                else
                {
                    adapter = billingCertSpinner.Adapter as BillingCertificateSpinnerAdapter;
                    adapter.SetItems(certificates);
                    adapter.NotifyDataSetChanged();

                }

                if (ViewModel.SelectedBillingCertificate != null)
                {
                    // The current selection is looked up by Id in the new list, and the view-model
                    // is pointed at the new list's instance. If the Id is absent, the spinner
                    // position and ViewModel.SelectedBillingCertificate are left as they are.
                    var getBillCert = certificates.Where(x => x.Id == ViewModel.SelectedBillingCertificate.Id).FirstOrDefault();
                    if (getBillCert != null)
                    {
                        // Passing false to SetSelection selects the position without animation.
                        billingCertSpinner.SetSelection(adapter.GetPosition(getBillCert), false);
                        ViewModel.SelectedBillingCertificate = getBillCert;
                    }
                }
            });
        }

        /// <summary>
        /// Counts one more running load and shows the shared loading dialog if none is open. For
        /// example, physicians and billing certificates loading together raise the count to 2 while
        /// only one dialog appears.
        /// </summary>
        private void LoadingStarted()
        {
            lock (loadingLock)
            {
                loadingTasks++;

                // Without a FragmentManager no dialog is created. The count is still raised, so
                // the matching LoadingCompleted keeps the balance.
                if (loadingScreen == null
                    && this.FragmentManager != null)
                {
                    loadingScreen = Control.ShowProgress(this.FragmentManager, Resource.Style.FullScreenDialogStyle, "", Resources.GetString(Resource.String.LoadingData));
                }
            }
        }

        /// <summary>
        /// Counts one load as finished. Only when the count reaches zero is the shared dialog
        /// dismissed. With two loads running, the first completion leaves 1 and the dialog stays
        /// open, and the second brings it to 0 and closes it.
        /// </summary>
        private void LoadingCompleted()
        {
            lock (loadingLock)
            {
                loadingTasks--;

                if (loadingTasks <= 0)
                {
                    // Resets the count to zero, so a completion without a matching start cannot
                    // leave it negative.
                    loadingTasks = 0;

                    var screen = loadingScreen; // ein danach gestartetes Laden zeigt seinen eigenen Fortschritt
                    loadingScreen = null;
                    // The dialog is dismissed on the UI thread because this method can run on the
                    // thread that raised the completion event.
                    RunOnUiThread(() =>
                    {
                        if (screen != null)
                        {
                            screen.Dismiss();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Text-module loading counts toward the shared loading dialog and also starts a rotating
        /// icon in the action bar.
        /// </summary>
        private void ViewModel_LoadTextModulesStarted(object sender, EventArgs e)
        {
            LoadingStarted();

            // start progress indicator
            Control.SetImageDrawable(textModulesImageView, ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.ic_widgets_loading, this.Application.Theme));

            Control.StartAnimation(textModulesImageView, Animations.GetInfiniteRotateAnimation(this));
        }

        private void ViewModel_LoadTextModulesCompleted(object sender, AsyncOperationEventArgs e)
        {
            LoadingCompleted();

            // On failure the feature is switched off in the view-model and in the stored
            // preference, so later starts do not retry automatically until the option is turned
            // back on.
            if (e.Failed)
            {
                RunOnUiThread(() =>
                {
                    // disable text-module usage on loading failures
                    ViewModel.TextModulesEnabled = false;
                    GlobalContext.CurrentContext.SetPreference(this, OptionsActivity.PREFERENCE_KEY__USE_TEXT_MODULES, false);

                    ShowMessage(Resources.GetString(Resource.String.Error), Resources.GetString(Resource.String.TextModulesLoadingFailed));
                });
            }

            // Called on success and on failure, so the rotating icon stops in both cases.
            SetTextModuleIndicatorState(e.Failed);
        }

        /// <summary>
        /// Decides the action-bar icon after a load ends. A failure gives the red icon. A loaded
        /// but empty list gives no icon. Anything else, including a null list without failure,
        /// gives the blue icon.
        /// </summary>
        private void SetTextModuleIndicatorState(bool textModuleLoadingFailed)
        {
            RunOnUiThread(() =>
            {
                // stop progress indicator
                Control.ClearAnimation(textModulesImageView);

                if (textModuleLoadingFailed)
                {
                    Control.SetImageDrawable(textModulesImageView, ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_widgets_red, null));
                }
                else
                {
                    if (ViewModel.TextModules != null && ViewModel.TextModules.Count() == 0)
                    {
                        Control.SetImageDrawable(textModulesImageView, null);
                    }
                    else
                    {
                        Control.SetImageDrawable(textModulesImageView, ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_widgets_blue, null));
                    }
                }
            });
        }

        private void ViewModel_PersistStarted(object sender, EventArgs e)
        {
            // The title and message differ from the loading dialog's, and this dialog is kept in
            // its own field, so saving never shares the load counter.
            dlg = Control.ShowProgress(this.FragmentManager, Resource.Style.FullScreenDialogStyle, Resources.GetString(Resource.String.SavingEntryTitle), Resources.GetString(Resource.String.SavingEntryMessage));
        }

        private void ViewModel_PersistCompleted(object sender, AsyncOperationEventArgs e)
        {
            RunOnUiThread(() =>
            {
                if (dlg != null)
                {
                    dlg.Dismiss();
                    dlg = null;
                }
            });


            // for faster UI changes, navigate back to list activity
            if (!e.Failed)
            {
                NavigateToParent(true);
            }
        }

        private void ViewModel_LoadRelatedPhysiciansStarted(object sender, EventArgs e)
        {
            LoadingStarted();
        }

        private void ViewModel_LoadRelatedPhysiciansCompleted(object sender, AsyncOperationEventArgs e)
        {
            LoadingCompleted();

            // Without a physician list the entry cannot be completed, so a failed load leaves the
            // screen and returns to the parent.
            if (e.Failed)
            {
                NavigateToParent(false);
            }
        }

        private void ViewModel_LoadBillingCertificatesStarted(object sender, EventArgs e)
        {
            LoadingStarted();
        }

        private void ViewModel_LoadBillingCertificatesCompleted(object sender, AsyncOperationEventArgs e)
        {
            LoadingCompleted();
        }

        /// <summary>
        /// Every edit copies the full text into the view-model, which keeps PersistRequired and the
        /// Save item up to date.
        /// </summary>
        private void TextView_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.Text = textView.GetText();
        }

        /// <summary>
        /// Called from several places because whichever of the menu item or the view-model becomes
        /// ready last must apply the state.
        /// </summary>
        private void SetMenuItemOkState()
        {
            if (itemOk == null
                || textView == null)
            {
                return;
            }

            RunOnUiThread(() =>
            {
                // activate 'Save'-item if PersistRequired == TRUE
                itemOk.SetMenuItemState(ViewModel.PersistRequired && !ViewModel.IsBusy);
            });

        }

        private void ButtonDate_Click(object sender, EventArgs e)
        {
            // The context's current date is passed twice along with null. The chosen date goes to
            // SelectedDate and comes back through BindSelectedDate to relabel the button.
            AppDialogs.ShowDatePicker(this, (DateTime newDate) =>
            {
                ViewModel.SelectedDate = newDate;
            }, ViewModel.Context.Now.Date, null, ViewModel.Context.Now.Date);
        }


        private void PhysicianSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var adapter = physicianSpinner.Adapter as EmployeeSpinnerAdapter;
            if (adapter != null)
            {
                // The position from the event indexes the adapter the spinner currently holds, so
                // the item always comes from the list last bound.
                var item = adapter[e.Position];
                ViewModel.SelectedPhysician = item;
            }
        }

        private void MedicalSpecialitiesSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var adapter = medicalSpecialitiesSpinner.Adapter as MedicalSpecialitiesSpinnerAdapter;
            if (adapter != null)
            {
                var item = adapter[e.Position];
                ViewModel.SelectedSpeciality = item;
            }
        }

        private void BillingCertSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var adapter = billingCertSpinner.Adapter as BillingCertificateSpinnerAdapter;
            if (adapter != null)
            {
                var item = adapter[e.Position];
                ViewModel.SelectedBillingCertificate = item;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Setup runs only on the first resume, so returning from TextModulesActivity or
            // another app does not replace an entry being edited.
            if (FirstStart) // show view according to the current state of the view-model
            {
                // A "patientFileEntry" extra carries an existing entry as JSON. Without it, a new
                // entry is built from the date, type and attachment extras.
                var itemDetails = Intent.GetStringExtra("patientFileEntry");
                if (string.IsNullOrWhiteSpace(itemDetails))
                {
                    var effectiveDate = Intent.GetStringExtra("effectiveDate");
                    var effDate = DateTime.Now.Date;
                    // A missing or unparsable date falls back to today. TryParse overwrites
                    // effDate even when it fails, which is why today is assigned again.
                    if (!DateTime.TryParse(effectiveDate, out effDate))
                    {
                        effDate = DateTime.Now.Date;
                    }

                    var typeInternal = Intent.GetStringExtra("typeInternal");
                    if (string.IsNullOrWhiteSpace(typeInternal))
                    {
                        typeInternal = "TXT";
                    }

                    var mimeType = Intent.GetStringExtra("mimeType");
                    var data = Intent.GetByteArrayExtra("data");
                    var name = Intent.GetStringExtra("dataName");
                    // The attachment path is taken only when a mime type is given and there are
                    // bytes; otherwise a plain entry of typeInternal is created.
                    if (!string.IsNullOrWhiteSpace(mimeType) && data.Length > 0)
                    {
                        ViewModel.CreateNewEntry(effDate, name, mimeType, data);
                    }
                    else
                    {
                        ViewModel.CreateNewEntry(typeInternal, effDate);
                    }
                }
                else
                {
                    // load entry data from activity call
                    if (!ViewModel.SetEntryFromJson(itemDetails))
                    {
                        // JSON that the view-model cannot take is replaced by a new "TXT" entry
                        // with the current date and time, not just the date.
                        ViewModel.CreateNewEntry("TXT", DateTime.Now);
                    }
                }

                // The title can only be set once the entry exists, because the type name comes
                // from it.
                SupportActionBar.Title = ViewModel.TypeName;
            }

            // reload text modules whenever we resume from a 'fast-switch' as the context might have changed
            if (ViewModel.TextModules == null
                && ViewModel.TextModulesEnabled)
            {
                ViewModel.LoadTextModules();
            }
            textView.Visibility = ViewStates.Visible;
            imageView.Visibility = ViewStates.Gone;
            // The text view and the image view are reset on every resume and then swapped for
            // image entries. The stored bytes are decoded into a bitmap each time.
            if (ViewModel.IsImageEntry)
            {
                byte[] attachment = ViewModel.GetImage();
                textView.Visibility = ViewStates.Gone;
                imageView.Visibility = ViewStates.Visible;
                imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(attachment, 0, attachment.Length));
            }
            SetMenuItemOkState();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            MenuInflater.Inflate(Resource.Menu.patientFileEntryMenu, menu);

            // The Save item is found here and its state applied at once, because property changes
            // that came before the menu existed could not update it.
            itemOk = menu.FindItem(Resource.Id.boot_menu_item_save);
            SetMenuItemOkState();

            itemTextModules = menu.FindItem(Resource.Id.boot_menu_item_text_modules);
            if (itemTextModules != null)
            {
                // The text-module item gets a custom action view so its icon can be swapped and
                // animated.
                var view = LayoutInflater.Inflate(Resource.Layout.MenuActionItem, null);
                var layout = view.FindViewById<LinearLayout>(Resource.Id.MenuActionItem);
                textModulesImageView = layout.FindViewById<ImageView>(Resource.Id.IMAGEVIEW);
                itemTextModules.SetActionView(layout);
                BindTextModuleVisibility(ViewModel.TextModulesEnabled);
                if (ViewModel.TextModulesEnabled)
                {
                    // This first icon follows the shared list in GlobalContext, not the
                    // view-model's list. Null means the modules are still loading and shows the
                    // rotating icon. An empty list shows no icon, and any modules show the blue
                    // icon.
                    if (GlobalContext.CurrentContext.TextModules == null)
                    {
                        Control.SetImageDrawable(textModulesImageView, ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.ic_widgets_loading, null));
                        Control.StartAnimation(textModulesImageView, Animations.GetInfiniteRotateAnimation(this));
                    }
                    else
                    {
                        if (GlobalContext.CurrentContext.TextModules.Count() == 0)
                        {
                            Control.SetImageDrawable(textModulesImageView, null);
                        }
                        else
                        {
                            Control.SetImageDrawable(textModulesImageView, ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.ic_widgets_blue, null));
                        }
                    }

                    // A custom action view does not pass taps to OnOptionsItemSelected by itself,
                    // so the tap is forwarded there, except for image entries, which have no text
                    // to insert into. The handler is only attached if the feature is on when the
                    // menu is built.
                    layout.Click += (object s, EventArgs e) =>
                    {
                        if (ViewModel.IsImageEntry)
                        {
                            return;
                        }
                        OnOptionsItemSelected(itemTextModules);
                    };                    
                }
            }
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The base call's return value is ignored. The switch below decides what is returned.
            base.OnOptionsItemSelected(item);

            switch (item.ItemId)
            {
                case Android.Resource.Id.Home: // home/up button selected
                    Leave();
                    return true;
                case Resource.Id.boot_menu_item_save:
                    PersistCurrentEntry();
                    return true;
                case Resource.Id.boot_menu_item_text_modules:
                    // toggle TextModules visibility                        
                    if (ViewModel.TextModulesEnabled)
                    {
                        if (ViewModel.TextModules == null
                            || ViewModel.TextModules.Count() == 0)
                        {
                            ViewModel.ReloadTextModules(); // reload eventually missing text modules
                        }
                        else
                        {
                            TextModulesActivity.StartForResult(this, ViewModel.TypeInternal, GlobalContext.REQUEST_CODE_TEXT_MODULE);
                        }
                    }
                    return true;
                default:
                    return false;
            }
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            // Only a successful text-module pick is handled here. It returns before the base call,
            // and every other result goes to the base class.
            if (resultCode == Result.Ok
                && requestCode == GlobalContext.REQUEST_CODE_TEXT_MODULE)
            {
                if (textView != null)
                {
                    // The picker returns the chosen module as JSON under "selectedTextModule". Its
                    // Text is inserted into the text view.
                    var selectedModule = Converter.Deserialize<TextModule>(data.GetStringExtra("selectedTextModule"));
                    textView.InsertText(selectedModule.Text);
                }
                return;
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        private void PersistCurrentEntry()
        {
            ViewModel.Persist();
        }

        /// <summary>
        /// Shared by the Up button and the Back key. While an operation is running, the request to
        /// leave is ignored.
        /// </summary>
        private void Leave()
        {
            if (ViewModel.IsBusy)
            {
                return;
            }

            if (ViewModel.PersistRequired)
            {
                // Cancel keeps the user on the screen, and No discards the changes and leaves. Yes
                // only starts the save, and leaving then happens in ViewModel_PersistCompleted if
                // the save succeeds.
                Action<AlertDialog> handleNothingAction = delegate (AlertDialog dlg)
                {
                };
                Action<AlertDialog> handleNoAction = delegate (AlertDialog dlg)
                {
                    NavigateToParent(false);
                };
                Action<AlertDialog> handleSaveAction = delegate (AlertDialog dlg)
                {
                    PersistCurrentEntry();
                };

                AppDialogs.ShowThreeButtonDialog(this,
                                                string.Format("{0}?", Resources.GetString(Resource.String.SaveChangesTitle)),
                                                Resources.GetString(Resource.String.SaveChangesMessage),
                                                Resources.GetString(Resource.String.Yes),
                                                Resources.GetString(Resource.String.Cancel),
                                                Resources.GetString(Resource.String.No),
                                                handleSaveAction,
                                                handleNothingAction,
                                                handleNoAction);
            }
            else
            {
                NavigateToParent(false);
            }
        }

        /// <summary>
        /// Replaces the default Back behaviour of finishing the activity, so unsaved changes are
        /// always checked first.
        /// </summary>
        public override void OnBackPressed()
        {
            Leave();
        }

        /// <summary>
        /// Opens the patient file list again instead of finishing. On a tablet in landscape the
        /// list is told that MainActivity is its parent; otherwise PatientDetailsActivity is. The
        /// selected date and ids let the list show the right patient and period.
        /// </summary>
        private void NavigateToParent(bool newEntryAdded)
        {
            var parentType = typeof(PatientDetailsActivity);
            if (DeviceHelper.IsLandscape(this) && DeviceHelper.IsTablet(this))
            {
                parentType = typeof(MainActivity);
            }
            PatientFileActivity.NavigateTo(this, newEntryAdded, ViewModel.PatientId,
                                            ViewModel.PracticeId, ViewModel.Context.ConfigurationId, ViewModel.SelectedDate, parentType);
        }

        #region ISharedPreferenceChangeListener Implementation
        
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // Only the text-module preference is handled. Assigning it raises
            // "TextModulesEnabled", which shows or hides the feature through
            // BindTextModuleVisibility.
            if (key == OptionsActivity.PREFERENCE_KEY__USE_TEXT_MODULES)
            {
                ViewModel.TextModulesEnabled = GlobalContext.CurrentContext.GetPreference<bool>(this, key, true, true);
                return;
            }
        }

        #endregion
    }
}
