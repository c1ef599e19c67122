// Stands in for Android Native's native pop-ups (AndroidDialog, AndroidMessage, AndroidDialogResult).
// There is no device screen: an open pop-up is a "AndroidPopUp" object listed in Open, logged, and
// answered through its callback when a host or test calls Answer/Close, or by itself on its next
// frame with the plain answer AutoAnswer/AutoClose names (a dialog says NO, a message is closed).
// Set AutoAnswer to null or AutoClose to false to leave them open for the caller to answer.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidDialogResult
{
    YES,
    NO,
    CLOSED
}

public class AndroidDialog : MonoBehaviour
{
    /// <summary>The answer a dialog gives by itself on its next frame; null keeps it open.</summary>
    public static AndroidDialogResult? AutoAnswer = AndroidDialogResult.NO;

    public static readonly List<AndroidDialog> Open = new List<AndroidDialog>();

    public string title;
    public string message;
    public string yes;
    public string no;

    public event Action<AndroidDialogResult> ActionComplete = delegate { };

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        AndroidDialog dialog = new GameObject("AndroidPopUp").AddComponent<AndroidDialog>();
        dialog.title = title;
        dialog.message = message;
        dialog.yes = yes;
        dialog.no = no;
        Open.Add(dialog);
        Debug.Log("[Android dialog] " + title + ": " + message + " [" + yes + " / " + no + "]");
        return dialog;
    }

    private void Update()
    {
        if (AutoAnswer.HasValue) Answer(AutoAnswer.Value);
    }

    public void Answer(AndroidDialogResult result)
    {
        if (!Open.Remove(this)) return;
        Debug.Log("[Android dialog] " + title + " answered " + result);
        Destroy(gameObject);
        ActionComplete(result);
    }
}

public class AndroidMessage : MonoBehaviour
{
    /// <summary>Whether a message closes by itself on its next frame.</summary>
    public static bool AutoClose = true;

    public static readonly List<AndroidMessage> Open = new List<AndroidMessage>();

    public string title;
    public string message;
    public string ok;

    public event Action OnComplete = delegate { };

    public static AndroidMessage Create(string title, string message, string ok)
    {
        AndroidMessage popUp = new GameObject("AndroidPopUp").AddComponent<AndroidMessage>();
        popUp.title = title;
        popUp.message = message;
        popUp.ok = ok;
        Open.Add(popUp);
        Debug.Log("[Android message] " + title + ": " + message + " [" + ok + "]");
        return popUp;
    }

    private void Update()
    {
        if (AutoClose) Close();
    }

    public void Close()
    {
        if (!Open.Remove(this)) return;
        Destroy(gameObject);
        OnComplete();
    }
}
