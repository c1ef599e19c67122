/*
 * Turns the game's calls into calls on the billing, games-services, native-utility and Google
 * Analytics plugins, and turns their callbacks back into the public events. Each request returns
 * at once; its answer arrives later in a private handler. That handler raises the matching event
 * only when the game has registered that native event name with addEventListener and the event has
 * a subscriber, so a request with no listener still runs but reports nothing. The handlers are
 * hooked by SubscribeInAppPurchases for billing, by the games-services calls themselves and by
 * CheckIsPackageInstalled. Some calls need state set first: setBase64 before loadStore, and
 * StartSessionGoogleAnalytics before any logging call.
 */
using System;
using System.Collections.Generic;
using AlleTro.IAPValidator;
using UnityEngine;

namespace AlleTro
{
    /// <summary>
    /// The game's bridge to the platform: Google Play billing, games services, native messages,
    /// URLs, mail, package checks and Google Analytics, all through Android Native and the Google
    /// Analytics plugin. It keeps the products and the store state, and raises its events only for
    /// the native events the game asked for with addEventListener.
    /// </summary>
    public static class Bridge
    {
        #region Events

        /// <summary>(success, product id, error)</summary>
        public static event Action<bool, string, string> OnProductConsumed;

        /// <summary>
        /// Raised after loadStore with whether billing setup succeeded, when
        /// ON_BILLING_SETUP_FINISHED is listened for.
        /// </summary>
        public static event Action<bool> OnBillingConnected;

        /// <summary>(state, product id, error, success)</summary>
        public static event Action<string, string, string, bool> OnTransactionComplete;

        /// <summary>
        /// Raised after RetrieveProducDetails with whether the details came back, when
        /// ON_RETRIEVE_PRODUC_FINISHED is listened for.
        /// </summary>
        public static event Action<bool> OnRetrieveProductFinished;

        /// <summary>
        /// Raised with whether the Google Play connection succeeded, when
        /// GAME_CENTER_PLAYER_AUTHENTICATED is listened for.
        /// </summary>
        public static event Action<bool> OnGameCenterAuth;

        /// <summary>(success, score)</summary>
        public static event Action<bool, int> OnScoreLoaded;

        /// <summary>
        /// Each loaded achievement's id with its progress from GetAchievementProgress, so always 0
        /// or 100; raised only when the load succeeded.
        /// </summary>
        public static event Action<List<PluginsTemplate.AchievementInfo>> OnAchievementsLoaded;

        /// <summary>(package name, installed)</summary>
        public static event Action<string, bool> OnPackageInstalled;

        #endregion

        /// <summary>
        /// The native event names asked for; as a set, asking twice for one name changes nothing,
        /// and no name is ever removed.
        /// </summary>
        private static readonly HashSet<string> _listenedEvents = new HashSet<string>();
        /// <summary>
        /// The store's public key that loadStore passes to Connect; it stays empty until setBase64
        /// runs.
        /// </summary>
        private static string _base64 = string.Empty;
        /// <summary>
        /// The leaderboard named by the last loadCurrentPlayerScore; onLeaderboardsLoaded reads it
        /// only when the load answers, so a later call made before that answer changes which board
        /// is reported.
        /// </summary>
        private static string _scoreLeaderboardId;
        /// <summary>
        /// Set by StartSessionGoogleAnalytics; the three logging methods call through it, so they
        /// need that call first.
        /// </summary>
        private static GoogleAnalyticsV3 _googleAnalytics;

        /// <summary>
        /// Asks for one native event (e.g. "ON_PRODUCT_CONSUMED", "PACKAGE_INSTALLED"); the matching
        /// Bridge event is raised only once it has been asked for.
        /// </summary>
        public static void addEventListener(string eventName)
        {
            _listenedEvents.Add(eventName);
        }

        private static bool listens(string eventName)
        {
            return _listenedEvents.Contains(eventName);
        }

        #region Billing

        public static bool IsConnected
        {
            get { return AndroidInAppPurchaseManager.Client.IsConnected; }
        }

        public static bool IsStoreLoaded
        {
            get { return AndroidInAppPurchaseManager.Client.IsInventoryLoaded; }
        }

        public static void addProduct(string productId)
        {
            AndroidInAppPurchaseManager.Client.AddProduct(productId);
        }

        public static void setBase64(string base64)
        {
            _base64 = base64;
        }

        /// <summary>
        /// Hooks the billing results to the Bridge events; removing first keeps one subscription.
        /// </summary>
        public static void SubscribeInAppPurchases()
        {
            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= onBillingSetupFinished;
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= onRetrieveProductsFinished;
            AndroidInAppPurchaseManager.ActionProductPurchased -= onProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed -= onProductConsumed;
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += onBillingSetupFinished;
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += onRetrieveProductsFinished;
            AndroidInAppPurchaseManager.ActionProductPurchased += onProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += onProductConsumed;
        }

        /// <summary>
        /// Connects to the store with the public key; the answer comes as OnBillingConnected.
        /// </summary>
        public static void loadStore()
        {
            AndroidInAppPurchaseManager.Client.Connect(_base64);
        }

        public static void RetrieveProducDetails()
        {
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        }

        public static void buyProduct(string productId)
        {
            AndroidInAppPurchaseManager.Client.Purchase(productId);
        }

        public static void Consume(string productId)
        {
            AndroidInAppPurchaseManager.Client.Consume(productId);
        }

        /// <summary>
        /// Null until the store has sent the product's details.
        /// </summary>
        public static ProductTemplate GetProductById(string productId)
        {
            // The null check keeps Cast from being called on a product the inventory does not
            // have.
            GoogleProductTemplate product = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(productId);
            return product == null ? null : ProductTemplate.Cast(product);
        }

        public static bool IsProductPurchased(string productId)
        {
            return AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(productId);
        }

        public static void EnableImmersiveMode()
        {
            ImmersiveMode.Instance.EnableImmersiveMode();
        }

        private static void onBillingSetupFinished(BillingResult result)
        {
            // Both tests are needed: without the listener test the game would get events it never
            // asked for, and without the null test raising an event with no subscriber would
            // throw.
            if (listens("ON_BILLING_SETUP_FINISHED") && OnBillingConnected != null)
            {
                OnBillingConnected(result.IsSuccess);
            }
        }

        private static void onRetrieveProductsFinished(BillingResult result)
        {
            if (listens("ON_RETRIEVE_PRODUC_FINISHED") && OnRetrieveProductFinished != null)
            {
                OnRetrieveProductFinished(result.IsSuccess);
            }
        }

        /// <summary>
        /// A bought product's receipt goes to the Validator first; the transaction completes with
        /// its answer, which fails only when the server rejects the receipt.
        /// </summary>
        private static void onProductPurchased(BillingResult result)
        {
            if (!listens("ON_PRODUCT_PURCHASED"))
            {
                return;
            }

            // The id falls back to an empty string when the result carries no Purchase, so the
            // failure event still gets a non-null id.
            string productId = result.Purchase != null ? result.Purchase.SKU : string.Empty;
            if (!result.IsSuccess)
            {
                // A failed purchase skips validation and reports the state "Failed" with the
                // store's message.
                completeTransaction("Failed", productId, result.Message, false);
                return;
            }

            // The transaction completes in the Validator's callback, not here; its state and
            // product id come from that callback, and a rejected receipt reports VALIDATION_FAILED
            // with success false.
            Validator.Instance.ValidateReceipt(result.Purchase, (validated, validatedId, state) =>
            {
                completeTransaction(state, validatedId, validated ? string.Empty : "VALIDATION_FAILED", validated);
            });
        }

        private static void completeTransaction(string state, string productId, string error, bool success)
        {
            // No listener test here, since onProductPurchased has already checked
            // ON_PRODUCT_PURCHASED before either path reaches this.
            if (OnTransactionComplete != null)
            {
                OnTransactionComplete(state, productId, error, success);
            }
        }

        private static void onProductConsumed(BillingResult result)
        {
            if (listens("ON_PRODUCT_CONSUMED") && OnProductConsumed != null)
            {
                // The store message is passed only on failure; on success the error is empty.
                OnProductConsumed(result.IsSuccess, result.Purchase != null ? result.Purchase.SKU : string.Empty,
                    result.IsSuccess ? string.Empty : result.Message);
            }
        }

        #endregion

        #region Games services

        public static bool IsPlayerConnected
        {
            // Only STATE_CONNECTED counts; every other connection state reads false.
            get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; }
        }

        /// <summary>
        /// Signs the player in; the answer comes as OnGameCenterAuth.
        /// </summary>
        public static void initGameCenterManager()
        {
            // The games handlers are hooked before connecting, so the connection result reaches
            // onConnectionResult.
            subscribeGames();
            GooglePlayConnection.Instance.Connect();
        }

        /// <summary>
        /// Loads the leaderboards; the player's all-time score on this one comes as OnScoreLoaded.
        /// </summary>
        public static void loadCurrentPlayerScore(string leaderboardId)
        {
            subscribeGames();
            // Stored before loading, because onLeaderboardsLoaded looks the board up by this id
            // once the load answers.
            _scoreLeaderboardId = leaderboardId;
            GooglePlayManager.Instance.LoadLeaderBoards();
        }

        public static void showLeaderboard(string leaderboardId)
        {
            GooglePlayManager.Instance.ShowLeaderBoardById(leaderboardId);
        }

        public static void reportScore(int score, string leaderboardId)
        {
            GooglePlayManager.Instance.SubmitScoreById(leaderboardId, score);
        }

        /// <summary>
        /// The player's achievements come as OnAchievementsLoaded.
        /// </summary>
        public static void LoadAchievements()
        {
            subscribeGames();
            GooglePlayManager.Instance.LoadAchievements();
        }

        /// <summary>
        /// The player's progress on an achievement among the loaded ones, in percent: 100 once unlocked.
        /// </summary>
        public static float GetAchievementProgress(string achievementId)
        {
            GPAchievement achievement = GooglePlayManager.Instance.GetAchievement(achievementId);
            // A missing achievement (not loaded, or an unknown id) and every state but unlocked
            // all give 0; no value between 0 and 100 is returned.
            return achievement != null && achievement.State == GPAchievementState.STATE_UNLOCKED ? 100f : 0f;
        }

        public static void ShowAchievements()
        {
            GooglePlayManager.Instance.ShowAchievementsUI();
        }

        public static void UnlockAchievement(string achievementId)
        {
            GooglePlayManager.Instance.UnlockAchievementById(achievementId);
        }

        public static void ResetAchievements()
        {
            GooglePlayManager.Instance.ResetAllAchievements();
        }

        /// <summary>
        /// The same remove-then-add as SubscribeInAppPurchases; three public calls run it, so
        /// repeated calls still leave one handler per plugin action.
        /// </summary>
        private static void subscribeGames()
        {
            GooglePlayConnection.ActionConnectionResultReceived -= onConnectionResult;
            GooglePlayManager.ActionLeaderboardsLoaded -= onLeaderboardsLoaded;
            GooglePlayManager.ActionAchievementsLoaded -= onAchievementsLoaded;
            GooglePlayConnection.ActionConnectionResultReceived += onConnectionResult;
            GooglePlayManager.ActionLeaderboardsLoaded += onLeaderboardsLoaded;
            GooglePlayManager.ActionAchievementsLoaded += onAchievementsLoaded;
        }

        private static void onConnectionResult(GooglePlayConnectionResult result)
        {
            if (listens("GAME_CENTER_PLAYER_AUTHENTICATED") && OnGameCenterAuth != null)
            {
                OnGameCenterAuth(result.IsSucceeded);
            }
        }

        private static void onLeaderboardsLoaded(GooglePlayResult result)
        {
            if (!listens("GAME_CENTER_LEADERBOARD_SCORE_LOADED") || OnScoreLoaded == null)
            {
                return;
            }

            // A failed load, or an id the loaded boards lack, leaves the board null; the score is
            // then null too and the event reports (false, 0). A loaded all-time global score of
            // 1234 reports (true, 1234), the long score cast to int.
            GPLeaderBoard leaderboard = result.IsSucceeded ? GooglePlayManager.Instance.GetLeaderBoard(_scoreLeaderboardId) : null;
            GPScore score = leaderboard != null ? leaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL) : null;
            OnScoreLoaded(score != null, score != null ? (int)score.LongScore : 0);
        }

        private static void onAchievementsLoaded(GooglePlayResult result)
        {
            // Unlike the score handler, a failed load raises nothing at all rather than reporting
            // failure.
            if (!result.IsSucceeded || !listens("GAME_CENTER_ACHIEVEMENTS_LOADED") || OnAchievementsLoaded == null)
            {
                return;
            }

            var achievements = new List<PluginsTemplate.AchievementInfo>();
            foreach (GPAchievement achievement in GooglePlayManager.Instance.Achievements)
            {
                // Each achievement's progress is read again from the manager by its id through
                // GetAchievementProgress.
                achievements.Add(new PluginsTemplate.AchievementInfo { Id = achievement.Id, Progress = GetAchievementProgress(achievement.Id) });
            }
            OnAchievementsLoaded(achievements);
        }

        #endregion

        #region Messages, social and device

        public static void showMessage(string title, string message)
        {
            Message.Create(title, message);
        }

        public static void openUrl(string url)
        {
            Application.OpenURL(url);
        }

        public static void sendMail(string subject, string to)
        {
            AndroidSocialGate.SendMail(subject, string.Empty, subject, to);
        }

        /// <summary>
        /// The answer comes as OnPackageInstalled.
        /// </summary>
        public static void CheckIsPackageInstalled(string packageName)
        {
            // Remove-then-add keeps one handler however many packages are checked; each answer
            // carries its own package name, so the game can tell the results apart.
            AndroidNativeUtility.OnPackageCheckResult -= onPackageCheckResult;
            AndroidNativeUtility.OnPackageCheckResult += onPackageCheckResult;
            AndroidNativeUtility.Instance.CheckIsPackageInstalled(packageName);
        }

        private static void onPackageCheckResult(AN_PackageCheckResult result)
        {
            if (listens("PACKAGE_INSTALLED") && OnPackageInstalled != null)
            {
                OnPackageInstalled(result.packageName, result.IsSucceeded);
            }
        }

        #endregion

        #region Google Analytics

        public static void StartSessionGoogleAnalytics(GoogleAnalyticsV3 googleAnalytics)
        {
            _googleAnalytics = googleAnalytics;
            // Stored before StartSession, so the later logging calls reach the same tracker whose
            // session was started.
            _googleAnalytics.StartSession();
        }

        /// <summary>
        /// The custom dimensions go in order as dimensions 1, 2, ...; null sends none.
        /// </summary>
        public static void logEventGoogleAnalytics(string category, string action, string label, List<string> customDimensions)
        {
            EventHitBuilder builder = new EventHitBuilder()
                .SetEventCategory(category)
                .SetEventAction(action)
                .SetEventLabel(label);
            // The null test sits in the loop condition, so a null list ends the loop before its
            // first pass instead of throwing.
            for (int i = 0; customDimensions != null && i < customDimensions.Count; i++)
            {
                builder.SetCustomDimension(i + 1, customDimensions[i]);
            }
            _googleAnalytics.LogEvent(builder);
        }

        public static void logScreenGoogleAnalytics(string screen, List<string> customDimensions)
        {
            AppViewHitBuilder builder = new AppViewHitBuilder().SetScreenName(screen);
            // The same numbering as logEventGoogleAnalytics: list index i goes out as dimension i
            // + 1.
            for (int i = 0; customDimensions != null && i < customDimensions.Count; i++)
            {
                builder.SetCustomDimension(i + 1, customDimensions[i]);
            }
            _googleAnalytics.LogScreen(builder);
        }

        /// <summary>
        /// One transaction with one item line: the product, its unit price and the quantity.
        /// </summary>
        public static void logRealMoneyPurchase(string productId, int quantity, string affiliation, double price, string currencyCode, List<string> customDimensions)
        {
            // A fresh GUID per call ties the transaction to its item line, so two purchases of one
            // product are logged as two transactions.
            string transactionId = Guid.NewGuid().ToString();
            // Revenue is the unit price times the quantity, e.g. 0.99 × 3 = 2.97, with tax and
            // shipping 0; the item line below gets the unit price, not this total.
            _googleAnalytics.LogTransaction(transactionId, affiliation, price * quantity, 0, 0, currencyCode);
            _googleAnalytics.LogItem(transactionId, productId, productId, affiliation, price, quantity, currencyCode);
        }

        #endregion
    }
}
