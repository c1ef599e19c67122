// Stands in for Android Native's device utilities as AlleTro.Bridge calls them
// (AndroidNativeUtility's package check, AndroidSocialGate's mail, ImmersiveMode). There is no
// device: no other app is installed (a check answers "not installed" on the next frame), a mail
// is logged, and immersive mode is a flag.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AN_PackageCheckResult
{
    public string packageName;
    public bool IsSucceeded;
}

public class AndroidNativeUtility : SA.Common.Pattern.Singleton<AndroidNativeUtility>
{
    public static event Action<AN_PackageCheckResult> OnPackageCheckResult = delegate { };

    private readonly Queue<Action> _pending = new Queue<Action>();

    public void CheckIsPackageInstalled(string packageName)
    {
        Debug.Log("[Android] CheckIsPackageInstalled " + packageName);
        _pending.Enqueue(() => OnPackageCheckResult(new AN_PackageCheckResult { packageName = packageName, IsSucceeded = false }));
    }

    private void Update()
    {
        for (int n = _pending.Count; n > 0; n--) _pending.Dequeue()();
    }
}

public static class AndroidSocialGate
{
    public static void SendMail(string bodyTitle, string body, string subject, string recipients)
    {
        Debug.Log("[Android mail] to " + recipients + ": " + subject + " (" + bodyTitle + ") " + body);
    }
}

public class ImmersiveMode : SA.Common.Pattern.Singleton<ImmersiveMode>
{
    public bool IsEnabled { get; private set; }

    public void EnableImmersiveMode()
    {
        Debug.Log("[Android] immersive mode");
        IsEnabled = true;
    }
}
