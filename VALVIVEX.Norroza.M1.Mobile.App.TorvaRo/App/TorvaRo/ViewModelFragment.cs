/*
 * Fragment base that owns a view model and routes the view model's error events into
 * FragmentBase's error handling.
 */
using System;
using System.Threading.Tasks;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class ViewModelFragment<T> : FragmentBase where T : ViewModelBase
	{
		private T _viewModel;

		protected T ViewModel
		{
			get { return _viewModel; }
			set
			{
				// Assigning the same instance again is ignored, and the old model is unsubscribed
				// before the new one is subscribed. A replaced model therefore stops calling into
				// this fragment, and one model is never subscribed twice.
				if (_viewModel != value)
				{
					if (_viewModel != null)
					{
						_viewModel.ResponseTaskError -= _viewModel_ResponseTaskError;
						_viewModel.TaskError -= _viewModel_TaskError;
						_viewModel.Error -= _viewModel_Error;
					}

					_viewModel = value;

					if (_viewModel != null)
					{
						_viewModel.ResponseTaskError += _viewModel_ResponseTaskError;
						_viewModel.TaskError += _viewModel_TaskError;
						_viewModel.Error += _viewModel_Error;
					}
				}
			}
		}

		private void _viewModel_Error(object sender, Exception e)
		{
			HandleException(e);
		}

		private void _viewModel_TaskError(object sender, Task e)
		{
			HandleTaskError(e);
		}

		private void _viewModel_ResponseTaskError(object sender, ViewModelBase.ResponseTaskInfo e)
		{
			// The task is checked first; the response is inspected only when the task did not
			// fault.
			HandleResponseErrors<IResponse>(e.Task, e.Response);
		}
	}
}
