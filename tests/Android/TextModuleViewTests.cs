/*
 * Sets up a TextModuleView on a host screen with module texts enabled, placeholders taken from the
 * app's resources and four modules. Each test types into it through Device and checks the
 * resulting text, the placeholder dialogs or the NoModuleFound event.
 */
using System;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Widgets;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>TextModuleView on the device, set up as PatientFileEntryActivity sets it up, with the user typing into it.</summary>
	[Collection("EService")]
	public class TextModuleViewTests : IDisposable
	{
		private const string Field = "TEXT_MODULE_VIEW";
		private readonly TextModuleView view;

		/// <summary>
		/// xUnit builds the class once per test, so each test gets a fresh view and replacement
		/// list.
		/// </summary>
		public TextModuleViewTests()
		{
			var host = HostActivity.Start();
			view = host.Show(context => new TextModuleView(context)
			{
				TextModulesEnabled = true,
				SelectionPlaceholder = context.GetString(Resource.String.TextModuleSelectionPlaceholder),
				EditPlaceholder = context.GetString(Resource.String.TextModuleEditPlaceholder)
			}, Resource.Id.TEXT_MODULE_VIEW);
			Device.RunOnMainThread(() => view.SetReplacementList(new[]
			{
				new ReplacementText { Key = "aufkl", Text = "Patient über Risiken aufgeklärt." },
				new ReplacementText { Key = "ku", Text = "Kontrolle in #zeitraum." },
				new ReplacementText { Key = "zeitraum", Text = "1 Woche, 2 Wochen, 4 Wochen" },
				new ReplacementText { Key = "rr", Text = "RR | mmHg" }
			}));
		}

		public void Dispose()
		{
			Device.Stop();
		}

		[Fact]
		public void TypedCodeIsReplacedByTheModuleText()
		{
			// The trailing space ends the code, and both the code and that space are replaced by
			// the module text.
			Device.Type(Field, "Befund: #aufkl ");

			Assert.Equal("Befund: Patient über Risiken aufgeklärt.", view.Text);
		}

		[Fact]
		public void ChoicePlaceholderIsReplacedByTheChosenOption()
		{
			// The module refers to another module whose comma-separated options become a choice
			// placeholder. Tapping that span lists the options, and picking index 1 puts its text
			// in place.
			Device.Type(Field, "#ku ");
			Assert.Equal("Kontrolle in Bitte wählen.", view.Text);

			Device.Span(Field, 0);
			Assert.Contains("  [1] 2 Wochen", Device.Screen());
			Device.Item("dialog", 1);

			Assert.Equal("Kontrolle in 2 Wochen.", view.Text);
			Assert.Empty(Device.Dialogs);
		}

		[Fact]
		public void EditPlaceholderIsReplacedByTheEnteredText()
		{
			// The bar in the module text becomes an edit placeholder. Its dialog's positive button
			// puts the entered text in its place.
			Device.Type(Field, "#rr ");
			Assert.Equal("RR Bitte eingeben mmHg", view.Text);

			Device.Span(Field, 0);
			Device.Type("dialog", "130/80");
			Device.Tap("positive");

			Assert.Equal("RR 130/80 mmHg", view.Text);
		}

		[Fact]
		public void UnknownCodeRaisesNoModuleFound()
		{
			string code = null;
			view.NoModuleFound += (sender, e) => code = e.Code;

			// The event carries the code without the hash sign, and the typed text stays as it
			// was.
			Device.Type(Field, "#xyz ");

			Assert.Equal("xyz", code);
			Assert.Equal("#xyz ", view.Text);
		}
	}
}
