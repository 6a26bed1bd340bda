// Stand-in for Unity's WWW, WWWForm and JsonUtility (headless engine stand-in): no network; requests are logged and done at once.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) { fields.Add(fieldName + "=" + value); }
    }

    public class WWW
    {
        public WWW(string url, WWWForm form) { Debug.Log("WWW POST " + url + " " + string.Join("&", form.fields.ToArray())); }
        public bool isDone { get { return true; } }
        public string error { get { return null; } }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, FieldResolver.Settings); }
    }
}
