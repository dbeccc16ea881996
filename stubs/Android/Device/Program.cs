// Stand-in for an Android device running the app: it starts the app's launcher activity on the Mono.Android stand-in,
// prints the screen as text after each command and reads the user's acts from standard input, one a line:
//   tap ID [N] | type ID TEXT | clear ID | item ID N | longpress ID [N] | menu ID | back | up | date YYYY-MM-DD
//   swipe ID left|right | span ID N | tab N | wait [MS] | screen | quit
// ID is the id name of a view (as in the layouts), "positive"/"negative"/"neutral" for a dialog's buttons, "dialog"
// for a dialog's list or text field, or the key of a preference.
//   dotnet run --project stubs/Android/Device -- [--trust THUMBPRINT] [--data FOLDER] [--locale NAME] [--tablet]
// --trust (or DEVICE_TRUSTED_CERT) names the SHA-1 thumbprint of the one server certificate the device trusts besides
// the system's, as a certificate installed in its trust store (the eService stand-in prints it). --data (or
// ANDROID_DEVICE_DATA) is the folder of the app's files and preferences, --locale (or ANDROID_DEVICE_LOCALE) the
// device's language and formats (for example de-DE), --tablet makes the device a tablet in landscape. The app's own
// log goes to standard error.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using Android.Host;

namespace AndroidDevice
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string trusted = Environment.GetEnvironmentVariable("DEVICE_TRUSTED_CERT");
			string data = null;
			string locale = Environment.GetEnvironmentVariable("ANDROID_DEVICE_LOCALE");
			for (var i = 0; i < args.Length; i++)
			{
				if (args[i] == "--trust" && i + 1 < args.Length)
				{
					trusted = args[++i];
				}
				else if (args[i] == "--data" && i + 1 < args.Length)
				{
					data = args[++i];
				}
				else if (args[i] == "--locale" && i + 1 < args.Length)
				{
					locale = args[++i];
				}
				else if (args[i] == "--tablet")
				{
					Device.Configure(true, true);
				}
				else
				{
					Console.Error.WriteLine("usage: Device [--trust THUMBPRINT] [--data FOLDER] [--locale NAME] [--tablet]");
					return 2;
				}
			}

			if (!string.IsNullOrEmpty(trusted))
			{
				var thumbprint = trusted.Replace(":", string.Empty).Replace(" ", string.Empty);
				ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
					errors == SslPolicyErrors.None
					|| (certificate != null && string.Equals(certificate.GetCertHashString(), thumbprint, StringComparison.OrdinalIgnoreCase));
			}

			if (!string.IsNullOrEmpty(locale))
			{
				var culture = new CultureInfo(locale);
				CultureInfo.DefaultThreadCurrentCulture = culture;
				CultureInfo.DefaultThreadCurrentUICulture = culture;
				CultureInfo.CurrentCulture = culture;
				CultureInfo.CurrentUICulture = culture;
			}

			// The screen goes to standard output; what the app writes to the console is its log.
			var screen = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
			Console.SetOut(Console.Error);

			Device.Start(typeof(VALVIVEX.Norroza.M1.Mobile.Resource).Assembly, data);
			screen.Write(Device.Screen());
			screen.WriteLine();

			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
				{
					break;
				}

				if (line.Trim().Length == 0)
				{
					continue;
				}

				screen.WriteLine("> " + line.Trim());
				screen.Write(Device.Execute(line));
				screen.WriteLine();
			}

			Device.Stop();
			return 0;
		}
	}
}
