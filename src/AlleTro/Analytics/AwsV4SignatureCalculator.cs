using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace AlleTro.Analytics
{
    /// <summary>
    /// AWS Signature Version 4 for a POST to "/" with no query: builds the canonical request over
    /// the signed headers and the body, derives the day's signing key and returns the value of the
    /// Authorization header.
    /// </summary>
    public class AwsV4SignatureCalculator
    {
        private const string Algorithm = "AWS4-HMAC-SHA256";
        private const string Terminator = "aws4_request";

        private readonly string secretKey;
        private readonly string service;
        private readonly string region;

        public AwsV4SignatureCalculator(string secretKey, string service, string region)
        {
            this.secretKey = secretKey;
            this.service = service;
            this.region = region;
        }

        /// <summary>
        /// signedHeaders must be lowercase and sorted. Content-Length (the UTF-8 size of body) and
        /// Host (Constants.HostAmazon) are signed with the values the request will carry; every
        /// other signed header is read from headers, whatever the case of its key.
        /// </summary>
        public string CalculateSignature(Dictionary<string, string> headers, string body, string[] signedHeaders, DateTime timestamp)
        {
            string amzDate = FormatDate.FormatIso8601DateTime(timestamp);
            string day = timestamp.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            string scope = day + "/" + this.region + "/" + this.service + "/" + Terminator;
            string signedHeaderNames = string.Join(";", signedHeaders);

            StringBuilder canonical = new StringBuilder();
            canonical.Append(Constants.HTTPMethodPost).Append('\n');
            canonical.Append(Constants.HTTPQueryParam).Append('\n');
            canonical.Append('\n');
            foreach (string name in signedHeaders)
            {
                canonical.Append(name).Append(':').Append(headerValue(headers, name, body).Trim()).Append('\n');
            }
            canonical.Append('\n');
            canonical.Append(signedHeaderNames).Append('\n');
            canonical.Append(hex(MyHMAC.sha256.ComputeHash(Encoding.UTF8.GetBytes(body))));

            string stringToSign = Algorithm + "\n" + amzDate + "\n" + scope + "\n" +
                                  hex(MyHMAC.sha256.ComputeHash(Encoding.UTF8.GetBytes(canonical.ToString())));

            byte[] key = MyHMAC.hmac(Encoding.UTF8.GetBytes("AWS4" + this.secretKey), day);
            key = MyHMAC.hmac(key, this.region);
            key = MyHMAC.hmac(key, this.service);
            key = MyHMAC.hmac(key, Terminator);
            string signature = hex(MyHMAC.hmac(key, stringToSign));

            return Algorithm + " Credential=" + Constants.AWSAccesKey + "/" + scope +
                   ", SignedHeaders=" + signedHeaderNames + ", Signature=" + signature;
        }

        private static string headerValue(Dictionary<string, string> headers, string name, string body)
        {
            if (name == "content-length")
            {
                return Encoding.UTF8.GetByteCount(body).ToString(CultureInfo.InvariantCulture);
            }
            if (name == "host")
            {
                return Constants.HostAmazon;
            }
            foreach (KeyValuePair<string, string> pair in headers)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return string.Empty;
        }

        private static string hex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
