using System.Collections.Generic;

namespace AlleTro.Analytics
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns a new dictionary with this one's entries and then other's; on a shared key the
        /// value of other wins. Neither dictionary is changed; a null other adds nothing.
        /// </summary>
        public static Dictionary<string, string> Merge(this Dictionary<string, string> dictionary, Dictionary<string, string> other)
        {
            Dictionary<string, string> merged = new Dictionary<string, string>(dictionary);
            if (other != null)
            {
                foreach (KeyValuePair<string, string> pair in other)
                {
                    merged[pair.Key] = pair.Value;
                }
            }
            return merged;
        }
    }
}
