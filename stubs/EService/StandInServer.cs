// Stand-in for the eService relay (https, getParticipant and pushRequest, encrypted end to end) with the practice's
// M1 server behind it, and for the plain-http outside services, on Kestrel at 127.0.0.1. The https side uses a
// self-signed certificate made at start; whoever trusts it (the device, a test) is told its thumbprint.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json.Linq;

namespace EService
{
    public sealed class StandInServer : IDisposable
    {
        private const string ParticipantPath = "/Security/ParticipantService/getParticipant";
        private const string PushRequestPath = "/Messaging/DirectConnectionService/pushRequest";

        private readonly WebApplication app;
        private readonly PracticeData data;
        private readonly PracticeKey practiceKey = new PracticeKey();
        private readonly Commands commands;
        private readonly OutsideServices outside;

        private StandInServer(PracticeData data, int httpsPort, int httpPort)
        {
            this.data = data;
            commands = new Commands(data);
            outside = new OutsideServices(data);
            Certificate = CreateCertificate();

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = new string[0],
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Listen(IPAddress.Loopback, httpsPort, listen => listen.UseHttps(Certificate));
                kestrel.Listen(IPAddress.Loopback, httpPort);
            });
            app = builder.Build();
            app.Run(Handle);
            app.StartAsync().GetAwaiter().GetResult();

            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
            HttpsPort = new Uri(addresses.First(a => a.StartsWith("https:", StringComparison.OrdinalIgnoreCase))).Port;
            HttpPort = new Uri(addresses.First(a => a.StartsWith("http:", StringComparison.OrdinalIgnoreCase))).Port;
        }

        /// <summary>Starts the stand-in with the data file; a port of 0 takes a free one.</summary>
        public static StandInServer Start(string dataFile, int httpsPort = 0, int httpPort = 0)
        {
            return new StandInServer(PracticeData.Load(dataFile), httpsPort, httpPort);
        }

        public PracticeData Data { get { return data; } }

        public X509Certificate2 Certificate { get; }

        public string CertificateThumbprint { get { return Certificate.Thumbprint; } }

        public int HttpsPort { get; }

        /// <summary>Port of the plain-http side, to be used as the proxy for the outside services.</summary>
        public int HttpPort { get; }

        /// <summary>Lines to use as the connection string's server= part and as http_proxy.</summary>
        public string Server { get { return "127.0.0.1:" + HttpsPort; } }

        public string Proxy { get { return "http://127.0.0.1:" + HttpPort; } }

        public Task WaitForShutdownAsync()
        {
            return app.WaitForShutdownAsync();
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        private static X509Certificate2 CreateCertificate()
        {
            using (var key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                var request = new CertificateRequest("CN=eService stand-in", key, HashAlgorithmName.SHA256);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                names.AddDnsName("localhost");
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                    new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
                }
            }
        }

        #region Requests

        private async Task Handle(HttpContext context)
        {
            string answer;
            try
            {
                if (context.Request.IsHttps)
                {
                    await EService(context);
                }
                else
                {
                    await Outside(context);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e);
                if (!context.Response.HasStarted)
                {
                    answer = new JObject { ["error"] = new JObject { ["type"] = "InternalError", ["message"] = e.Message } }.ToString();
                    await Write(context, 500, "application/json; charset=utf-8", answer);
                }
            }
        }

        private static async Task Write(HttpContext context, int status, string contentType, string body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            await context.Response.WriteAsync(body, Encoding.UTF8);
        }

        private static Task WriteJson(HttpContext context, int status, JObject body)
        {
            return Write(context, status, "application/json; charset=utf-8", body.ToString(Newtonsoft.Json.Formatting.None));
        }

        private static JObject TransportError(string type, string message)
        {
            return new JObject { ["error"] = new JObject { ["type"] = type, ["message"] = message } };
        }

        private async Task EService(HttpContext context)
        {
            string path = context.Request.Path.Value ?? string.Empty;
            if (!HttpMethods.IsPost(context.Request.Method) || (path != ParticipantPath && path != PushRequestPath))
            {
                await WriteJson(context, 404, TransportError("NotFound", "No service at " + path));
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            var request = PracticeData.Parse(body) as JArray;
            if (request == null || request.Count == 0)
            {
                await WriteJson(context, 400, TransportError("BadRequest", "The request is no JSON array."));
                return;
            }

            if (path == ParticipantPath)
            {
                string lifeId = request[0].Type == JTokenType.String ? (string)request[0] : null;
                Console.Error.WriteLine("getParticipant " + lifeId);
                if (lifeId == null || lifeId.Trim() != data.LifeId)
                {
                    // No participant with this Life ID: nothing to encrypt for.
                    await WriteJson(context, 404, TransportError("ParticipantNotFound", "Unknown participant " + lifeId));
                    return;
                }
                await WriteJson(context, 200, new JObject { ["id"] = data.PracticeUid, ["publicKey"] = practiceKey.PublicKeyBase64 });
                return;
            }

            var container = request[0] as JObject;
            string requestType = container == null ? null : container.Value<string>("requestType");
            if (requestType == "PING")
            {
                await WriteJson(context, 200, new JObject { ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("PONG")) });
                return;
            }
            if (requestType != "REMOTE_COMMAND")
            {
                await WriteJson(context, 200, TransportError("BadRequest", "Unknown request type " + requestType));
                return;
            }
            if (container.Value<string>("recipient") != data.PracticeUid)
            {
                await WriteJson(context, 200, TransportError("RecipientNotFound", "Unknown recipient " + container.Value<string>("recipient")));
                return;
            }

            byte[] sessionKey;
            JObject command;
            try
            {
                sessionKey = practiceKey.SessionKey(container.Value<string>("publicKey"));
                command = PracticeData.Parse(PracticeKey.Decrypt(sessionKey, container.Value<string>("data"))) as JObject;
                if (command == null)
                    throw new FormatException("The command is no JSON object.");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("pushRequest: undecryptable data: " + e.Message);
                await WriteJson(context, 200, TransportError("DecryptionError", e.Message));
                return;
            }

            JObject answer = commands.Execute(command);
            Console.Error.WriteLine(string.Format("pushRequest {0}/{1} -> {2}",
                command.Value<string>("Method"), command.Value<string>("Execmode"), answer.Value<int>("ErrorCode")));
            string encrypted = PracticeKey.Encrypt(sessionKey, answer.ToString(Newtonsoft.Json.Formatting.None));
            await WriteJson(context, 200, new JObject { ["data"] = encrypted });
        }

        private async Task Outside(HttpContext context)
        {
            // A proxy receives the absolute URL (absolute-form); a direct request names the host in its Host header.
            string hostAndPath = context.Request.Host.Value + context.Request.Path.Value;
            Uri target;
            string rawTarget = context.Features.Get<IHttpRequestFeature>().RawTarget;
            if (rawTarget != null && rawTarget.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(rawTarget, UriKind.Absolute, out target))
                hostAndPath = target.Authority + target.AbsolutePath;
            Tuple<string, string> answer = null;
            if (HttpMethods.IsGet(context.Request.Method))
                answer = outside.Answer(hostAndPath, name => context.Request.Query[name].FirstOrDefault());
            Console.Error.WriteLine(string.Format("{0} http://{1}{2} -> {3}", context.Request.Method, hostAndPath,
                context.Request.QueryString, answer == null ? 404 : 200));
            if (answer == null)
                await Write(context, 404, "text/plain; charset=utf-8", "Not found: http://" + hostAndPath);
            else
                await Write(context, 200, answer.Item1, answer.Item2);
        }

        #endregion
    }
}
