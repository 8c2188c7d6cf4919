/*
 * Holds a key pair read from JSON, with SxSecretKey mapped onto PrivateKey.
 */
using Newtonsoft.Json;

namespace beltenix.Models
{
    public class FinancialInformation
    {
        [JsonProperty("SxPublicKey")]
        public string PublicKey { get; set; }

        [JsonProperty("SxSecretKey")]
        public string PrivateKey { get; set; }
    }
}
