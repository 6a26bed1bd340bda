// Stand-in for Unity's UnityEngine.Resources (headless engine stand-in): loads assets from <Application.dataPath>/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
            Type type = typeof(T);
            Object asset = null;
            // Only text assets from .txt and ScriptableObjects from .json load here, and other
            // types give null, while Unity loads any asset type under Resources.
            if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
                asset = new TextAsset(File.ReadAllText(file + ".txt"));
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(file + ".json"))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), asset, FieldResolver.Settings);
                for (Type t = type; t != null; t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod("OnEnable", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (m != null) { m.Invoke(asset, null); break; }
                }
            }
            if (asset != null) asset.name = Path.GetFileName(path);
            return (T)asset;
        }
    }

    // Unity's serialization rule: public and [SerializeField] instance fields (not readonly, not [NonSerialized]), base class first.
    internal sealed class FieldResolver : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        protected override List<MemberInfo> GetSerializableMembers(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && !(t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t)); t = t.BaseType) chain.Insert(0, t);
            var members = new List<MemberInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) members.Add(f);
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
    }
}
