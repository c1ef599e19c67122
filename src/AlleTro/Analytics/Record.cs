using System;

namespace AlleTro.Analytics
{
    /// <summary>
    /// The record of a PutRecord request. Firehose takes the record's bytes as a base64 blob, so
    /// the event's JSON is encoded here; JsonUtility writes the public field as "Data".
    /// </summary>
    [Serializable]
    public class Record
    {
        public string Data;

        public Record(string json)
        {
            this.Data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
        }
    }
}
