/*
 * Carries a data string and a public key with its format label, and serializes them with Json.NET
 * under the lowercase names data, publicKey and publicKeyFormat.
 */
namespace EServiceProxy
{
    using Newtonsoft.Json;

    public class ServiceCommand
    {
        private string _data;
        private string _publicKey;

        public string ToJSONString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public string publicKey
        {
            get { return this._publicKey; }
            set { this._publicKey = value; }
        }

        /// <summary>
        /// Only the format has a default. data and publicKey stay null until set and are then
        /// written as JSON null.
        /// </summary>
        private string _publicKeyFormat = "X.509";

        public string publicKeyFormat
        {
            get { return this._publicKeyFormat; }
            set { this._publicKeyFormat = value; }
        }

        public string data
        {
            get { return this._data; }
            set { this._data = value; }
        }
    }
}
