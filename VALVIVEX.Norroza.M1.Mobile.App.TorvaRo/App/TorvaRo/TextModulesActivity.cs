/*
 * Lets the user pick a text module for the internal type handed in by StartForResult. OnCreate
 * builds a TextModulesViewModel on the shared service connection, shows its TextModules through an
 * adapter and filters that adapter as the filter text changes. A tap returns the tapped module
 * serialized to JSON with Result.Ok and closes the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	/// <summary>
	/// Lists the text modules of a file entry type; the chosen module is returned as JSON in the extra "selectedTextModule".
	/// </summary>
	[Activity(Label = "TextModulesActivity", ParentActivity = typeof(PatientFileEntryActivity), ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class TextModulesActivity : ViewModelActivity<TextModulesViewModel>
	{
		private EditText editTextFilter;
		private ListView listViewTextModules;
		private TextModuleListViewAdapter adapter;

		/// <summary>
		/// The caller receives the result in OnActivityResult under the request code it passes
		/// here.
		/// </summary>
		public static void StartForResult(Activity caller, string typeInternal, int requestCode)
		{
			var intent = new Intent(caller, typeof(TextModulesActivity));
			intent.PutExtra("typeInternal", typeInternal);
			caller.StartActivityForResult(intent, requestCode);
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.activity_textmodules);

			ViewModel = new TextModulesViewModel();
			ViewModel.Initialize(ServiceFactory.GetDataServiceConnection(), ServiceFactory.GetInstance(), GlobalContext.CurrentContext);
			// Reads the extra that StartForResult set; it is null if the activity was started
			// another way.
			ViewModel.TypeInternal = Intent.GetStringExtra("typeInternal");

			adapter = new TextModuleListViewAdapter(this, ViewModel.TextModules);

			listViewTextModules = FindViewById<ListView>(Resource.Id.listViewTextModules);
			listViewTextModules.Adapter = adapter;
			listViewTextModules.ItemClick += ListViewTextModules_ItemClick;

			editTextFilter = FindViewById<EditText>(Resource.Id.editTextFilter);
			editTextFilter.TextChanged += EditTextFilter_TextChanged;
		}

		private void EditTextFilter_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			// Each text change reruns the adapter's filter with the whole current text.
			adapter.Filter.InvokeFilter(Control.GetText(editTextFilter));
		}

		private void ListViewTextModules_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			var data = new Intent();
			// The position is looked up in the same adapter the list shows, so the item matches
			// the tapped, possibly filtered, row.
			data.PutExtra("selectedTextModule", Converter.Serialize(adapter[e.Position]));

			SetResult(Result.Ok, data);
			Finish();
		}
	}
}
