/*
 * Generic activity bound to a view model of type T. Assigning ViewModel subscribes the activity to
 * the view model's four error events, and each handler routes into the dialog helpers inherited
 * from ActivityBase. Task faults, failed responses and exceptions therefore appear as message
 * dialogs, while API compatibility results pick a version-issue message.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidApplication = Android.App.Application;
using VALVIVEX.Norroza.M1.Mobile.Common.Android;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using Exception = System.Exception;
using Android.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.App;
using Java.Lang;
using System.Threading.Tasks;
using Android.Graphics;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class ViewModelActivity<T> : ActivityBase where T : ViewModelBase
	{
		T _viewModel;
		protected T ViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				// Assigning the same instance again is skipped, so its handlers are not attached
				// twice; a null value only clears the field.
				if (_viewModel != value)
				{
					_viewModel = value;

					if (_viewModel != null)
					{
						_viewModel.ResponseTaskError += _viewModel_ResponseTaskError;
						_viewModel.TaskError += _viewModel_TaskError;
						_viewModel.Error += _viewModel_Error;
						_viewModel.PatientApiCompatibilityIssue += _viewModel_PatientApiCompatibilityIssue;
					}
				}
			}
		}


		void _viewModel_PatientApiCompatibilityIssue(object sender, ApiCompareResult e)
		{
			// DifferentApis shows nothing; any value outside the four listed cases is passed to
			// HandleException as a NotSupportedException, whose text then appears in the generic
			// dialog.
			switch (e)
			{
				case ApiCompareResult.ClientIsNever:
					Control.ShowMessage(FragmentManager, GenericMessageDialog.ID,
						Resources.GetString(Resource.String.VersionIssue), Resources.GetString(Resource.String.VersionIssue_AppHigherThanPatient), MessageDialog.Buttons.OK, false);
					break;
				case ApiCompareResult.ClientIsOlder:
					Control.ShowMessage(FragmentManager, GenericMessageDialog.ID,
						Resources.GetString(Resource.String.VersionIssue), Resources.GetString(Resource.String.VersionIssue_PatientHigherThanApp), MessageDialog.Buttons.OK, false);
					break;
				case ApiCompareResult.Equal:
					Control.ShowMessage(FragmentManager, GenericMessageDialog.ID,
						Resources.GetString(Resource.String.VersionIssue), Resources.GetString(Resource.String.VersionIssue_AreEqual), MessageDialog.Buttons.OK, false);
					break;
				case ApiCompareResult.DifferentApis:
					break;
				default:
					HandleException(this, new System.NotSupportedException("Unknown comparison result \"" + e.ToString() + "\""));
					break;
			}
		}

		void _viewModel_Error(object sender, Exception e)
		{
			HandleException(this, e);
		}

		void _viewModel_TaskError(object sender, System.Threading.Tasks.Task e)
		{
			HandleTaskError(e);
		}

		void _viewModel_ResponseTaskError(object sender, ViewModelBase.ResponseTaskInfo e)
		{
			// The response is checked only if the task did not fault.
			HandleResponseErrors(e.Task, e.Response);
		}
	}
}
