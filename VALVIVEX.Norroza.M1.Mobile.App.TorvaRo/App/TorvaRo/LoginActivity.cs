/*
 * Runs the login sequence as a chain of LoginViewModel calls and their completion events: the
 * login button leads to Activate, then Authenticate. Once authentication succeeds, the
 * establishments are listed. Choosing one lists the user configurations, and choosing a
 * configuration starts LoadConfiguration. When that completes, the patient file types are stored
 * in the global context, MainActivity opens and this activity finishes. UI changes inside the
 * completion handlers are wrapped in RunOnUiThread.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	/// <summary>
	/// Start screen: activation and login with the Life ID and server of the eService settings, then the choice of
	/// establishment and user configuration. Opens the MainActivity once the configuration is loaded.
	/// </summary>
	[Activity(Label = "TorvaRo", MainLauncher = true, Icon = "@drawable/Icon", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class LoginActivity : ViewModelActivity<LoginViewModel>
	{
		/// <summary>
		/// Views looked up once in OnCreate and used by the click and completion handlers.
		/// </summary>
		private EditText editTextUser;
		private EditText editTextPassword;
		private Button buttonLogin;
		private ListView listViewEstablishments;
		private ListView listViewConfigurations;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.activity_login);

			editTextUser = FindViewById<EditText>(Resource.Id.editTextUser);
			editTextPassword = FindViewById<EditText>(Resource.Id.editTextPassword);
			buttonLogin = FindViewById<Button>(Resource.Id.buttonLogin);
			listViewEstablishments = FindViewById<ListView>(Resource.Id.listViewEstablishments);
			listViewConfigurations = FindViewById<ListView>(Resource.Id.listViewConfigurations);

			buttonLogin.Click += ButtonLogin_Click;
			FindViewById<Button>(Resource.Id.buttonEServiceSettings).Click += (sender, e) => NavigateTo<EServiceSettingsActivity>();
			listViewEstablishments.ItemClick += ListViewEstablishments_ItemClick;
			listViewConfigurations.ItemClick += ListViewConfigurations_ItemClick;

			// Both settings default to true and are copied into the global context before any list
			// or text module is used.
			GlobalContext.CurrentContext.LoadPatientPreviewImages = GlobalContext.CurrentContext.GetPreference(this, OptionsActivity.PREFERENCE_KEY__LOAD_IMAGES, true, true);
			GlobalContext.CurrentContext.TextModulesEnabled = GlobalContext.CurrentContext.GetPreference(this, OptionsActivity.PREFERENCE_KEY__USE_TEXT_MODULES, true, true);

			// The completion handlers are attached before Initialize, so none of the later events
			// is missed.
			ViewModel = new LoginViewModel();
			ViewModel.ActivationCompleted += ViewModel_ActivationCompleted;
			ViewModel.AuthenticationCompleted += ViewModel_AuthenticationCompleted;
			ViewModel.LoadConfigurationCompleted += ViewModel_LoadConfigurationCompleted;
			ViewModel.Initialize(ServiceFactory.GetDataServiceConnection(), ServiceFactory.GetInstance(), GlobalContext.CurrentContext);

			var deviceInfo = DeviceHelper.GetDeviceInfo(this);
			ViewModel.DeviceId = deviceInfo.Id;
			ViewModel.DeviceName = deviceInfo.Name;

			// Prefills the user field with the user name the view model holds after Initialize.
			Control.SetText(editTextUser, ViewModel.User);
		}

		private void ButtonLogin_Click(object sender, EventArgs e)
		{
			// Life ID and server are read on every click, so changes made in the eService settings
			// apply to the next login attempt.
			var lifeId = GlobalContext.CurrentContext.GetPreference<string>(this, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_ID, null, true);
			var lifeServer = GlobalContext.CurrentContext.GetPreference<string>(this, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_SERVER, "server.example", true);
			ServiceFactory.GetDataServiceConnection().ConnectionString = ServiceFactory.CreateConnectionString(lifeServer, lifeId);

			// Clears the lists of an earlier login so that no stale establishment or configuration
			// can be picked.
			listViewEstablishments.Adapter = null;
			listViewConfigurations.Adapter = null;

			ViewModel.User = Control.GetText(editTextUser);
			ViewModel.Password = Control.GetText(editTextPassword);

			// The button stays disabled until activation fails or authentication completes, which
			// prevents a second login from starting meanwhile.
			buttonLogin.Enabled = false;
			ViewModel.Activate();
		}

		private void ViewModel_ActivationCompleted(object sender, AsyncOperationEventArgs e)
		{
			// When activation fails, only the button is re-enabled; authentication does not start.
			if (e.Failed)
			{
				RunOnUiThread(() => buttonLogin.Enabled = true);
				return;
			}

			ViewModel.Authenticate();
		}

		private void ViewModel_AuthenticationCompleted(object sender, AsyncOperationEventArgs e)
		{
			RunOnUiThread(() =>
			{
				// Re-enabled in every outcome. A failed call returns without a message, while a
				// completed call that did not authenticate shows the authentication message.
				buttonLogin.Enabled = true;

				if (e.Failed)
				{
					return;
				}

				if (!ViewModel.IsAuthenticated)
				{
					ShowMessage(Resources.GetString(Resource.String.AuthenticationException), Resources.GetString(Resource.String.AuthenticationExceptionMessage));
					return;
				}

				if (ViewModel.Establishments != null)
				{
					// Each establishment becomes a row labelled with its name. The Practice object
					// itself is kept in Tag so the click handler can read it back.
					listViewEstablishments.Adapter = new PlainListViewAdapter(this, ViewModel.Establishments.Select(x => new PlainListViewItem() { Label = x.Name, Tag = x }));
				}
			});
		}

		private void ListViewEstablishments_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Reads the Practice back from the clicked row's Tag. It must be set before
			// LoadConfiguration runs.
			ViewModel.SelectedEstablishment = (Practice)((PlainListViewAdapter)listViewEstablishments.Adapter)[e.Position].Tag;

			if (ViewModel.UserConfigurations != null)
			{
				// Configurations are listed only after an establishment has been chosen.
				listViewConfigurations.Adapter = new PlainListViewAdapter(this, ViewModel.UserConfigurations.Select(x => new PlainListViewItem() { Label = x.Name, Tag = x }));
			}
		}

		private void ListViewConfigurations_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The configuration id from the row's Tag is passed to the view model before loading
			// starts.
			ViewModel.ConfigurationId = ((UserConfigurationInfo)((PlainListViewAdapter)listViewConfigurations.Adapter)[e.Position].Tag).Id;
			ViewModel.LoadConfiguration();
		}

		private void ViewModel_LoadConfigurationCompleted(object sender, AsyncOperationEventArgs e)
		{
			// On failure the user stays on the login screen and can pick a configuration again.
			if (e.Failed)
			{
				return;
			}

			// the file types of the configuration, with the order and visibility stored on this device
			GlobalContext.CurrentContext.PatientFileTypes = PatientFileType.Update(
				((PatientFileTypesResponse)e.Response).PatientFileTypes,
				GlobalContext.CurrentContext.GetPatientFilesTypes(GlobalContext.CurrentContext.ConfigurationId)).ToArray();

			// Finish removes the login screen, so going back from MainActivity does not return
			// here.
			RunOnUiThread(() =>
			{
				NavigateTo<MainActivity>();
				Finish();
			});
		}
	}
}
