// Stands in for the Parse SDK's queries (ParseObject.GetQuery, ParseQuery.WhereEqualTo, FindAsync).
// Parse is a server that is not rebuilt here: a query keeps its constraints and finds no objects.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        public string ClassName { get; private set; }

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className, new Dictionary<string, object>());
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        public string ClassName { get; private set; }
        public IDictionary<string, object> Where { get; private set; }

        internal ParseQuery(string className, Dictionary<string, object> where)
        {
            ClassName = className;
            Where = where;
        }

        /// <summary>A new query with one more "key equals value" constraint.</summary>
        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var where = new Dictionary<string, object>(Where);
            where[key] = value;
            return new ParseQuery<T>(ClassName, where);
        }

        /// <summary>No server answers: the result is an empty list.</summary>
        public Task<IEnumerable<T>> FindAsync()
        {
            System.Console.WriteLine("[Parse] find " + ClassName + " where " +
                string.Join(", ", Where.Select(kv => kv.Key + "=" + kv.Value)) + ": no objects");
            return Task.FromResult(Enumerable.Empty<T>());
        }
    }
}
