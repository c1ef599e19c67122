/*
 * Builds the HTTP headers for a Firehose request. Each call to CalculateHeader starts a fresh
 * dictionary with one timestamp. It then adds the content type, the target and the date, and signs
 * them together with the JSON body using an AWS Signature Version 4 calculator. The signature is
 * stored as the Authorization header.
 */
using System;
using System.Collections.Generic;
using AlleTro.Analytics.DesignPatterns;
using UnityEngine;

namespace AlleTro.Analytics
{
    public class Header
    {
        private DateTime                            timestamp;
        private Dictionary<string, string>          headers;
        /// <summary>
        /// The names are lower-case and in alphabetical order, the form Signature Version 4 uses
        /// for its signed-headers list.
        /// </summary>
        private string[]                            signedHeaders = { 
                                                                      "content-length",
                                                                      "content-type",
                                                                      "host",
                                                                      "x-amz-date",
                                                                      "x-amz-target",
                                                                    };

        public Dictionary<string, string> HeaderDict { get { return this.headers; } }

        public Header()
        {
        }

        public void CalculateHeader(string contentJSON, string method)
        {
            // A new dictionary on every call lets retries call this again without Dictionary.Add
            // throwing on keys that already exist.
            this.headers = new Dictionary<string, string>();
            // This one timestamp feeds both X-Amz-Date and the signature, so the two agree.
            this.timestamp = UnbiasedTimeManager.Instance.dateTime;
            AddHeaderInfo(contentJSON, method);
        }

        private void AddHeaderInfo(string contentJSON, string method)
        {
            this.headers.Add(Constants.ContentTypeHeaderKey, Constants.ContentTypeAmazon);
            this.headers.Add(Constants.AmazonTargetHeaderKey, method);
            this.headers.Add(Constants.AmazonDateHeaderKey, FormatDate.FormatIso8601DateTime(this.timestamp));
            AddSignatureHeaderInfo(contentJSON);
        }

        private void AddSignatureHeaderInfo(string contentJSON)
        {
            AwsV4SignatureCalculator awsSignature = new AwsV4SignatureCalculator(Constants.AWSSecretKey, Constants.AmazonService, Constants.AmazonRegion);
            string signature = awsSignature.CalculateSignature(this.headers, contentJSON, this.signedHeaders, this.timestamp);
            // Authorization is added last because the signature is computed over the headers
            // already in the dictionary.
            this.headers.Add(Constants.AuthorizationHeaderKey, signature);
        }
    }
}
