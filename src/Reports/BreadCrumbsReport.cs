using UnityEngine;

namespace Reports
{
    /// <summary>
    /// Breadcrumbs for crash reports: each screen the player enters leaves one. No crash service
    /// is bound here, so a breadcrumb is written to the log.
    /// </summary>
    public static class BreadCrumbsReport
    {
        public static void Log(string breadCrumb)
        {
            Debug.Log("BreadCrumb: " + breadCrumb);
        }
    }
}
