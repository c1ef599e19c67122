// Stands in for JSONObject (the "Defective" JSONObject asset): built from a string dictionary and
// written back as compact JSON by ToString. Writing is handed to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;

public class JSONObject
{
    private readonly Dictionary<string, string> _fields;

    public JSONObject(Dictionary<string, string> dic)
    {
        _fields = new Dictionary<string, string>(dic);
    }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(_fields, Formatting.None);
    }
}
