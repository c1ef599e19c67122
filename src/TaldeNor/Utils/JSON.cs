using Newtonsoft.Json;

namespace TaldeNor.Utils
{
	/// <summary>
	/// JSON text to objects and back, through Json.NET.
	/// </summary>
	public static class JSON
	{
		/// <summary>
		/// indented lays the text out on several lines; ignoreNulls leaves out members that are
		/// null, which then keep their default when read back.
		/// </summary>
		public static string Serialize(object value, bool indented, bool ignoreNulls)
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.NullValueHandling = ignoreNulls ? NullValueHandling.Ignore : NullValueHandling.Include;
			return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None, settings);
		}

		public static T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
