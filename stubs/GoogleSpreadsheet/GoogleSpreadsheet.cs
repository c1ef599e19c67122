// Stands in for the GoogleSpreadsheet plugin's component, which downloads the economy sheets from a
// server. Here GetData reads them from Resources/EconomyData.json:
//   {"version": "1", "build": "1", "sheets": {"SheetName": [{"Column": value, ...}, ...], ...}}
// and hands them to onSuccess, or calls onError when the file is missing or broken, on the next frame
// (a download answers later, never within the call). No server is asked, so onNewVersionEvent never fires.
using System;
using System.Collections;
using GSSNiceJson;
using UnityEngine;
using UnityEngine.Events;

public class GoogleSpreadsheet : MonoBehaviour
{
    public const string DataFile = "EconomyData";

    /// <summary>One version of the sheets: every sheet is an array of row objects.</summary>
    public class Data
    {
        public string version;
        public string build;
        public JsonNode sheets;
    }

    [Serializable]
    public class NewVersionEvent : UnityEvent<Data>
    {
    }

    public NewVersionEvent onNewVersionEvent = new NewVersionEvent();

    public void GetData(Action<Data> onSuccess, Action onError)
    {
        StartCoroutine(Answer(onSuccess, onError));
    }

    private IEnumerator Answer(Action<Data> onSuccess, Action onError)
    {
        yield return null;
        Data data;
        try
        {
            data = ReadData();
        }
        catch (Exception e)
        {
            Debug.LogError("GoogleSpreadsheet: cannot read Resources/" + DataFile + ".json: " + e.Message);
            onError();
            yield break;
        }
        onSuccess(data);
    }

    private static Data ReadData()
    {
        TextAsset asset = Resources.Load<TextAsset>(DataFile);
        if (asset == null) throw new InvalidOperationException("no such file");
        JsonNode root = JsonNode.ParseJsonString(asset.text);
        JsonObject sheets = root["sheets"] as JsonObject;
        if (sheets == null) throw new InvalidOperationException("no \"sheets\" object");
        return new Data { version = (string)root["version"], build = (string)root["build"], sheets = sheets };
    }
}
