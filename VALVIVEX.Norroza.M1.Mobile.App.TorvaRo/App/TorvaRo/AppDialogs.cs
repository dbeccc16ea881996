/*
 * Builds and shows the app's modal dialogs: a connection form for two identifiers, a timespan
 * radio chooser, a file-type multi-select list, generic two- and three-button confirmations, and a
 * date picker. Most methods create an AlertDialog with no built-in buttons, add their own buttons
 * whose handlers cancel or dismiss first and then run an optional callback, and show it wrapped in
 * a MessageDialog through the activity's FragmentManager. The timespan and file-type dialogs fill
 * their views in show listeners, once the layout exists. Those listeners keep the current
 * selection in the static fields below, which the positive buttons read later. A second dialog of
 * the same kind therefore replaces the state the first one reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using EServiceProxy;
using Java.Util;
using Activity = Android.App.Activity;
using ClientModel = VALVIVEX.Norroza.M1.Mobile.ClientModel;
using Object = Java.Lang.Object;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
  public static class AppDialogs
    {
        /// <summary>
        /// Period name chosen in the timespan dialog. It is set to the initial choice by the show
        /// listener and overwritten by each radio click. The positive button saves it as a
        /// preference.
        /// </summary>
        private static string patientFileTimespan;
        /// <summary>
        /// Adapter created by the file-type show listener, from which the Done button reads the
        /// checked items. Until a file-type dialog has been shown it stays null, and Done then
        /// skips the callback.
        /// </summary>
        private static PatientFileTypeListViewAdapter patientFileTypeAdapter;

        /// <summary>
        /// Builds the form in code: an HTML label with tappable links, then two single-line fields
        /// prefilled with the current values. OK saves both entries as preferences and resets the
        /// session only if either value changed. The patient image cache is cleared only if the ID
        /// changed, and the connection string is always rebuilt from the entries.
        /// </summary>
        public static void ShowEServiceConfiguration(Activity context, string labelText, string lifeid, string lifeServer)
        {
            var infoMsg = Html.FromHtml(labelText);

            var dlg = MessageDialog.CreateAlertDialog(
                context,
                Resource.Style.AppTheme_Dialog,
                context.Resources.GetString(Resource.String.dialog_service_configuration_title),
                (string)null, MessageDialog.Buttons.None);


            LinearLayout topLayoutContainer = new LinearLayout(context);
            LinearLayout.LayoutParams topLayoutContainerParams = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);

            topLayoutContainer.LayoutParameters = topLayoutContainerParams;
            topLayoutContainer.Orientation = Orientation.Vertical;


            // The dimension resource is passed through DeviceHelper.GetDimension as Dip. The same
            // padding is used on three sides of the container and below the info text, with the
            // container's bottom left at zero.
            int padding = (int)DeviceHelper.GetDimension(dlg.Context, ComplexUnitType.Dip, context.Resources.GetDimension(Resource.Dimension.configuration_margin));
                
            topLayoutContainer.SetPadding(padding, padding, padding, 0);

            TextView infoField = new TextView(context);
            infoField.LinksClickable = true;
            // The movement method is what lets the anchor spans produced by Html.FromHtml react to
            // taps.
            infoField.MovementMethod = LinkMovementMethod.Instance;
            infoField.SetText(infoMsg, TextView.BufferType.Normal);

            infoField.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            infoField.SetPadding(0, 0, 0, padding);
            infoField.SetTextColor(context.Resources.GetColor(Resource.Color.clr_dialogTextColor));
            topLayoutContainer.AddView(infoField);

            var lifeIdHeader = new TextView(dlg.Context);
            lifeIdHeader.SetText(Resource.String.dialog_service_configuration_lifeid);
            var editTextLifeId = new EditText(dlg.Context);
            editTextLifeId.SetSingleLine(true);

            var lifeServerIdHeader = new TextView(dlg.Context);
            lifeServerIdHeader.SetText(Resource.String.dialog_service_configuration_lifeserverid);
            var editTextLifeServer = new EditText(dlg.Context);
            editTextLifeServer.SetSingleLine(true);

            // This single LayoutParams object is shared by both edit fields, so changing the
            // margin affects both.
            var textBoxParams = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            int textMargin = (int)DeviceHelper.GetDimension(dlg.Context, ComplexUnitType.Dip, context.Resources.GetDimension(Resource.Dimension.config_textfield_margin_bottom));
            textBoxParams.BottomMargin = textMargin;

            editTextLifeId.LayoutParameters = textBoxParams;
            editTextLifeServer.LayoutParameters = textBoxParams;

            topLayoutContainer.AddView(lifeIdHeader);
            topLayoutContainer.AddView(editTextLifeId);
            topLayoutContainer.AddView(lifeServerIdHeader);
            topLayoutContainer.AddView(editTextLifeServer);

            dlg.SetView(topLayoutContainer);

            // The fields start from the values passed in, and the OK handler compares its edits
            // against these same arguments.
            editTextLifeId.Append(lifeid);
            editTextLifeServer.Append(lifeServer);

            //Added Negative and positive button
            dlg.SetButton((int)DialogButtonType.Negative, context.Resources.GetString(Resource.String.dialog_mobilenumber_cancel),
                (source, args) => { dlg.Cancel(); });

            dlg.SetButton((int)DialogButtonType.Positive, context.Resources.GetString(Resource.String.dialog_two_button_ok),
                (source, args) => {
                    string eLifeId = editTextLifeId.Text;
                    string eLifeServer = editTextLifeServer.Text;
                    GlobalContext.CurrentContext.SetPreference(context, "VALVIVEX_LIFE_ID",
                        eLifeId, true);
                    GlobalContext.CurrentContext.SetPreference(context, "VALVIVEX_LIFE_SERVER",
                        eLifeServer, true);

                    // With an unchanged ID but a new server, the session is reset and the image
                    // cache is kept. With both unchanged, neither happens.
                    if (lifeid != eLifeId || lifeServer != eLifeServer)
                    {
                        ServiceFactory.GetDataServiceConnection().ResetSession();

                        if (lifeid != eLifeId)
                        {
                            GlobalContext.CurrentContext.PatientImageCache.Clear();
                        }
                    }


                    // Runs on every OK press, even when nothing was edited.
                    ServiceFactory.GetDataServiceConnection().ConnectionString = ServiceFactory.CreateConnectionString(eLifeServer, eLifeId);

                    dlg.Dismiss();
                });

            var displayDlg = new MessageDialog(dlg, Resource.Style.AppTheme_Dialog);
            displayDlg.Show(context.FragmentManager, null);

        }

        /// <summary>
        /// Inflates the timespan layout. The matching radio button is checked in the show listener.
        /// OK stores the static selection under the timespan preference key, dismisses, and calls
        /// onPositive. Cancel calls onNegative after cancelling.
        /// </summary>
        public static void ShowPatientFileTimespanConfiguration(Activity context, string labelText, string medicalDataTimeSpan, Action<AlertDialog> onPositive = null, Action<AlertDialog> onNegative = null)
        {


            var dlg = MessageDialog.CreateAlertDialog(
                context,
                Resource.Style.AppTheme_Dialog,
                context.Resources.GetString(Resource.String.dialog_patientfiletimespan_title),
                Resource.Layout.D_PatientFileTimespanConfig,
                MessageDialog.Buttons.None);

            //Added Negative and positive button
            dlg.SetButton((int)DialogButtonType.Negative, context.Resources.GetString(Resource.String.dialog_mobilenumber_cancel),
                (source, args) => {
                    dlg.Cancel();
                    onNegative?.Invoke(dlg);
                });

            dlg.SetButton((int)DialogButtonType.Positive, context.Resources.GetString(Resource.String.dialog_two_button_ok),
                (source, args) => {
                    // Saves whatever the static field holds at this moment: the initial value from
                    // OnShow or the last radio clicked.
                    GlobalContext.CurrentContext.SetPreference(context, OptionsActivity.PREFERENCE_KEY__MEDICAL_DATA_TIMESPAN, patientFileTimespan, true);
                   
                    dlg.Dismiss();

                    onPositive?.Invoke(dlg);
                });

            // The radio buttons are looked up in OnShow, when the dialog's content view has been
            // created from the layout.
            dlg.SetOnShowListener(new MedicalDataTimeSpanShowListener(medicalDataTimeSpan));

            var displayDlg = new MessageDialog(dlg, Resource.Style.AppTheme_Dialog);
            displayDlg.Show(context.FragmentManager, null);
        }

        /// <summary>
        /// Both button labels are required and shown upper-cased. Each button closes the dialog
        /// first, so the callback receives a dialog that is already cancelled or dismissed. Leaving
        /// out a callback just closes the dialog.
        /// </summary>
        public static void ShowTwoButtonDialog(Activity context, string title, string message, string positiveText, string negativeText, Action<AlertDialog> onPositive = null, Action<AlertDialog> onNegative = null)
        {
            if (positiveText == null)
            {
                throw new System.ArgumentNullException("positiveText");
            }

            if (negativeText == null)
            {
                throw new ArgumentNullException("negativeText");
            }

            var dlg = MessageDialog.CreateAlertDialog(
                context,
                Resource.Style.AppTheme_Dialog,
                title,
                message,
                MessageDialog.Buttons.None);

            //Added Negative and positive button
            dlg.SetButton((int)DialogButtonType.Negative, negativeText.ToUpper(),
                (source, args) => {
                    dlg.Cancel();
                    onNegative?.Invoke(dlg);
                });

            dlg.SetButton((int)DialogButtonType.Positive, positiveText.ToUpper(),
                (source, args) => { dlg.Dismiss();

                    onPositive?.Invoke(dlg);
                });



            var displayDlg = new MessageDialog(dlg, Resource.Style.AppTheme_Dialog);
            displayDlg.Show(context.FragmentManager, null);
        }

        /// <summary>
        /// The three-button version works the same way. The neutral button cancels like the
        /// negative one and differs only in the callback it runs.
        /// </summary>
        public static void ShowThreeButtonDialog(Activity context, string title, string message, string positiveText, string negativeText, string neutralText, Action<AlertDialog> onPositive = null, Action<AlertDialog> onNegative = null, Action<AlertDialog> onNeutral = null)
        {
            if (positiveText == null)
            {
                throw new System.ArgumentNullException("positiveText");
            }

            if (negativeText == null)
            {
                throw new ArgumentNullException("negativeText");
            }

            if (neutralText == null)
            {
                throw new ArgumentNullException("neutralText");
            }

            var dlg = MessageDialog.CreateAlertDialog(
                context,
                Resource.Style.AppTheme_Dialog,
                title,
                message,
                MessageDialog.Buttons.None);

            //Added neutral, negative and positive button
            dlg.SetButton((int)DialogButtonType.Neutral, neutralText.ToUpper(),
                (source, args) => {
                    dlg.Cancel();
                    onNeutral?.Invoke(dlg);
                });

            dlg.SetButton((int)DialogButtonType.Negative, negativeText.ToUpper(),
                (source, args) => {
                    dlg.Cancel();
                    onNegative?.Invoke(dlg);
                });

            dlg.SetButton((int)DialogButtonType.Positive, positiveText.ToUpper(),
                (source, args) => {
                    dlg.Dismiss();

                    onPositive?.Invoke(dlg);
                });
          

            var displayDlg = new MessageDialog(dlg, Resource.Style.AppTheme_Dialog);
            displayDlg.Show(context.FragmentManager, null);
        }
        
        /// <summary>
        /// Opens today's date, at midnight, when no initial date is given. The bounds are applied
        /// twice: to the native picker, and again by clamping the chosen date before onDone. onDone
        /// only fires when a date is set, not on cancel.
        /// </summary>
        public static void ShowDatePicker(Activity context, Action<DateTime> onDone, DateTime? initialDate, DateTime? minDate, DateTime? maxDate)
        {
            var tmpDate = (initialDate != null) ? initialDate.Value : DateTime.Now.Date;
            var dlg = new DatePickerDialog(context,
                new EventHandler<DatePickerDialog.DateSetEventArgs>((s, args) =>
                {
                    if (onDone != null)
                    {
                        var d = args.Date;

                        // Clamps into [minDate, maxDate]. If minDate is later than maxDate, the
                        // maxDate check runs second and wins.
                        if (minDate != null && d < minDate)
                        {
                            d = minDate.Value;
                        }

                        if (maxDate != null && d > maxDate)
                        {
                            d = maxDate.Value;
                        }

                        onDone(d);
                    }
                }),
                tmpDate.Year,
                tmpDate.Month - 1,
                tmpDate.Day);

            if (minDate != null)
            {
                // This Java Date constructor takes years since 1900 and a zero-based month, so
                // year 2000 becomes 100. Time gives milliseconds since the epoch for local
                // midnight of that day.
                dlg.DatePicker.MinDate = new Java.Util.Date(
                    minDate.Value.Year - 1900,
                    minDate.Value.Month - 1,
                    minDate.Value.Day)
                    .Time;
            }

            if (maxDate != null)
            {
                dlg.DatePicker.MaxDate = new Java.Util.Date(
                    maxDate.Value.Year - 1900,
                    maxDate.Value.Month - 1,
                    maxDate.Value.Day)
                    .Time;
            }
            
            // Shown directly, not wrapped in a MessageDialog.
            dlg.Show();
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the instance can be handed to Android as a native
        /// listener. It checks the button for the given timespan and wires the radio clicks.
        /// </summary>
        private class MedicalDataTimeSpanShowListener : Object, IDialogInterfaceOnShowListener 
        {
            private string medicalDataTimeSpan = string.Empty;

            public MedicalDataTimeSpanShowListener(string medicalDataTimeSpan)
            {
                this.medicalDataTimeSpan = medicalDataTimeSpan;
            }

            public void OnShow(IDialogInterface dialog)
            {
                var dlg = dialog as AlertDialog;
                var oneMonthRadioButton = dlg.FindViewById<RadioButton>(Resource.Id.rbOneMonth);
                var threeMonthsRadioButton = dlg.FindViewById<RadioButton>(Resource.Id.rbThreeMonths);
                var sixMonthsRadioButton = dlg.FindViewById<RadioButton>(Resource.Id.rbSixMonths);
                var oneYearRadioButton = dlg.FindViewById<RadioButton>(Resource.Id.rbOneYear);

                Period retrievedMedicalDataTimeSpan = Period.OneMonth;
                // Parsing ignores case. Values outside the four cases handled below check the
                // one-month button.
                Enum.TryParse<Period>(this.medicalDataTimeSpan, true, out retrievedMedicalDataTimeSpan);

                switch(retrievedMedicalDataTimeSpan)
                {
                    case Period.OneMonth:
                        oneMonthRadioButton.Checked = true;
                        break;
                    case Period.ThreeMonth:
                        threeMonthsRadioButton.Checked = true;
                        break;
                    case Period.SixMonth:
                        sixMonthsRadioButton.Checked = true;
                        break;
                    case Period.TwelveMonth:
                        oneYearRadioButton.Checked = true;
                        break;
                    default:
                        oneMonthRadioButton.Checked = true;
                        break;
                }

                //Sets the default (checked) value
                patientFileTimespan = retrievedMedicalDataTimeSpan.ToString();

                // Handlers are added every time OnShow runs, and each click overwrites the static
                // field.
                oneMonthRadioButton.Click += medicalDataTimeSpanRadio_Click;
                threeMonthsRadioButton.Click += medicalDataTimeSpanRadio_Click;
                sixMonthsRadioButton.Click += medicalDataTimeSpanRadio_Click;
                oneYearRadioButton.Click += medicalDataTimeSpanRadio_Click;
            }
        }

        /// <summary>
        /// Maps the clicked button's resource id to a Period name. An unknown id falls back to
        /// OneMonth.
        /// </summary>
        static void medicalDataTimeSpanRadio_Click(object sender, EventArgs e)
        {
            var radioButton = (RadioButton)sender;

            if (radioButton != null)
            {
                switch (radioButton.Id)
                {
                    case Resource.Id.rbOneMonth:
                        patientFileTimespan = Period.OneMonth.ToString();
                        break;
                    case Resource.Id.rbThreeMonths:
                        patientFileTimespan = Period.ThreeMonth.ToString();
                        break;
                    case Resource.Id.rbSixMonths:
                        patientFileTimespan = Period.SixMonth.ToString();
                        break;
                    case Resource.Id.rbOneYear:
                        patientFileTimespan = Period.TwelveMonth.ToString();
                        break;
                    default:
                        patientFileTimespan = Period.OneMonth.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Done dismisses the dialog, then passes the adapter's checked items to onPositive. The
        /// list is filled in the show listener from fileTypes, sorted by Type.
        /// </summary>
        public static void ShowPatientFileTypeSelection(Activity context, string labelText, IEnumerable<ClientModel.PatientFileType> fileTypes, Action<AlertDialog, ClientModel.PatientFileType[]> onPositive = null, Action<AlertDialog> onNegative = null)
        {
            var dlg = MessageDialog.CreateAlertDialog(
               context,
               Resource.Style.AppTheme_Dialog,
               context.Resources.GetString(Resource.String.dialog_patientfilefilter_title),
               Resource.Layout.D_PatientFileTypeFilter,
               MessageDialog.Buttons.None);

            //Added Negative and positive button
            dlg.SetButton((int)DialogButtonType.Negative, context.Resources.GetString(Resource.String.dialog_mobilenumber_cancel),
                (source, args) => {
                    dlg.Cancel();
                    onNegative?.Invoke(dlg);
                });

            dlg.SetButton((int)DialogButtonType.Positive, context.Resources.GetString(Resource.String.dialog_patientfilefilter_done),
                (source, args) =>
                {
                    dlg.Dismiss();

                    if (onPositive != null && patientFileTypeAdapter != null)
                    {
                        onPositive(dlg, patientFileTypeAdapter.GetCheckedItems());
                    }
                });

            dlg.SetOnShowListener(new PatientFileTypeShowListener(context, fileTypes));

            var displayDlg = new MessageDialog(dlg, Resource.Style.AppTheme_Dialog);
            displayDlg.Show(context.FragmentManager, null);
        }

        /// <summary>
        /// Holds the sorted file types and the activity until the dialog is shown, then builds the
        /// list adapter.
        /// </summary>
        private class PatientFileTypeShowListener : Object, IDialogInterfaceOnShowListener
        { 
            private IEnumerable<ClientModel.PatientFileType> fileTypes;

            private ListView listView;

            private Activity activity;

            public PatientFileTypeShowListener(Activity context, IEnumerable<ClientModel.PatientFileType> fileTypes)
            {
                if (fileTypes != null)
                {
                    // OrderBy is deferred, so sorting happens when the adapter enumerates the
                    // sequence. A null input leaves the field null.
                    this.fileTypes = fileTypes.OrderBy(x => x.Type);
                }
                this.activity = context;
            }

            public void OnShow(IDialogInterface dialog)
            {
                var alertDlg = dialog as AlertDialog;
                if (alertDlg != null)
                {
                    listView = alertDlg.FindViewById<ListView>(Resource.Id.dialog_list);
                }

                if (listView != null)
                {
                    // A new adapter is built on each show and replaces the static one that the
                    // Done button reads.
                    patientFileTypeAdapter = new PatientFileTypeListViewAdapter(this.activity, this.fileTypes, true, false);
                    listView.Adapter = patientFileTypeAdapter;
                    // Asks the list to redraw its rows from the new adapter.
                    patientFileTypeAdapter.NotifyDataSetChanged();
                }
            }
        }
    }
}
