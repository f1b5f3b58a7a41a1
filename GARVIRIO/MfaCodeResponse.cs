/*
 * Parses a JSON token-response string into typed fields, accepting the token under either "token"
 * or "access_token" and keeping any error code and description beside it. Claim is a plain
 * type/value pair.
 */
using Newtonsoft.Json;
using System;

namespace GARVIRIO
{
    public class Claim
    {
        public string type { get; set; }
        public string value { get; set; }
    }

    public class MfaCodeResponse
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int powerID { get; set; }
        public string error { get; set; }
        public string error_description { get; set; }
        public DateTime Expires { get; set; }

        public MfaCodeResponse(string jwsStr)
        {
            // Untyped deserialization yields a JToken, so each Value<T> call reads one property by
            // key, and a missing key gives the type's default.
            dynamic userDetails = JsonConvert.DeserializeObject(jwsStr);
            this.powerID = userDetails.Value<int>("powerID");
            this.access_token = userDetails.Value<string>("token");
            this.token_type = userDetails.Value<string>("token_type");
            // "token" wins when present and non-empty; only otherwise is "access_token" read.
            if (string.IsNullOrEmpty(this.access_token))
                this.access_token = userDetails.Value<string>("access_token");
            this.error = userDetails.Value<string>("error");
            this.error_description = userDetails.Value<string>("error_description");
           
            // The key carries a leading dot, ".expires", so it must be read by exact name.
            this.Expires = userDetails.Value<DateTime>(".expires");

        }
    }
}
