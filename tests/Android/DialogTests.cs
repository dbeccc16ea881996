/*
 * Tests that MessageDialog and SingleChoiceDialog show as the app shows them and report the user's
 * choice. Each test makes its dialog on the main thread over a fresh host screen. It then reads
 * Device.Screen() as text and taps a button or item by name. Last, it checks that the dialog is
 * gone from Device.Dialogs and that the handler got the chosen button or index.
 */
using System;
using Android.Content;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>MessageDialog and SingleChoiceDialog shown on the device as the app shows them, and the user's choice.</summary>
	[Collection("EService")]
	public class DialogTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts the device again with an
		/// empty host screen, and Dispose stops it.
		/// </summary>
		private readonly HostActivity host = HostActivity.Start();

		public void Dispose()
		{
			Device.Stop();
		}

		[Fact]
		public void ShowMessageShowsTitleMessageAndTheAskedButtons()
		{
			Device.RunOnMainThread(() => Control.ShowMessage(host.FragmentManager, Resource.Style.DialogTheme, "Hinweis", "Eintrag gespeichert.",
				MessageDialog.Buttons.OK | MessageDialog.Buttons.Cancel));

			Assert.Contains("-- dialog \"Hinweis\" --", Device.Screen());
			Assert.Contains("message: Eintrag gespeichert.", Device.Screen());
			// Asking for OK | Cancel gives two buttons: OK as the positive button and Cancel as
			// the negative button, labelled "ABBRECHEN".
			Assert.Contains("buttons: positive \"OK\" | negative \"ABBRECHEN\"", Device.Screen());

			Device.Tap("negative");
			Assert.Empty(Device.Dialogs);
		}

		[Fact]
		public void MessageDialogHandsTheChosenButtonToItsHandler()
		{
			DialogButtonType? chosen = null;
			Device.RunOnMainThread(() =>
			{
				// as AppDialogs builds its two-button dialogs
				var dialog = MessageDialog.CreateAlertDialog(host, Resource.Style.AppTheme_Dialog, "Eintrag löschen", "Soll der Eintrag gelöscht werden?", MessageDialog.Buttons.None);
				// Both handlers cast e.Which back to DialogButtonType, so chosen records which
				// button fired; tapping "positive" must give Positive.
				dialog.SetButton((int)DialogButtonType.Negative, "Nein", (sender, e) => chosen = (DialogButtonType)e.Which);
				dialog.SetButton((int)DialogButtonType.Positive, "Ja", (sender, e) => chosen = (DialogButtonType)e.Which);
				new MessageDialog(dialog, Resource.Style.AppTheme_Dialog).Show(host.FragmentManager, null);
			});

			Device.Tap("positive");

			Assert.Equal(DialogButtonType.Positive, chosen);
			Assert.Empty(Device.Dialogs);
		}

		[Fact]
		public void SingleChoiceDialogHandsTheChosenItemToItsHandler()
		{
			int chosen = -1;
			Device.RunOnMainThread(() => new SingleChoiceDialog(Resource.Style.DialogTheme)
			{
				Title = "Seite",
				Items = new[] { "beidseits", "links", "rechts" },
				ItemChoosen = (sender, e) => chosen = e.Which
			}.Show(host.FragmentManager, null));
			// The rows are numbered from 0, so [2] is "rechts"; choosing item 2 must pass 2 to
			// ItemChoosen.
			Assert.Contains("  [2] rechts", Device.Screen());

			Device.Item("dialog", 2);

			Assert.Equal(2, chosen);
			Assert.Empty(Device.Dialogs);
		}
	}
}
