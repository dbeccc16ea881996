using System;
using System.IO;
using System.Net;
using EService;
using EServiceProxy;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    /// <summary>
    /// The eService stand-in with the sample practice, started once for the tests that talk to it.
    /// The test process trusts its certificate and reaches the outside services through its proxy side.
    /// </summary>
    public sealed class EServiceFixture : IDisposable
    {
        public const string LifeId = "9412345";
        public const string User = "dr.hartmann";
        public const string Password = "praxis2024";

        public EServiceFixture()
        {
            // Started once for the whole collection. The sample file is read from the test output
            // directory.
            Server = StandInServer.Start(Path.Combine(AppContext.BaseDirectory, "sample-practice.json"));
            string thumbprint = Server.CertificateThumbprint;
            // Process-wide: every HTTPS request in the test run accepts only a certificate whose
            // thumbprint matches the server's, compared without regard to case.
            ServicePointManager.ServerCertificateValidationCallback =
                (sender, certificate, chain, errors) => certificate != null && string.Equals(
                    new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate).Thumbprint,
                    thumbprint, StringComparison.OrdinalIgnoreCase);
            // Also process-wide. Local addresses bypass the proxy and go straight to the server.
            WebRequest.DefaultWebProxy = new WebProxy(Server.Proxy) { BypassProxyOnLocal = true };
        }

        public StandInServer Server { get; }

        public string ConnectionString
        {
            // Tests that need another lifeid build their own string from Server.Server.
            get { return "server=" + Server.Server + ";lifeid=" + LifeId; }
        }

        /// <summary>A connection and a context as the app joins them, with the sample user's credentials.</summary>
        public EServiceConnection Connect()
        {
            return new EServiceConnection() { ConnectionString = ConnectionString };
        }

        public TestApplicationContext CreateContext(string password = Password)
        {
            // A different password lets a test produce a refused login.
            return new TestApplicationContext() { User = User, Password = password, DeviceId = "test-device" };
        }

        public void Dispose()
        {
            // The certificate callback and the proxy set in the constructor stay in place.
            Server.Dispose();
        }
    }

    public class TestApplicationContext : ApplicationContext
    {
        public override DateTime Now { get { return DateTime.Now; } }
    }

    /// <summary>
    /// The name must match [Collection("EService")]; the classes in this collection share one
    /// fixture and do not run in parallel.
    /// </summary>
    [CollectionDefinition("EService")]
    public class EServiceCollection : ICollectionFixture<EServiceFixture>
    {
    }
}
