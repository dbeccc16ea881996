/*
 * Sends encrypted commands to a remote messaging service over HTTPS, using an AES session key
 * agreed with a practice through elliptic-curve Diffie-Hellman. SendCommand opens a session on
 * demand: CreateSessionKey reads the life id from ConnectionString, fetches the practice's public
 * key and id, makes an ephemeral key pair on the same curve and hashes the agreed secret with
 * SHA-256 into a 32-byte key. Every HTTP call goes through POST, which builds the request with
 * CreateRequest and hands it to MakeOAuthRequest. MakeOAuthRequest follows header-driven
 * authentication rounds and then turns the JSON reply into a result or an exception. All instances
 * share one static cookie container, so cookies set during authentication carry over to later
 * calls.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using System.Threading.Tasks;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Engines;

using Newtonsoft.Json.Linq;

using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;

namespace EServiceProxy
{
	public class EServiceConnection : IServiceConnection
	{
		public const string DefaultServer = "de.service.example";
		private string practiceUID = null;

		private static CookieContainer _cookieContainer = null;
		private static object padlock = new object();
		/// <summary>
		/// Created lazily under the lock, and static, so every request from every instance reads
		/// and writes the same cookies.
		/// </summary>
		private static CookieContainer CookieContainer
		{
			get
			{
				lock (padlock)
				{
					if (_cookieContainer == null)
					{
						_cookieContainer = new CookieContainer();
					}
				}
				return _cookieContainer;
			}
		}

		/// <summary>
		/// Maps life id prefixes to server host names; the empty key matches any non-blank id,
		/// because every string starts with the empty string.
		/// </summary>
		private Dictionary<string, string> ServerMap { get; set; }
		/// <summary>
		/// Set by CreateSessionKey and null until then; SendCommand sends its public half so the
		/// peer can derive the same secret.
		/// </summary>
		private AsymmetricCipherKeyPair serviceKeyPair;
		private string securityServiceName = "Security/ParticipantService";
		private string dataServiceName = "Messaging/DirectConnectionService";
		private string authHeader = "VALVIVEX-Auth-Required";
		private string protocoll = "https";
		private string app_id = "YOUR_APP_ID";
		private string app_version = "1.0";
		private string app_platform = "iOS";
		private string locale = "de_DE";
		/// <summary>
		/// Sent as the second element of the JSON array posted to pushRequest by SendCommand.
		/// </summary>
		private int eServiceTimeout = 120000;

		/// <summary>
		/// Milliseconds that MakeOAuthRequest waits for each response; the setter is private, so
		/// the value stays 120000 here.
		/// </summary>
		private int _timeout = 120000;
		private Encoding serviceEncoding = Encoding.UTF8;
		private Encoding dataEncoding = Encoding.UTF8;
		byte[] publicPracticeKey = null;
		/// <summary>
		/// The 32-byte AES key; null means no session, and it is used for both encrypting requests
		/// and decrypting replies.
		/// </summary>
		byte[] _sessionKey = null;
		private TimeZoneInfo _serverTimeZone = Converter.ServerTimeZone;
		DateTimeHandling _outgoingDateTimeHandling;

		public EServiceConnection()
		{
			ServerMap = new Dictionary<string, string>();
			ServerMap.Add("91", "dev.service.example");
			ServerMap.Add("92", "demo.service.example");
			ServerMap.Add("94", "test.service.example");
			ServerMap.Add(string.Empty, DefaultServer);
		}

		public string ConnectionString { get; set; }

		public int Timeout {
			get { return _timeout; }
			private set { _timeout = value; }
		}

		public bool EnableTrace { get; set; }

		public TimeZoneInfo ServerTimeZone
		{
			get { return _serverTimeZone; }
			// Also writes the static Converter.ServerTimeZone, so the change reaches everything
			// that uses Converter, not only this instance.
			set
			{
				_serverTimeZone = value;
				Converter.ServerTimeZone = _serverTimeZone; 
			}
		}

		[Obsolete()]
		public DateTimeHandling OutgoingDateTimeHandling
		{
			get { return _outgoingDateTimeHandling; }
			set { _outgoingDateTimeHandling = value; }
		}


		#region Connection

		/// <summary>
		/// Repeated calls reuse an existing key and make no network request; only a null or empty
		/// key triggers the key exchange.
		/// </summary>
		public void OpenSession()
		{
			if (_sessionKey == null || _sessionKey.Length == 0)
			{
				_sessionKey = CreateSessionKey();
			}
		}

		/// <summary>
		/// Only the key is cleared; practiceUID and serviceKeyPair keep their values until the next
		/// CreateSessionKey replaces them.
		/// </summary>
		public void ResetSession()
		{
			_sessionKey = null;
		}

		private string GetServerSuggestionForId(string lifeId)
		{
			// A blank id yields no match at all, so the method falls through to DefaultServer.
			var found = ServerMap.Select(item => {
				if (string.IsNullOrWhiteSpace(lifeId))
					return null;
				if (lifeId.StartsWith(item.Key))
					return item.Value;
				return null;
			}).Where(server => server != null);
			if (found.Count() > 0)
				return found.First();
			return DefaultServer;
		}

		private AsymmetricCipherKeyPair GenerateKeyPair()
		{
			// Uses the brainpoolP256r1 curve and builds the domain parameters from its curve, base
			// point, order and cofactor.
			var ecParameters = TeleTrusTNamedCurves.GetByOid(TeleTrusTObjectIdentifiers.BrainpoolP256R1);
			var random = new SecureRandom();
			var generationParameters = new ECKeyGenerationParameters(new ECDomainParameters(ecParameters.Curve, ecParameters.G, ecParameters.N, ecParameters.H), random);
			var generator = new ECKeyPairGenerator();
			generator.Init(generationParameters);
			return generator.GenerateKeyPair();
		}

		/// <summary>
		/// Takes the domain parameters from the server's key, so the new pair lies on the same
		/// curve and ECDH between them is defined.
		/// </summary>
		private AsymmetricCipherKeyPair GenerateKeyPair(ECPublicKeyParameters ecKeyParameters)
		{
			var keyPairGenerator = GeneratorUtilities.GetKeyPairGenerator("ECDH");
			keyPairGenerator.Init(new ECKeyGenerationParameters(ecKeyParameters.Parameters, new SecureRandom()));
			return keyPairGenerator.GenerateKeyPair();
		}
		/// <summary>
		/// Sends the life id as a one-element JSON array; as a side effect it stores the
		/// participant id in practiceUID, which later envelopes name as recipient.
		/// </summary>
		private byte[] GetPublicPracticeKeyFromServer(string valvivexNumber)
		{
			JArray requestData = new JArray();
			requestData.Add(valvivexNumber);
			try
			{
				JObject obj = POST(string.Format("{0}/getParticipant", GetBaseUrl(securityServiceName)), requestData);
				if (obj != null)
				{
					practiceUID = obj.Value<string>("id");
					string publicKeyString = obj.Value<string>("publicKey");
					// The Base64 text is decoded into the encoded key bytes, which
					// CreateSessionKey parses with PublicKeyFactory.
					return Convert.FromBase64String(publicKeyString);
				}
				else
				{
					throw new AuthenticationException("Invalid credentials!");
				}
			}
			catch (RequestException e)
			{
				// Request failures and other errors become AuthenticationException, while
				// ServiceException is rethrown unchanged.
				throw new AuthenticationException("Authentication error", e);
			}
			catch (ServiceException)
			{
				throw;
			}
			catch (System.Exception e)
			{
				throw new AuthenticationException("Authentication error", e);
			}
		}

		private byte[] CreateSessionKey()
		{
			TraceLine(">>> CreateSessionKey");
			byte[] sessionKey = null;

			// Formatting of ECDH result
			// Cf. http://de.wikipedia.org/wiki/X.690-Standard (DER) and
			// http://bouncy-castle.1462172.n4.nabble.com/Asn1Object-InvalidCastException-exception-using-Org-BouncyCastle-Security-PublicKeyFactory-CreateKey-td4657257.html#a4657444
			int encodingLength = 0;
			// A connection string without a lifeid entry yields null, which is still sent to the
			// server.
			string lifeId = EServiceConnection.ConnectionParameter.GetLifeIdFromConnectionString(this.ConnectionString);
			this.publicPracticeKey = GetPublicPracticeKeyFromServer(lifeId);
			
			var publicKeyDecoded = PublicKeyFactory.CreateKey(this.publicPracticeKey);
			var pubKeyParameter = publicKeyDecoded as ECPublicKeyParameters;
			// A key that parses but is not an EC public key stops the exchange here.
			if (pubKeyParameter == null)
				throw new Org.BouncyCastle.Crypto.CryptoException("Invalid public key!");

			// Field size in bits rounded up to whole bytes: for a 256-bit field (256 + 7) / 8 =
			// 32.
			encodingLength = (pubKeyParameter.Parameters.G.X.FieldSize + 7) / 8;

			serviceKeyPair = this.GenerateKeyPair(pubKeyParameter);

			var ecdhAgreement = new ECDHBasicAgreement();
			ecdhAgreement.Init(serviceKeyPair.Private);
			// The agreement is the x-coordinate of the shared point, returned as a BigInteger.
			BigInteger secret = ecdhAgreement.CalculateAgreement(pubKeyParameter);

			Sha256Digest digest = new Sha256Digest();
			byte[] secretBytes = secret.ToByteArray();
			byte[] encoded = new byte[encodingLength];

			// cf. http://stackoverflow.com/questions/18713586/c-sharp-asn-1-encoding-rules-der-to-decode-point-of-the-ecc
			if (secretBytes.Length > encodingLength)
			{
				Array.Copy(secretBytes, secretBytes.Length - encodingLength, encoded, 0, encodingLength);
			}
			else if (secretBytes.Length < encodingLength)
			{
				Array.Copy(secretBytes, 0, encoded, encodingLength - secretBytes.Length, secretBytes.Length);
			}
			else {
				encoded = secretBytes;
			}

			// SHA-256 output is 32 bytes, which makes the session key an AES-256 key.
			sessionKey = new byte[32];

			digest.BlockUpdate(encoded, 0, encoded.Length);
			digest.DoFinal(sessionKey, 0);

			TraceLine("<<< CreateSessionKey");
			return sessionKey;
		}

		public byte[] SessionKey
		{
			get { return _sessionKey; }
		}

		/// <summary>
		/// Picks a random 16-byte IV and encrypts the data with AES-CBC and PKCS7 padding under
		/// that IV. The IV travels as a single AES block encrypted with the same key, and
		/// DecryptBytes reverses both steps.
		/// </summary>
		private byte[] EncryptString(byte[] sessionKey, string data, Encoding encoding)
		{
			var random = new SecureRandom();
			// convert string to byte[]
			byte[] inputBytes = encoding.GetBytes(data);
			// get session key as KeyParameter
			var keyParam = new KeyParameter(sessionKey);
			byte[] iv = new byte[16];

			random.NextBytes(iv);

			// encrypt the IV vector using AES/ECB and do not chain the IVs
			var cipher = CipherUtilities.GetCipher("AES/ECB/NOPADDING");
			cipher.Init(true, keyParam);
			var secIV = cipher.DoFinal(iv);

			// set IV as ParameterParameters in ParameterWithIV
			ICipherParameters algIVParameters = new ParametersWithIV(keyParam, iv);

			// create padding method for CBC mode (Pkcs7)
			// plain data is padded before encryption, and thus the padding is removed after decryption
			IBlockCipherPadding padding = new Pkcs7Padding();
			var blockCipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()), padding);

			// initialize cipher for encryption
			blockCipher.Init(true, algIVParameters);

			// encrypt plain bytes with AES/CBC
			byte[] outputBytes = blockCipher.DoFinal(inputBytes);

			// create cipher data
			// needed for decryption on iOS
			byte[] iosData = new byte[4];
			iosData[0] = 0x00;
			iosData[1] = 0x00;
			iosData[2] = 0x00;
			iosData[3] = 0x01;

			// Layout is 4 marker bytes, 16 encrypted IV bytes, then ciphertext; a 5-byte input
			// pads to one 16-byte block, giving 4 + 16 + 16 = 36 bytes.
			byte[] cipherData = new byte[4 + secIV.Length + outputBytes.Length];
			System.Buffer.BlockCopy(iosData, 0, cipherData, 0, 4);
			System.Buffer.BlockCopy(secIV, 0, cipherData, 4, secIV.Length);
			System.Buffer.BlockCopy(outputBytes, 0, cipherData, 4 + secIV.Length, outputBytes.Length);

			return cipherData;
		}

		/// <summary>
		/// Expects the layout written by EncryptString: the 4 marker bytes are skipped unread,
		/// bytes 4 to 19 decrypt back to the IV, and the ciphertext starts at offset 20.
		/// </summary>
		private string DecryptBytes(byte[] sessionKey, byte[] encrypted, Encoding encoding)
		{
			// get session key as KeyParameter
			var keyParam = new KeyParameter(sessionKey);

			// get IV from encrypted session key part
			var cipher = CipherUtilities.GetCipher("AES/ECB/NOPADDING");
			cipher.Init(false, keyParam);
			// Input shorter than 20 bytes cannot supply the IV block, and the cipher fails;
			// SendCommand turns such failures into a failed response.
			byte[] iv = cipher.DoFinal(encrypted, 4, 16);

			// set IV as ParameterParameters in ParameterWithIV
			ICipherParameters algIVParameters = new ParametersWithIV(keyParam, iv);

			// create padding method for CBC mode (Pkcs7)
			// plain data is padded before encryption, and thus the padding is removed after decryption
			IBlockCipherPadding padding = new Pkcs7Padding();
			var blockCipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()), padding);

			// initialize cipher for decryption
			blockCipher.Reset();
			blockCipher.Init(false, algIVParameters);

			// decipher data
			byte[] outputBytes = blockCipher.DoFinal(encrypted, 20, encrypted.Length - 20);

			// return string from byte[]
			return encoding.GetString(outputBytes, 0, outputBytes.Length);
		}
		#endregion

		#region Communication
		/// <summary>
		/// Sends the request and loops while the server answers with the authentication header.
		/// That header's value is the URL of a form POST carrying the app fields, which replaces
		/// the request for the next round. After more than 10 authentication rounds it gives up
		/// with TooManyLoopsException.
		/// </summary>
		private JObject MakeOAuthRequest(WebRequest request)
		{
			HttpWebResponse response = null;
			bool eService_authenticated = false;
			bool isAuthenticationRequest = false;

			short requestCounter = 0;
			
			while (!eService_authenticated)
			{
				requestCounter++;
				if (!isAuthenticationRequest)
					TraceLine("Start request: attempt #{0}", requestCounter);
				else
					TraceLine("Start authentication-request: attempt #{0}", requestCounter);

				var tRequest = request.GetResponseAsync();

				try
				{
					// A wait that exceeds Timeout becomes the service TimeoutException; any other
					// failure raised while waiting, including one the task itself raises, is
					// wrapped in RequestException.
					if (Task.WaitAll(new Task[] { tRequest }, Timeout))
						response = tRequest.Result as HttpWebResponse;
					else
					{
						throw new VALVIVEX.Norroza.M1.Mobile.ServiceModel.TimeoutException();
					}
				}
				catch (VALVIVEX.Norroza.M1.Mobile.ServiceModel.TimeoutException)
				{
					TraceLine("Request timed out after {0} ms", Timeout);
					throw;
				}
				catch (System.TimeoutException)
				{
					TraceLine("Request timed out after {0} ms", Timeout);
					throw new VALVIVEX.Norroza.M1.Mobile.ServiceModel.TimeoutException();
				}
				catch (System.Exception e)
				{
					TraceLine("Request throws an exception: {0}", e.Message);
					throw new RequestException("An exception occoured while sending the request to the server!", e);
				}

				if (response.Headers.AllKeys.Contains(this.authHeader))
				{
					isAuthenticationRequest = true;
                    TraceLine("eService requests authentication");
					String path = response.Headers[this.authHeader];
					// The first response is disposed before the follow-up request is built, since
					// only its header value is needed.
					response.Dispose();
					string requestData = string.Format("app_id={0}&app_version={1}&app_platform={2}&locale={3}&device_id=-", app_id, app_version, app_platform, locale);
					var post = System.Text.Encoding.UTF8.GetBytes(requestData);
					request = this.CreateRequest(path, post, "application/x-www-form-urlencoded");
				}
				else
				{
					eService_authenticated = true;
					continue;
				}

				if (requestCounter > 10)
					throw new TooManyLoopsException();
			}

			TraceLine("Response received");

			// The body is parsed as JSON whatever the status code, so a non-JSON body fails inside
			// JObject.Parse.
			using (Stream responseStream = response.GetResponseStream())
			{
				var reader = new StreamReader(responseStream, Encoding.UTF8);
				JObject responseObj = JObject.Parse(reader.ReadToEnd());
				JToken token = null;

				if (response.StatusCode == HttpStatusCode.OK)
				{
					TraceLine("Response status: OK");
					// An "error" property turns even an OK reply into an exception: an error
					// object whose type contains "timeout" in any case becomes TimeoutException,
					// and anything else becomes ServerException carrying the error text.
					responseObj.TryGetValue("error", out token);
					if (token != null)
					{
						if (token is JObject)
						{
							JObject errorObj = token as JObject;
							var errType = errorObj.Value<string>("type");
							if (errType != null && errType.ToLower().Contains("timeout"))
							{
								throw new VALVIVEX.Norroza.M1.Mobile.ServiceModel.TimeoutException();
							}
							else {
								throw new ServerException(errorObj.ToString());
							}
						}
						else {
							throw new ServerException(token.ToString());
						}
					}
					return responseObj;
				}
				else
				{
					TraceLine("Response status: NOT OK!");
					responseObj.TryGetValue("error", out token);
					if (token != null)
					{
						if (token is JObject)
						{
							JObject errorObj = token as JObject;
							var errType = errorObj.Value<string>("type");
							if (errType != null && errType.ToLower().Contains("timeout"))
							{
								throw new VALVIVEX.Norroza.M1.Mobile.ServiceModel.TimeoutException();
							}
							else {
								throw new ServerException(errorObj.ToString());
							}
						}
						else {
							throw new ServerException(token.ToString());
						}
					}
					// A non-OK reply without an "error" property still fails, with a generic
					// message.
					throw new ServerException("Unknown error!");
				}
			}
		}

		/// <summary>
		/// Writes the body by waiting on the request stream and returns the request unsent;
		/// MakeOAuthRequest fetches the response later. A WebException while connecting becomes
		/// ConnectionException.
		/// </summary>
		private WebRequest CreateRequest(String url, Byte[] parameter, string contentType)
		{
			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
			request.Method = "POST";
			request.CookieContainer = EServiceConnection.CookieContainer;
			request.ContentType = contentType;

			Task<Stream> stream = null;

			try
			{
				stream = request.GetRequestStreamAsync();
				Task.WaitAll(new Task[] { stream });
			}
			catch (AggregateException e)
			{
				if (e.InnerException is WebException)
				{
					var wExc = e.InnerException as WebException;
					var status = wExc.Status;
					throw new ConnectionException("Cannot connect to endpoint!", wExc);
				}
				throw e;
			}
			catch (System.Exception e)
			{
				throw new RequestException("Unable to get request stream!", e);
			}
			stream.Result.Write(parameter, 0, parameter.Length);
			// Disposing the stream finishes the body before the request is handed on.
			stream.Result.Dispose();
			return request;
		}

		private void TraceLine(string message)
		{
			if (this.EnableTrace)
				System.Diagnostics.Debug.WriteLine(message);
		}

		/// <summary>
		/// Formatting happens only while tracing is on, so disabled tracing does not build the
		/// string.
		/// </summary>
		private void TraceLine(string format, params object[] args)
		{
			if (this.EnableTrace)
				TraceLine(string.Format(format, args));
		}

		private JObject POST(String url, JArray parameter)
		{
			// The body is the JSON text of the array, encoded as UTF-8.
			return MakeOAuthRequest(CreateRequest(url, Encoding.UTF8.GetBytes(parameter.ToString()), "application/json"));
		}
		#endregion

		#region Command

		/// <summary>
		/// Wraps the encrypted command in an envelope naming practiceUID, sends it with the
		/// client's public key, and replaces the service reply with its decrypted "data" content
		/// when that property is present.
		/// </summary>
		public JObject SendCommand(string data)
		{
			string requestText = data == null ? "null" : data.ToString();
			TraceLine("Service request: " + Environment.NewLine + requestText);

			// Must run before the envelope is built, because CreateSessionKey is what sets
			// practiceUID and serviceKeyPair.
			if (_sessionKey == null)
				OpenSession();

			JObject requestContainer = new JObject();
			requestContainer.Add("recipient", practiceUID);
			requestContainer.Add("requestType", "REMOTE_COMMAND");
			// The public key goes out as a DER-encoded X.509 SubjectPublicKeyInfo in Base64,
			// matching the publicKeyFormat field.
			requestContainer.Add("publicKey", Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(serviceKeyPair.Public).GetEncoded()));
			requestContainer.Add("publicKeyFormat", "X.509");
			byte[] dataEncrypted = this.EncryptString(_sessionKey, data, Encoding.UTF8);
			requestContainer.Add("data", Convert.ToBase64String(dataEncrypted));

			JArray requestData = new JArray();
			requestData.Add(requestContainer);
			requestData.Add(eServiceTimeout);

			var eServiceResponse = POST(string.Format("{0}/pushRequest", GetBaseUrl(dataServiceName)), requestData);

			JToken token = null;

			// Without a "data" property, the service reply itself is returned as the result.
			if (eServiceResponse.TryGetValue("data", out token))
			{
				JValue dataValue = token as JValue;
				if (dataValue == null)
					return CreateFailedResponse(ErrorCode.E500_Internal_Server_Error, "The returned data has an invalid format!");

				byte[] contentEncrypted = System.Convert.FromBase64String(dataValue.Value.ToString());
				try
				{
					var content = DecryptBytes(_sessionKey, contentEncrypted, Encoding.UTF8);
					eServiceResponse = JObject.Parse(content);
				}
				catch (System.Exception exc)
				{
					// A decryption or JSON parse failure yields a 500 failed response instead of
					// an exception.
					eServiceResponse = CreateFailedResponse(ErrorCode.E500_Internal_Server_Error, "The returned data has an invalid format! " + exc.Message);
				}
			}

			string responseText = eServiceResponse == null ? "null" : eServiceResponse.ToString();
			TraceLine("Service response: " + Environment.NewLine + responseText);

			return eServiceResponse;
		}

		/// <summary>
		/// Builds {Data: null, ErrorCode: n, Error: {InternalMessage, UserMessage}}; codes from 200
		/// to 299 are rejected, since they do not describe a failure.
		/// </summary>
		public JObject CreateFailedResponse(ErrorCode errorCode, string internalMessage, string userMessage = null)
		{
			if ((int)errorCode >= 200 && (int)errorCode < 300)
				throw new ArgumentException("ErrorCodes with a value of 2xx are not a fail!");
			var jo = new JObject();
			jo.Add(new JProperty("Data", null));
			jo.Add(new JProperty("ErrorCode", (int)errorCode));
			var error = new JObject();
			error.Add(new JProperty("InternalMessage", internalMessage));
			error.Add(new JProperty("UserMessage", userMessage));
			jo.Add(new JProperty("Error", error));
			return jo;
		}

		/// <summary>
		/// Sends a PING envelope without a key or payload and 10000 as its second element. The
		/// reply's "data" is only Base64-decoded as UTF-8, not decrypted, and the recipient is
		/// whatever practiceUID holds at the time.
		/// </summary>
		private string Ping()
		{
			JObject requestContainer = new JObject();
			requestContainer.Add("recipient", practiceUID);
			requestContainer.Add("requestType", "PING");

			JArray requestData = new JArray();
			requestData.Add(requestContainer);
			requestData.Add(10000);

			var eServiceResponse = POST(string.Format("{0}/pushRequest", GetBaseUrl(dataServiceName)), requestData);
			
			string token = eServiceResponse.Value<string>("data");
			byte[] contentBytes = System.Convert.FromBase64String(token);
			return Encoding.UTF8.GetString(contentBytes, 0, contentBytes.Length);
		}
		#endregion

		private string GetBaseUrl(string serviceName)
		{
			string server = EServiceConnection.ConnectionParameter.GetServerFromConnectionString(this.ConnectionString);
			if (string.IsNullOrWhiteSpace(server))
				server = GetServerSuggestionForId(EServiceConnection.ConnectionParameter.GetLifeIdFromConnectionString(this.ConnectionString));
			return string.Format("{0}://{1}/{2}", protocoll, server, serviceName);
		}

		private class ConnectionParameter
		{
			public static string GetServerFromConnectionString(string connectionString)
			{
				return GetValueFromConnectionString(connectionString, "server");
			}
			public static string GetLifeIdFromConnectionString(string connectionString)
			{
				return GetValueFromConnectionString(connectionString, "lifeid");
			}
			/// <summary>
			/// Splits on ';' into key=value pairs, compares keys case-insensitively after trimming
			/// and returns the trimmed value of the first match. A piece with no '=' or more than
			/// one is skipped, so "LifeId = 123 ; server=x" gives "123" for lifeid.
			/// </summary>
			private static string GetValueFromConnectionString(string connectionString, string parameter)
			{
				if (connectionString == null)
					return null;
				var pieces = connectionString.Split(';');
				foreach (var par in pieces)
				{
					if (string.IsNullOrWhiteSpace(par))
						continue;
					var idpw = par.Split('=');
					if (idpw.Length != 2 || string.Compare(idpw[0].Trim(), parameter, StringComparison.OrdinalIgnoreCase) != 0)
						continue;
					return idpw[1].Trim();
				}
				return null;
			}
		}
	}
}
