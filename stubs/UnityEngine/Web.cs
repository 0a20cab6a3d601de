// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm over real HTTP (HttpClient), and JsonUtility handed
// on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => Fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));

        /// <summary>Not Unity API: the form as an HTTP body (application/x-www-form-urlencoded).</summary>
        public HttpContent ToHttpContent() => new FormUrlEncodedContent(Fields);
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient Client = new HttpClient();
        private readonly Task _task;
        private long _received;
        private long _total = -1;
        private byte[] _bytes;

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            _task = Run(form == null ? new HttpRequestMessage(HttpMethod.Get, url) : new HttpRequestMessage(HttpMethod.Post, url) { Content = form.ToHttpContent() });
            EngineHost.TrackAsync(_task);
        }

        public string url { get; }
        public bool isDone => _task.IsCompleted;
        public float progress => isDone ? 1f : _total > 0 ? (float)_received / _total : 0f;
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public byte[] bytes => isDone ? _bytes ?? new byte[0] : null;
        public string text => isDone && _bytes != null ? Encoding.UTF8.GetString(_bytes) : string.Empty;
        public override bool keepWaiting => !isDone;

        // An asset bundle only when the data carries Unity's bundle signature, as Unity returns null otherwise.
        public AssetBundle assetBundle =>
            isDone && _bytes != null && _bytes.Length > 7 && Encoding.ASCII.GetString(_bytes, 0, 7) == "UnityFS" ? new AssetBundle(_bytes) { name = url } : null;

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (isDone && _bytes != null) texture.LoadImage(_bytes);
        }

        public void Dispose()
        {
        }

        private async Task Run(HttpRequestMessage request)
        {
            try
            {
                using (var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    lock (responseHeaders)
                    {
                        responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (var header in response.Headers.Concat(response.Content.Headers)) responseHeaders[header.Key] = string.Join(", ", header.Value);
                    }
                    _total = response.Content.Headers.ContentLength ?? -1;
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    using (var memory = new MemoryStream())
                    {
                        var buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            memory.Write(buffer, 0, read);
                            _received += read;
                        }
                        _bytes = memory.ToArray();
                    }
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver()
        };

        public static string ToJson(object obj) => obj == null ? string.Empty : JsonConvert.SerializeObject(obj, Settings);

        public static string ToJson(object obj, bool prettyPrint) => obj == null ? string.Empty : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);

        // Unity's rules: public and [SerializeField] fields of serializable types (primitives, strings, enums, Unity
        // structs, [Serializable] classes and structs, lists/arrays of those); no properties; objects built without a constructor.
        private sealed class UnityContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
                return objectType.GetFields(flags)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                    .Cast<System.Reflection.MemberInfo>()
                    .ToList();
            }

            private static bool IsSerializable(Type type)
            {
                if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
                if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Namespace == "UnityEngine" || type.IsDefined(typeof(SerializableAttribute), false);
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }

            protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(Type.EmptyTypes) == null)
                {
                    contract.OverrideCreator = null;
                    contract.CreatorParameters.Clear();
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }
        }
    }
}
