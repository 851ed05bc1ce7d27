// Stand-in for the Parse .NET SDK members DataStore calls: a client of Parse's REST API on the configured server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Parse.Abstractions.Infrastructure;
using Parse.Infrastructure;

namespace Parse.Abstractions.Infrastructure
{
    public interface IServerConnectionData
    {
        string ApplicationID { get; }
        string ServerURI { get; }
        string Key { get; }
    }

    public interface IServiceHubMutator { }
}

namespace Parse.Infrastructure
{
    public class ServerConnectionData : IServerConnectionData
    {
        public string ApplicationID { get; set; }
        public string ServerURI { get; set; }
        public string Key { get; set; }
    }

    public class ServiceHub { }

    public class LateInitializedMutableServiceHub : ServiceHub { }

    public class EnvironmentData
    {
        public string OSVersion { get; set; }
        public string Platform { get; set; }
        public string TimeZone { get; set; }
    }

    public class HostManifestData
    {
        public string Name { get; set; }
        public string Identifier { get; set; }
        public string ShortVersion { get; set; }
        public string Version { get; set; }
    }

    public class MetadataMutator : IServiceHubMutator
    {
        public EnvironmentData EnvironmentData { get; set; }
        public HostManifestData HostManifestData { get; set; }
    }

    public class AbsoluteCacheLocationMutator : IServiceHubMutator
    {
        public string CustomAbsoluteCacheFilePath { get; set; }
    }
}

namespace Parse
{
    public class ParseClient
    {
        public static ParseClient Instance { get; private set; }

        readonly HttpClient http = new HttpClient();
        readonly Uri server;
        string sessionToken;

        /// <summary>
        /// serviceHub and mutators are ignored here, so metadata and the cache path have no effect,
        /// while the SDK applies them.
        /// </summary>
        public ParseClient(IServerConnectionData serverData, ServiceHub serviceHub, params IServiceHubMutator[] mutators)
        {
            server = new Uri(serverData.ServerURI.TrimEnd('/') + "/");
            http.DefaultRequestHeaders.Add("X-Parse-Application-Id", serverData.ApplicationID);
            if (serverData.Key != null) http.DefaultRequestHeaders.Add("X-Parse-Client-Key", serverData.Key);
        }

        public void Publicize() => Instance = this;

        public Task SignUpAsync(string username, string password) => Authenticate("users", username, password);

        public Task LogInAsync(string username, string password) => Authenticate("login", username, password);

        async Task Authenticate(string path, string username, string password)
        {
            var reply = await Request(HttpMethod.Post, path, new JObject { ["username"] = username, ["password"] = password });
            sessionToken = (string)reply["sessionToken"];
        }

        public ParseQuery GetQuery(string className) => new ParseQuery(className);

        internal async Task<JObject> Request(HttpMethod method, string path, JObject body = null)
        {
            var request = new HttpRequestMessage(method, new Uri(server, path));
            if (sessionToken != null) request.Headers.Add("X-Parse-Session-Token", sessionToken);
            if (body != null) request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            var response = await http.SendAsync(request);
            var reply = JObject.Parse(await response.Content.ReadAsStringAsync());
            // Failures surface as InvalidOperationException carrying Parse's code and message, not
            // the SDK's ParseFailureException.
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException($"Parse error {reply["code"]}: {reply["error"]}");
            return reply;
        }
    }

    public class ParseQuery
    {
        readonly string className;
        readonly JObject where = new JObject();

        internal ParseQuery(string className) => this.className = className;

        public ParseQuery WhereEqualTo(string key, object value)
        {
            where[key] = ParseObject.Encode(value);
            return this;
        }

        /// <summary>As in the SDK, a query that matches nothing is an error.</summary>
        public async Task<ParseObject> FirstAsync()
        {
            var reply = await ParseClient.Instance.Request(HttpMethod.Get, $"classes/{className}?limit=1&where={Uri.EscapeDataString(where.ToString(Formatting.None))}");
            // An empty result throws InvalidOperationException here, where the SDK throws
            // ParseFailureException with the ObjectNotFound code.
            var first = reply["results"].FirstOrDefault() ?? throw new InvalidOperationException($"No {className} matched the query.");
            return new ParseObject(className).Merge((JObject)first);
        }
    }

    /// <summary>
    /// A Parse object: saving sends every changed key (a removed one as a Delete operation), a pointer to
    /// another object is read back unfetched.
    /// </summary>
    public class ParseObject
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly HashSet<string> changed = new HashSet<string>();
        bool fetched;

        public ParseObject(string className) => ClassName = className;

        public string ClassName { get; }
        public string ObjectId { get; private set; }

        public object this[string key]
        {
            get => data[key];
            set
            {
                data[key] = value;
                changed.Add(key);
            }
        }

        /// <summary>
        /// A plain cast. JSON integers decode as long, so Get&lt;int&gt; on a number read from the
        /// server throws InvalidCastException here, while the SDK converts the value.
        /// </summary>
        public T Get<T>(string key) => (T)data[key];

        public bool ContainsKey(string key) => data.ContainsKey(key);

        public void Remove(string key)
        {
            data.Remove(key);
            changed.Add(key);
        }

        public async Task SaveAsync()
        {
            var body = new JObject();
            foreach (var key in changed)
                body[key] = data.TryGetValue(key, out var value) ? Encode(value) : new JObject { ["__op"] = "Delete" };
            var reply = ObjectId == null
                ? await ParseClient.Instance.Request(HttpMethod.Post, $"classes/{ClassName}", body)
                : await ParseClient.Instance.Request(HttpMethod.Put, $"classes/{ClassName}/{ObjectId}", body);
            ObjectId = ObjectId ?? (string)reply["objectId"];
            changed.Clear();
            fetched = true;
        }

        public async Task<ParseObject> FetchIfNeededAsync() =>
            fetched ? this : Merge(await ParseClient.Instance.Request(HttpMethod.Get, $"classes/{ClassName}/{ObjectId}"));

        internal ParseObject Merge(JObject json)
        {
            ObjectId = (string)json["objectId"];
            // createdAt and updatedAt are dropped here, while the SDK exposes them as CreatedAt
            // and UpdatedAt.
            foreach (var property in json.Properties().Where(p => p.Name != "objectId" && p.Name != "createdAt" && p.Name != "updatedAt"))
                data[property.Name] = Decode(property.Value);
            fetched = true;
            return this;
        }

        internal static JToken Encode(object value) =>
            value is ParseObject pointer
                ? new JObject { ["__type"] = "Pointer", ["className"] = pointer.ClassName, ["objectId"] = pointer.ObjectId }
                : JToken.FromObject(value);

        /// <summary>
        /// Only pointers are decoded. Date and other __type objects, and arrays, stay as JSON
        /// tokens, where the SDK turns them into .NET values.
        /// </summary>
        static object Decode(JToken token) =>
            token is JObject json && (string)json["__type"] == "Pointer"
                ? new ParseObject((string)json["className"]) { ObjectId = (string)json["objectId"] }
                : token is JValue value ? value.Value : token;
    }
}
