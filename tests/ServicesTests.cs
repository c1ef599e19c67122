/*
 * Two end-to-end checks of game services that share only the Hex helper. The analytics test points
 * NetworkManager at a local RecordsListener and sends one event. It then pumps the player loop
 * until the listener has a record whose decoded data carries that event's action. Finally it
 * rebuilds the AWS SigV4 signature from the received headers and body and compares it with the
 * authorization header. The ads test shows the same rewarded placement twice and counts the
 * callbacks each show raises.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AlleTro.Analytics;
using PluginsTemplate.Managers;
using Newtonsoft.Json.Linq;
using RecordsService;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// An analytics event goes through AlleTro.Analytics (buffered until its subsystems start,
        /// queued, given a body and an AWS SigV4 signature) and reaches the records service as a
        /// PutRecord on the events stream whose signature checks out.
        /// </summary>
        [Fact]
        public void AnAnalyticsEventReachesTheRecordsServiceSigned()
        {
            // Disposed when the test ends; EndPoint is set before the Analytics component is
            // created, so the requests it makes are aimed at this listener.
            using var service = new RecordsListener();
            NetworkManager.EndPoint = service.Url;

            var analytics = new GameObject("Analytics").AddComponent<Analytics>();
            analytics.SendEvent("Battle", "Win", "Stage3", new Dictionary<string, string> { { "quantity", "7" } });

            ReceivedRecord received = null;
            JObject record = null;
            var clock = Stopwatch.StartNew();
            // Each pass runs one frame so the analytics subsystems and queue advance, sleeps
            // briefly, then rescans every record received so far; after 20 seconds record stays
            // null and the NotNull assert fails.
            while (record == null && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                PlayerLoopRunner.RunFrame();
                System.Threading.Thread.Sleep(2);
                foreach (var r in service.Records)
                {
                    // The body is JSON whose Record.Data holds the event as base64-encoded UTF-8
                    // JSON; records with any other action are skipped.
                    var data = JObject.Parse(r.Body)["Record"]["Data"].ToString();
                    var inner = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data)));
                    if ((string)inner["action"] == "Win") { received = r; record = inner; }
                }
            }

            Assert.NotNull(record);
            Assert.True(analytics.Initialized);
            Assert.Equal("Battle", (string)record["category"]);
            Assert.Equal("Stage3", (string)record["label"]);
            Assert.Equal("7", (string)record["quantity"]);
            Assert.False(string.IsNullOrEmpty((string)record["user_id"]));
            // The sequence arrives as a string and must parse to a positive integer.
            Assert.True(int.Parse((string)record["sequence"]) > 0);
            Assert.Equal("events-stream", (string)JObject.Parse(received.Body)["DeliveryStreamName"]);
            Assert.Equal("Firehose_20150804.PutRecord", received.Headers["x-amz-target"]);

            // The signature, worked out here from what arrived, as the records service would.
            string amzDate = received.Headers["x-amz-date"];
            // The credential scope is the first 8 characters of x-amz-date (its date part), then
            // region, service and the fixed terminator, joined by slashes.
            string scope = amzDate.Substring(0, 8) + "/eu-west-1/firehose/aws4_request";
            // Lower-case header names, sorted and joined by semicolons; the same list goes into
            // the canonical request and into the authorization header.
            string signed = "content-length;content-type;host;x-amz-date;x-amz-target";
            // Canonical request: method, path "/", an empty query line, one name:value line per
            // signed header, a blank line, the signed list, then the body's hex SHA-256. The
            // length is the UTF-8 byte count, which differs from the character count for non-ASCII
            // text.
            string canonical = "POST\n/\n\n" +
                "content-length:" + Encoding.UTF8.GetByteCount(received.Body) + "\n" +
                "content-type:" + received.Headers["content-type"] + "\n" +
                "host:" + Constants.HostAmazon + "\n" +
                "x-amz-date:" + amzDate + "\n" +
                "x-amz-target:" + received.Headers["x-amz-target"] + "\n\n" +
                signed + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(received.Body)));
            // The string to sign is the algorithm, the timestamp, the scope and the hash of the
            // canonical request, one per line.
            string toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));
            // The signing key is an HMAC chain: each scope part, in order, is hashed with the
            // previous result as key, starting from "AWS4" plus the secret.
            byte[] key = Encoding.UTF8.GetBytes("AWS4" + Constants.AWSSecretKey);
            foreach (string part in new[] { amzDate.Substring(0, 8), "eu-west-1", "firehose", "aws4_request" })
                key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));
            string signature = Hex(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(toSign)));

            // The whole header is compared as one string, so spacing and the comma order must
            // match exactly.
            Assert.Equal("AWS4-HMAC-SHA256 Credential=" + Constants.AWSAccesKey + "/" + scope +
                         ", SignedHeaders=" + signed + ", Signature=" + signature, received.Headers["authorization"]);
        }

        /// <summary>
        /// The ads manager starts itself, preloads the rewarded placements through its mediator,
        /// freezes the game while an ad is on screen and tells the tag's and the "Ad-Any" listeners
        /// when it closes; a second show with nothing fetched fails and tells the player.
        /// </summary>
        [Fact]
        public void ARewardedAdFreezesTheGameWhileShownAndAnUnfetchedOneFails()
        {
            // IsInitialized is true straight after AddComponent, with no init call made by the
            // test.
            var ads = new GameObject("Ads").AddComponent<AdsManager>();
            Assert.True(ads.IsInitialized());

            // -1 marks "OnShow never ran"; a show that skipped the callback fails the 0 check
            // below.
            float timeScaleWhileShown = -1;
            int closed = 0, anyClosed = 0, failed = 0;
            // Emptied so that the "Video not available" check sees only messages opened by this
            // test.
            AndroidMessage.Open.Clear();
            ads.GetCallbacks(ads.FreeGachaId, AdType.Rewarded).OnShow += () => timeScaleWhileShown = Time.timeScale;
            ads.GetCallbacks(ads.FreeGachaId, AdType.Rewarded).OnClose += () => closed++;
            ads.GetCallbacks(ads.FreeGachaId, AdType.Rewarded).OnFailed += () => failed++;
            ads.GetCallbacks(ads.AnyAdId, AdType.Rewarded).OnClose += () => anyClosed++;

            // No frames are run after Show: the show, the close callbacks and the time scale
            // returning to 1 all happen within this call.
            ads.Show(ads.FreeGachaId, AdType.Rewarded);
            Assert.Equal(0f, timeScaleWhileShown);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal((1, 1, 0), (closed, anyClosed, failed));

            // The first show used the fetched ad, so this one fails: only OnFailed fires and the
            // close counters stay at 1.
            ads.Show(ads.FreeGachaId, AdType.Rewarded);
            Assert.Equal((1, 1, 1), (closed, anyClosed, failed));
            Assert.Contains(AndroidMessage.Open, m => m.title == "Video not available");
        }

        /// <summary>
        /// Convert.ToHexString gives upper-case hex, and SigV4 hashes and signatures are
        /// lower-case.
        /// </summary>
        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();
    }
}
