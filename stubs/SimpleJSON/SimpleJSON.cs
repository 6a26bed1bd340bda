// Stand-in for SimpleJSON: JSON.Parse and JSONNode over Newtonsoft.Json's JToken.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            try
            {
                return new JSONNode(JToken.ReadFrom(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None }));
            }
            catch (JsonException) { return null; }
        }
    }

    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        /// <summary>
        /// A missing key's node is not == null here, unlike SimpleJSON's.
        /// </summary>
        public JSONNode this[string key] { get { var o = token as JObject; return new JSONNode(o == null ? null : o[key]); } }

        public static implicit operator string(JSONNode n)
        {
            if (n == null || n.token == null || n.token.Type == JTokenType.Null) return null;
            var v = n.token as JValue;
            return v != null ? v.ToString(CultureInfo.InvariantCulture) : n.token.ToString(Formatting.None);
        }

        public double AsDouble
        {
            get { double d; return double.TryParse(this, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
        }

        public float AsFloat { get { return (float)AsDouble; } }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            var c = token as JContainer;
            if (c == null) yield break;
            foreach (var t in c)
                yield return new JSONNode(t is JProperty ? ((JProperty)t).Value : t);
        }
    }
}
