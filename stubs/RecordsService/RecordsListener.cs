// Stand-in for the records service AlleTro.Analytics posts to (an AWS Kinesis Firehose
// endpoint taking PutRecord requests). A small HTTP listener on a loopback port that keeps
// every request it receives (headers and body), logs its target, stream and record data, and
// answers as PutRecord does. It checks no signature and stores nothing beyond this process.
// A GET is the app lookup that SocialManager makes: it answers that no app is found.
// A POST to /receiptAndroid is the receipt check that AlleTro.IAPValidator.Validator makes: the
// receipt is valid (200) when its purchase data is a purchase (state 0) of the receipt's game
// bundle, else rejected (400). It checks no signature (the billing stand-in signs nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RecordsService
{
    /// <summary>One request as received: its headers (lowercase names) and its body.</summary>
    public class ReceivedRecord
    {
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public string Body;
    }

    public class RecordsListener : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<ReceivedRecord> records = new List<ReceivedRecord>();

        /// <summary>The URL to point the records endpoint setting at, e.g. "http://localhost:5123/".</summary>
        public string Url { get; }

        /// <summary>Starts listening on a free loopback port.</summary>
        public RecordsListener()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = "http://localhost:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>A copy of the records received so far, in arrival order.</summary>
        public List<ReceivedRecord> Records
        {
            get { lock (records) return new List<ReceivedRecord>(records); }
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
            }
            catch (Exception)
            {
                return; // stopped
            }
            listener.BeginGetContext(OnRequest, null);

            if (context.Request.HttpMethod == "GET")
            {
                // The app lookup that SocialManager makes (its setting points here): no app found.
                byte[] none = Encoding.UTF8.GetBytes("{\"resultCount\":0,\"results\":[]}");
                context.Response.OutputStream.Write(none, 0, none.Length);
                context.Response.Close();
                return;
            }

            if (context.Request.Url.AbsolutePath.EndsWith("/receiptAndroid"))
            {
                context.Response.StatusCode = CheckReceipt(context.Request.InputStream) ? 200 : 400;
                context.Response.Close();
                return;
            }

            var record = new ReceivedRecord();
            foreach (string name in context.Request.Headers.AllKeys)
                record.Headers[name.ToLowerInvariant()] = context.Request.Headers[name];
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                record.Body = reader.ReadToEnd();
            lock (records) records.Add(record);
            Console.Error.WriteLine("[Records] " + Describe(record));

            byte[] answer = Encoding.UTF8.GetBytes("{\"RecordId\":\"" + Guid.NewGuid().ToString("N") + "\",\"Encrypted\":false}");
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/x-amz-json-1.1";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        /// <summary>Whether the receipt's purchase data names a purchase of the receipt's game bundle (logged).</summary>
        private static bool CheckReceipt(Stream body)
        {
            string product = null;
            bool valid = false;
            try
            {
                using (var reader = new StreamReader(body, Encoding.UTF8))
                {
                    var receipt = Newtonsoft.Json.Linq.JObject.Parse(reader.ReadToEnd())["receipt"];
                    var data = Newtonsoft.Json.Linq.JObject.Parse((string)receipt["data"]);
                    product = (string)data["productId"];
                    valid = (string)data["packageName"] == (string)receipt["gameBundle"] && (int?)data["purchaseState"] == 0;
                }
            }
            catch (Exception) { }
            Console.Error.WriteLine("[Receipts] " + product + (valid ? " valid" : " rejected"));
            return valid;
        }

        /// <summary>The target header, the stream and the record's data (base64 in the body) as text.</summary>
        private static string Describe(ReceivedRecord record)
        {
            record.Headers.TryGetValue("x-amz-target", out string target);
            try
            {
                var body = Newtonsoft.Json.Linq.JObject.Parse(record.Body);
                string data = (string)body["Record"]?["Data"];
                return target + " " + body["DeliveryStreamName"] + " " +
                    (data == null ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(data)));
            }
            catch (Exception e)
            {
                return target + " unreadable body (" + e.Message + ")";
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
