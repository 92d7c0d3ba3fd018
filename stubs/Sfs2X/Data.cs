// Replacement for the SmartFox client API (library): the typed data containers SFSObject and SFSArray.
// Each value keeps its type over the wire; a Get of another type fails, as in the real client.
// Wire form (see SmartFox.cs): an object is {"key":[type,value],...}, an array is [[type,value],...],
// type is one of b (Bool), i (Int), l (Long), f (Float), s (UtfString), t (Text), o (SFSObject),
// a (SFSArray), n (null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Only the value types b, i, l, f, s, t, o, a and n are kept, and SFSArray can only take
    /// objects, whereas the real client's containers also hold shorts, doubles, byte arrays, typed
    /// arrays and more, with matching Get and Add methods.
    /// </summary>
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string[] GetKeys();
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        bool GetBool(string key);
        string GetText(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutFloat(string key, float val);
        void PutBool(string key, bool val);
        void PutText(string key, string val);
        void PutUtfString(string key, string val);
        void PutSFSObject(string key, ISFSObject val);
        void PutSFSArray(string key, ISFSArray val);
        JsonObject ToJson();
    }

    public interface ISFSArray : IEnumerable
    {
        int Count { get; }
        void AddSFSObject(ISFSObject val);
        JsonArray ToJson();
    }

    /// <summary>A value with its wire type code.</summary>
    internal struct Typed
    {
        public char Type;
        public object Value;
        public Typed(char type, object value) { Type = type; Value = value; }

        public JsonArray ToJson()
        {
            JsonNode v;
            switch (Type)
            {
                case 'o': v = ((ISFSObject)Value).ToJson(); break;
                case 'a': v = ((ISFSArray)Value).ToJson(); break;
                case 'n': v = null; break;
                case 'b': v = JsonValue.Create((bool)Value); break;
                case 'i': v = JsonValue.Create((int)Value); break;
                case 'l': v = JsonValue.Create((long)Value); break;
                case 'f': v = JsonValue.Create((double)(float)Value); break;
                default: v = JsonValue.Create((string)Value); break;
            }
            return new JsonArray(JsonValue.Create(Type.ToString()), v);
        }

        public static Typed FromJson(JsonNode node)
        {
            char t = ((string)node[0])[0];
            JsonNode v = node[1];
            switch (t)
            {
                case 'o': return new Typed(t, SFSObject.FromJson((JsonObject)v));
                case 'a': return new Typed(t, SFSArray.FromJson((JsonArray)v));
                case 'n': return new Typed(t, null);
                case 'b': return new Typed(t, (bool)v);
                case 'i': return new Typed(t, (int)v);
                case 'l': return new Typed(t, (long)v);
                case 'f': return new Typed(t, (float)(double)v);
                case 's': case 't': return new Typed(t, (string)v);
            }
            throw new FormatException("unknown SFS type " + t);
        }

        public static readonly Dictionary<char, string> Names = new Dictionary<char, string> {
            {'b',"BOOL"},{'i',"INT"},{'l',"LONG"},{'f',"FLOAT"},{'s',"UTF_STRING"},{'t',"TEXT"},
            {'o',"SFS_OBJECT"},{'a',"SFS_ARRAY"},{'n',"NULL"} };
    }

    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, Typed> data = new Dictionary<string, Typed>();

        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public string[] GetKeys() { return data.Keys.ToArray(); }

        T Get<T>(string key, char type)
        {
            if (!data.TryGetValue(key, out Typed t) || t.Type == 'n')
            {
                if (default(T) == null) return default(T);
                throw new NullReferenceException("SFSObject has no value for key '" + key + "'");
            }
            if (t.Type != type)
                throw new InvalidCastException("SFSObject key '" + key + "' holds " + Typed.Names[t.Type] + ", read as " + Typed.Names[type]);
            return (T)t.Value;
        }

        public int GetInt(string key) { return Get<int>(key, 'i'); }
        public long GetLong(string key) { return Get<long>(key, 'l'); }
        public float GetFloat(string key) { return Get<float>(key, 'f'); }
        public bool GetBool(string key) { return Get<bool>(key, 'b'); }
        public string GetText(string key) { return Get<string>(key, 't'); }
        public ISFSObject GetSFSObject(string key) { return Get<ISFSObject>(key, 'o'); }
        public ISFSArray GetSFSArray(string key) { return Get<ISFSArray>(key, 'a'); }

        void Put(string key, char type, object val) { data[key] = val == null ? new Typed('n', null) : new Typed(type, val); }
        public void PutInt(string key, int val) { Put(key, 'i', val); }
        public void PutLong(string key, long val) { Put(key, 'l', val); }
        public void PutFloat(string key, float val) { Put(key, 'f', val); }
        public void PutBool(string key, bool val) { Put(key, 'b', val); }
        public void PutText(string key, string val) { Put(key, 't', val); }
        public void PutUtfString(string key, string val) { Put(key, 's', val); }
        public void PutSFSObject(string key, ISFSObject val) { Put(key, 'o', val); }
        public void PutSFSArray(string key, ISFSArray val) { Put(key, 'a', val); }

        public JsonObject ToJson()
        {
            var o = new JsonObject();
            foreach (var kv in data) o[kv.Key] = kv.Value.ToJson();
            return o;
        }

        public static SFSObject FromJson(JsonObject json)
        {
            var o = new SFSObject();
            foreach (var kv in json) o.data[kv.Key] = Typed.FromJson(kv.Value);
            return o;
        }
    }

    public class SFSArray : ISFSArray
    {
        readonly List<Typed> data = new List<Typed>();

        public int Count { get { return data.Count; } }

        public void AddSFSObject(ISFSObject val) { data.Add(new Typed('o', val)); }

        public IEnumerator GetEnumerator() { return data.Select(t => t.Value).GetEnumerator(); }

        public JsonArray ToJson()
        {
            var a = new JsonArray();
            foreach (var t in data) a.Add(t.ToJson());
            return a;
        }

        public static SFSArray FromJson(JsonArray json)
        {
            var a = new SFSArray();
            foreach (var n in json) a.data.Add(Typed.FromJson(n));
            return a;
        }
    }
}
