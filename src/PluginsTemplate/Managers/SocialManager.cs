using UnityEngine;
using System.Collections;
using System;
using PMNiceJson;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;

namespace PluginsTemplate.Managers
{
    /// <summary>
    /// Opens the studio's social pages, store listing and support mail through AlleTro.Bridge,
    /// using app deep links when the matching Android app is installed. Init asks the bridge
    /// whether three packages are installed; the answers arrive later in CheckPackageInstalled, so
    /// the *Installed flags stay false until then. Init also starts a coroutine that looks up this
    /// app's numeric ID by bundle identifier and stores it for AppId.
    /// </summary>
    public class SocialManager : Manager<SocialManager>
    {
        private int appID;
        /// <summary>
        /// These are package names, not web addresses: each is sent to the bridge's install check
        /// and matched against its reply in CheckPackageInstalled.
        /// </summary>
        private string _facebookURL = "com.facebook.katana";
        private string _twitterURL = "com.twitter.android";
        private string _googlePlusURL = "com.google.android.apps.plus";

        /// <summary>
        /// False until the bridge answers; the public setters let other code override them.
        /// </summary>
        private bool _facebookInstalled;
        private bool _twitterInstalled;
        private bool _googleInstalled;

        #region Getters
        public bool FacebookInstalled
        {
            get
            {
                return _facebookInstalled;
            }
            set
            {
                _facebookInstalled = value;
            }
        }

        public bool TwitterInstalled
        {
            get
            {
                return _twitterInstalled;
            }
            set
            {
                _twitterInstalled = value;
            }
        }

        public bool GoogleInstalled
        {
            get
            {
                return _googleInstalled;
            }
            set
            {
                _googleInstalled = value;
            }
        }

        /// <summary>
        /// Stays 0 until GetAppInfo parses a lookup result.
        /// </summary>
        public int AppId
        {
            get
            {
                return appID;
            }
        } 
        #endregion

        public override void Init()
        {
            base.Init();
            AlleTro.Bridge.addEventListener("PACKAGE_INSTALLED");
            // The handler is attached before the three checks are issued, so every reply reaches
            // CheckPackageInstalled.
            AlleTro.Bridge.OnPackageInstalled += CheckPackageInstalled;
            AlleTro.Bridge.CheckIsPackageInstalled(_facebookURL);
            AlleTro.Bridge.CheckIsPackageInstalled(_twitterURL);
            AlleTro.Bridge.CheckIsPackageInstalled(_googlePlusURL);

            StartCoroutine(GetAppInfo());
        }
        #region SocialMedia
        public void ShowFacebook()
        {
            if (!IsInitialized()) return;

            // The installed flag chooses between the app's deep link and the web page.
            if (_facebookInstalled)
            {
                AlleTro.Bridge.openUrl("fb://facewebmodal/f?href=https://www.facebook.com/ExampleStudioGames");
            }
            else
            {
                AlleTro.Bridge.openUrl("https://www.facebook.com/ExampleStudioGames");
            }
        }

        public void ShowTwitter()
        {
            if (!IsInitialized()) return;

            if (_twitterInstalled)
            {
                AlleTro.Bridge.openUrl("twitter://user?user_id=100000001");
            }
            else
            {
                AlleTro.Bridge.openUrl("https://twitter.com/examplestudio");
            }
        }

        public void ShowWeibo()
        {
            if (!IsInitialized()) return;
            AlleTro.Bridge.openUrl("https://weibo.com/p/1000000000000001/home?from=page_100505&mod=TAB&is_all=1");
        }
        public void ShowGoogle()
        {
            if (!IsInitialized()) return;

            if (_googleInstalled)
            {
                AlleTro.Bridge.openUrl("https://plus.google.com/+ExampleStudioGames/posts");
            }
            else
            {
                AlleTro.Bridge.openUrl("https://plus.google.com/+ExampleStudioGames/posts");
            }
        } 
        #endregion

        public void ShowRateUs(bool nativeRate)
        {
            if (!IsInitialized()) return;
            // Opens the Play Store listing built from this app's bundle identifier.
            AlleTro.Bridge.openUrl("https://play.google.com/store/apps/details?id=" + Application.identifier);
        }

        public void ShowMail()
        {
            string email = "support@studio.example";

            // The subject holds the support text, app version, economy data version, device model
            // and OS, so a support mail names the build and the device.
            string subject = TextsInGameData.Instance.SETTINGS_SUPPORT_MESSAGE + " v" + Application.version + " dm" + EconomyManager.Instance.CurrentDataVersion + " dev " + SystemInfo.deviceModel + " so " + SystemInfo.operatingSystem;

            AlleTro.Bridge.sendMail(subject, email);
        }

        /// <summary>
        /// The app lookup service; a run or test points it at this machine.
        /// </summary>
        public static string AppInfoUrl = "http://itunes.apple.com/lookup";

        private IEnumerator GetAppInfo()
        {
            // Queries the lookup service with this app's bundle identifier appended as bundleId.
            WWW www = new WWW(AppInfoUrl + "?bundleId=" + Application.identifier);
            yield return www;
            try
            {
                bool jsonObject = JsonNode.ParseJsonString(www.text).ContainsKey("results");
                JsonNode jsonNode = JsonNode.ParseJsonString(www.text);
                // Takes trackId from the first entry of results. If that raises
                // ArgumentOutOfRangeException it is logged below and appID keeps its old value;
                // other exceptions are not caught here.
                appID = (int)jsonNode["results"][0]["trackId"];
            }
            catch (ArgumentOutOfRangeException e)
            {
                Debug.Log("Failed on UIRateUS. Reason: " + e.Message);
            }
        }

        private void CheckPackageInstalled(string packageName, bool result)
        {

            // Replies for package names other than these three are ignored.
            if (packageName == _facebookURL)
            {
                _facebookInstalled = result;
            }
            else if (packageName == _twitterURL)
            {
                _twitterInstalled = result;
            }
            else if (packageName == _googlePlusURL)
            {
                _googleInstalled = result;
            }
        }
    }
}
