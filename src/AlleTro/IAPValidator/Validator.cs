/*
 * Posts a Google Play purchase receipt to a validation server and reports the outcome through a
 * callback. ValidateReceipt serializes the purchase's original JSON and signature together with
 * the app identifier and the configured public key, then starts the SendPost coroutine on this
 * singleton. SendPost waits up to TIMEOUT seconds through WWWTimeout, maps the response STATUS
 * header to a Result kept in a static field shared by every call, and then invokes the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AlleTro;
using AlleTro.Analytics.DesignPatterns;
using UnityEngine;
namespace AlleTro.IAPValidator {
    public class Validator : Singleton<Validator>
    {

        /// <summary>
        /// Server-side outcomes reuse the HTTP status number they are mapped from; client-side
        /// outcomes use small values.
        /// </summary>
        public enum Result
        {
            None = 0,

            ServerUnreachable = 1,
            ValidationTimedout = 2,

            ValidationSucceded = 200,


            ServerTimedout = 504,
            ServerFailed = 500,
            ValidationFailed = 400,


        }
        /// <summary>
        /// Serialized by JsonUtility as the request body, giving an object with a receipt field
        /// holding data, signature and gameBundle, plus a publicKey field.
        /// </summary>
        public class ReceiptWithPK
        {
            [Serializable]
            public class Receipt
            {
                public string data;
                public string signature;
                public string gameBundle;

                public Receipt(string data, string signature)
                {
                    this.data = data;
                    this.signature = signature;
                    this.gameBundle = Application.identifier;
                }
            }
            public Receipt receipt;
            public string publicKey;
            public ReceiptWithPK(string data, string signature)
            {
                this.receipt = new Receipt(data, signature);
                this.publicKey = AndroidNativeSettings.Instance.base64EncodedPublicKey;
            }
        }
        const string SERVER_URL = "https://iap-validator.example";
        /// <summary>
        /// Where receipts are posted. A run or a test points it at another service before a
        /// purchase.
        /// </summary>
        public static string ServerUrl = SERVER_URL;
        const string POST_RECEIPT_ROUTE_IOS = "/receipt";
        const string POST_RECEIPT_ROUTE_ANDROID = "/receiptAndroid";

        const float TIMEOUT = 10f;

        /// <summary>
        /// Static, so it holds the outcome of whichever request finished last; each SendPost resets
        /// it to None when it starts.
        /// </summary>
        private static Result validationResult;
        public static Result ValidationResult { get { return validationResult; } }

        public void ValidateReceipt(GooglePurchaseTemplate purchase, Action<bool, string, string> result)
        {
            string url = ServerUrl + POST_RECEIPT_ROUTE_ANDROID;



            byte[] data = Encoding.UTF8.GetBytes(JsonUtility.ToJson(new ReceiptWithPK(purchase.OriginalJson, purchase.Signature)));

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            // An empty state is passed through, so a passed validation hands the callback an empty
            // string as its third argument.
            StartCoroutine(SendPost(url, data, headers, result, purchase.SKU, string.Empty));
        }

        //Handles request
        IEnumerator SendPost(string url, byte[] data, Dictionary<string, string> headers, Action<bool, string, string> result, string productId, string state)
        {
            WWW www = new WWW(url, data, headers);

            validationResult = Result.None;
            // A failure to show the activity indicator is only logged, so the request still
            // proceeds.
            try
            {
                Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
                Handheld.StartActivityIndicator();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Debug.Log("[VALIDATOR] WWW start");
            yield return new WWWTimeout(www, TIMEOUT);
            Debug.Log("[VALIDATOR] WWW done");
            Handheld.StopActivityIndicator();
            // Only a non-empty status outside 200, 500 and 504 turns this false; unreachable
            // server, server errors and timeouts still report true to the callback.
            bool validate = true;
            if (www.isDone)
            {
                // A missing header yields an empty status. Matching uses Contains, so a status
                // line such as HTTP/1.1 200 OK counts as 200.
                string status = (www.responseHeaders == null || !www.responseHeaders.ContainsKey("STATUS")) ? string.Empty : www.responseHeaders["STATUS"];
                Debug.Log("[VALIDATOR] WWW Status: " + status);
                if (status.Contains("200"))
                {
                    Debug.Log("[VALIDATOR] validated. " + Encoding.UTF8.GetString(www.bytes));
                    validationResult = Result.ValidationSucceded;
                }
                else if (status.Contains("500"))
                {
                    Debug.LogError("[VALIDATOR] server error: " + status + ", validating\n" + www.error);
                    validationResult = Result.ServerFailed;
                }
                else if (status.Contains("504"))
                {
                    Debug.LogError("[VALIDATOR] server error: " + status + ", validating\n" + www.error);
                    validationResult = Result.ServerTimedout;
                }
                else if (!string.IsNullOrEmpty(status))
                {
                    Debug.LogError("[VALIDATOR] validation error: " + status);

                    validationResult = Result.ValidationFailed;
                    validate = false;
                }

				else
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError("[VALIDATOR] no error or status code");
                    }
                    else
                    {
                        Debug.LogError("[VALIDATOR] error while calling: " + www.error);
                    }

                    validationResult = Result.ServerUnreachable;
                    Debug.Log("[VALIDATOR] could not connect to " + www.url + ", validating...");

                }

            }
            else
            {
                // WWWTimeout stopped waiting before the request finished, so the still-running
                // request is disposed.
                Debug.LogWarning("[VALIDATOR] " + www.url + " timeout, validating...");
                validationResult = Result.ValidationTimedout;
                www.Dispose();
            }
            Debug.Log("[VALIDATOR] Result: " + ValidationResult);
            // On failure the third argument becomes Failed instead of state.
            result(validate, productId, validate ? state : "Failed");
        }
    }
}
