using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Parse;

namespace AlleTro {
    /// <summary>
    /// One cached instance per run, from Generate. The id comes from PlayerPrefs "UserId" or is
    /// generated once a server query returns.
    /// </summary>
    public class User {

        private static User currentUser;

        private string id;
        private bool idSaved;

        private Action<Task<IEnumerable<ParseObject>>> versionsInDevelopmentReceivedEventHandler;

        /// <summary>
        /// idSaved starts true, so an id read from PlayerPrefs is never written back. Only the
        /// query callback clears it.
        /// </summary>
        private User(string id) {
            this.id = id;
            this.idSaved = true;
            this.fetchUserId();
        }

        /// <summary>
        /// With no stored id, Id stays empty until the query callback runs.
        /// </summary>
        public static User Generate() {
            if (currentUser == null) {
                currentUser = new User(string.Empty);
            }
            return currentUser;
        }

        public string Id {
            get { return id; }
        }

        /// <summary>
        /// Writes only a freshly generated id. A call made before the query completes does nothing,
        /// so it must be repeated later.
        /// </summary>
        public void SaveIdIfNeeded() {
            if (idSaved == false) {
                PlayerPrefs.SetString("UserId", id);
                PlayerPrefs.Save();
            }
        }

        private void fetchUserId() {
            string storedId = PlayerPrefs.GetString("UserId", String.Empty);
            if (String.IsNullOrEmpty(storedId)) {
                this.generateUserId();
            }
            else {
                this.id = storedId;
            }
        }

        private void generateUserId() {
            
            string camelCaseAndroidVersion = "androidversion"; // Undocumented behaviour of parse does not allow camelCase in where clauses.
            versionsInDevelopmentReceivedEventHandler += this.onVersionsInDevelopmentReceived;

            ParseQuery<ParseObject> query = ParseObject.GetQuery("DevelopmentVersion")
                .WhereEqualTo(camelCaseAndroidVersion, Application.version)
                    .WhereEqualTo("bundleid", Application.identifier);

            // The continuation only sets id and idSaved. Writing to PlayerPrefs is left to
            // SaveIdIfNeeded.
            query.FindAsync().ContinueWith(versionsInDevelopmentReceivedEventHandler);
        }

        private void onVersionsInDevelopmentReceived(Task<IEnumerable<ParseObject>> completedQuery) {

            //Retrieve the result. If the query fails, result will be null.
            IEnumerable<ParseObject> result = null;
            // Result throws if the query faulted. That is treated the same as no match.
            try
            {
                result = completedQuery.Result;
            }
            catch (Exception) {
                result = null;
            }

            // The "Test_" prefix marks ids created by a build listed as a DevelopmentVersion for
            // this app version and bundle id.
            this.id = (result == null || this.currentVersionIsOnDevelopment(result) == false) ? //If anything failed, defaulting to a non-testing ID
                   System.Guid.NewGuid().ToString() : //There is no testable version of the game that has this version number/bundle ID.
                   "Test_" +System.Guid.NewGuid().ToString();//This is a version in testing

            this.idSaved = false;
        }

        private bool currentVersionIsOnDevelopment(IEnumerable<ParseObject> versionsInDevelopment) {
            //If array is empty, returns false.
            //Otherwise returns true.

            foreach (ParseObject version in versionsInDevelopment) {
                return true;
            }
            return false;
        }
    }
}
