// Stands in for Zoho's HTTP APIs as ZohoApiIntegratorService calls them: Zoho Creator (records added,
// patched and read per application path), Zoho Writer (imports from WorkDrive, editing sessions, read
// tokens, exports) and Zoho WorkDrive (file uploads). It runs on 127.0.0.1, keeps everything it is
// sent and answers from that.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace Peltafen.Compliance.Stubs.Zoho
{
    /// <summary>
    /// Point the Zoho settings at <see cref="CreatorApiUrl"/>, <see cref="WriterApiUrl"/> and
    /// <see cref="WorkDriveApiUrl"/>. When built with an OAuth token, requests must carry
    /// "Authorization: Zoho-oauthtoken {token}".
    /// </summary>
    public class ZohoStandInServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly HttpListener _listener;
        private readonly string _oauthToken;
        private readonly byte[] _tokenKey = RandomNumberGenerator.GetBytes(32);

        private readonly Dictionary<string, SortedDictionary<long, JsonObject>> _records = new Dictionary<string, SortedDictionary<long, JsonObject>>();
        private readonly Dictionary<string, ZohoStandInFile> _files = new Dictionary<string, ZohoStandInFile>();
        private readonly Dictionary<string, ZohoStandInDocument> _documents = new Dictionary<string, ZohoStandInDocument>();
        private readonly Dictionary<string, ZohoStandInSession> _sessions = new Dictionary<string, ZohoStandInSession>();
        private readonly List<ZohoStandInRequest> _requests = new List<ZohoStandInRequest>();
        private long _lastRecordId = 4000000000000000000;

        public string BaseUrl { get; }

        public string WriterApiUrl => BaseUrl + "writer/api/v1/";

        public string WorkDriveApiUrl => BaseUrl + "workdrive/api/v1/";

        public ZohoStandInServer(string oauthToken = null)
        {
            _oauthToken = oauthToken;

            // The port is taken from the system as a free one; another process may grab it before the
            // listener binds, so a few are tried.
            for (var attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();

                var listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                try
                {
                    listener.Start();
                    _listener = listener;
                    BaseUrl = $"http://127.0.0.1:{port}/";
                    break;
                }
                catch (HttpListenerException) when (attempt < 10)
                {
                    listener.Close();
                }
            }

            Task.Run(ListenAsync);
        }

        /// <summary>
        /// Creator API address for an account owner, e.g. "solravel".
        /// </summary>
        public string CreatorApiUrl(string owner)
        {
            return BaseUrl + "creator/api/v2/" + owner + "/";
        }

        /// <summary>
        /// Records kept for a Creator path such as "solravel/sistemacumplimiento/DocumentManager",
        /// each as JSON text with its "ID".
        /// </summary>
        public IReadOnlyList<string> GetRecords(string collection)
        {
            lock (_lock)
            {
                return _records.TryGetValue(collection.Trim('/'), out var records)
                    ? records.Values.Select(r => r.ToJsonString()).ToList()
                    : new List<string>();
            }
        }

        public IReadOnlyList<ZohoStandInFile> Files
        {
            get { lock (_lock) { return _files.Values.ToList(); } }
        }

        public IReadOnlyList<ZohoStandInDocument> Documents
        {
            get { lock (_lock) { return _documents.Values.ToList(); } }
        }

        public IReadOnlyList<ZohoStandInSession> Sessions
        {
            get { lock (_lock) { return _sessions.Values.ToList(); } }
        }

        public IReadOnlyList<ZohoStandInRequest> Requests
        {
            get { lock (_lock) { return _requests.ToList(); } }
        }

        /// <summary>
        /// The read token of a Writer document: the same for every request about that document,
        /// different between documents and between server instances.
        /// </summary>
        public string ReadTokenOf(string documentId)
        {
            using (var hmac = new HMACSHA256(_tokenKey))
            {
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(documentId))).ToLowerInvariant().Substring(0, 40);
            }
        }

        public void Dispose()
        {
            try
            {
                _listener.Stop();
                _listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = await AnswerAsync(context.Request);
            }
            catch (Exception exception)
            {
                reply = Json(500, new JsonObject { ["code"] = 500, ["message"] = exception.Message });
            }

            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = reply.Body.Length;
                await context.Response.OutputStream.WriteAsync(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
        }

        private async Task<Reply> AnswerAsync(HttpListenerRequest request)
        {
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                await request.InputStream.CopyToAsync(buffer);
                body = buffer.ToArray();
            }

            var path = request.Url.AbsolutePath.Trim('/');
            lock (_lock)
            {
                _requests.Add(new ZohoStandInRequest
                {
                    Method = request.HttpMethod,
                    Path = path,
                    Query = request.Url.Query,
                    ContentType = request.ContentType,
                    Body = body,
                    Authorization = request.Headers["Authorization"]
                });
            }

            // With no token given to the constructor, every request is accepted whatever its
            // Authorization header, while the Zoho APIs reject calls that carry no valid OAuth
            // token.
            if (_oauthToken != null && request.Headers["Authorization"] != "Zoho-oauthtoken " + _oauthToken)
            {
                return Json(401, new JsonObject { ["code"] = 1030, ["message"] = "Authorization Failure. The given oauth token is invalid." });
            }

            if (path.StartsWith("creator/api/v2/"))
            {
                return Creator(request.HttpMethod, path.Substring("creator/api/v2/".Length), body);
            }

            if (path.StartsWith("writer/api/v1/"))
            {
                return Writer(request, path.Substring("writer/api/v1/".Length), body);
            }

            if (path == "workdrive/api/v1/upload" && request.HttpMethod == "POST")
            {
                return await UploadAsync(request, body);
            }

            return NotFound("No such API: " + request.HttpMethod + " /" + path);
        }

        #region Creator

        private Reply Creator(string method, string path, byte[] body)
        {
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();

            if (method == "POST")
            {
                // ".../{form}/add" and ".../form/{form}" both add a record to that form.
                if (segments.Count > 0 && segments[^1] == "add")
                {
                    segments.RemoveAt(segments.Count - 1);
                }
                else if (segments.Count > 1 && segments[^2] == "form")
                {
                    segments.RemoveAt(segments.Count - 2);
                }

                if (segments.Count < 3)
                {
                    return NotFound("No such form: " + path);
                }

                if (!TryReadData(body, out var data, out var error))
                {
                    return error;
                }

                lock (_lock)
                {
                    var id = ++_lastRecordId;
                    data["ID"] = id.ToString();
                    RecordsOf(string.Join("/", segments))[id] = data;
                    return Json(200, new JsonObject { ["code"] = 3000, ["data"] = new JsonObject { ["ID"] = id.ToString() }, ["message"] = "Data Added Successfully" });
                }
            }

            if ((method == "PATCH" || method == "GET") && segments.Count >= 4)
            {
                var collection = string.Join("/", segments.Take(segments.Count - 1));
                if (!long.TryParse(segments[^1], out var id))
                {
                    return NoRecords();
                }

                lock (_lock)
                {
                    if (!_records.TryGetValue(collection, out var records) || !records.TryGetValue(id, out var record))
                    {
                        return NoRecords();
                    }

                    if (method == "GET")
                    {
                        return Json(200, new JsonObject { ["code"] = 3000, ["data"] = record.DeepClone() });
                    }

                    if (!TryReadData(body, out var data, out var error))
                    {
                        return error;
                    }

                    foreach (var field in data.ToList())
                    {
                        if (field.Key != "ID")
                        {
                            record[field.Key] = field.Value?.DeepClone();
                        }
                    }

                    return Json(200, new JsonObject { ["code"] = 3000, ["data"] = new JsonObject { ["ID"] = id.ToString() }, ["message"] = "Data Updated Successfully" });
                }
            }

            return NotFound("No such API: " + method + " /creator/api/v2/" + path);
        }

        private SortedDictionary<long, JsonObject> RecordsOf(string collection)
        {
            if (!_records.TryGetValue(collection, out var records))
            {
                records = new SortedDictionary<long, JsonObject>();
                _records[collection] = records;
            }

            return records;
        }

        /// <summary>
        /// The record fields: the "data" object of the body, or the body itself when it has none.
        /// </summary>
        private static bool TryReadData(byte[] body, out JsonObject data, out Reply error)
        {
            data = null;
            error = null;
            JsonNode node;
            try
            {
                node = JsonNode.Parse(Encoding.UTF8.GetString(body));
            }
            catch (Exception exception)
            {
                error = Json(400, new JsonObject { ["code"] = 2945, ["message"] = "Invalid JSON: " + exception.Message });
                return false;
            }

            if (node is not JsonObject json || (json.ContainsKey("data") && json["data"] is not JsonObject))
            {
                error = Json(400, new JsonObject { ["code"] = 2945, ["message"] = "The body must be a JSON object of fields or hold one under \"data\"." });
                return false;
            }

            data = (JsonObject)((json["data"] as JsonObject) ?? json).DeepClone();
            return true;
        }

        private static Reply NoRecords()
        {
            return Json(404, new JsonObject { ["code"] = 9280, ["message"] = "No records found for the given criteria." });
        }

        #endregion

        #region Writer

        private Reply Writer(HttpListenerRequest request, string path, byte[] body)
        {
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var method = request.HttpMethod;

            if (method == "POST" && segments.Length == 2 && segments[0] == "documents" && segments[1] == "import")
            {
                return Import(body);
            }

            if (method == "POST" && segments.Length == 2 && segments[0] == "documents" && segments[1] == "readtoken")
            {
                return ReadToken(body);
            }

            if (method == "POST" && segments.Length == 3 && segments[0] == "documents" && segments[2] == "session")
            {
                return Session(segments[1], body);
            }

            if (method == "GET" && segments.Length == 2 && segments[0] == "download")
            {
                return Export(segments[1], request.QueryString["format"]);
            }

            return NotFound("No such API: " + method + " /writer/api/v1/" + path);
        }

        private Reply Import(byte[] body)
        {
            if (!TryReadObject(body, out var json, out var error))
            {
                return error;
            }

            var resourceId = (string)json["resource_id"];
            lock (_lock)
            {
                if (resourceId == null || !_files.TryGetValue(resourceId, out var file))
                {
                    return NotFound("No WorkDrive file " + resourceId);
                }

                var document = new ZohoStandInDocument
                {
                    DocumentId = NewId(),
                    DocumentName = (string)json["document_name"] ?? Path.GetFileNameWithoutExtension(file.FileName),
                    ResourceId = resourceId,
                    UserId = (string)json["user_id"],
                    NewVersion = json["new_version"]?.GetValue<bool>() ?? false,
                    Comment = (string)json["comment"],
                    Lang = (string)json["lang"],
                    Content = file.Content.ToArray()
                };
                _documents[document.DocumentId] = document;

                return Json(200, new JsonObject
                {
                    ["document_id"] = document.DocumentId,
                    ["document_name"] = document.DocumentName,
                    ["document_url"] = OpenUrl(document.DocumentId)
                });
            }
        }

        private Reply Session(string documentId, byte[] body)
        {
            if (!TryReadObject(body, out var json, out var error))
            {
                return error;
            }

            lock (_lock)
            {
                if (!_documents.ContainsKey(documentId))
                {
                    return NotFound("No Writer document " + documentId);
                }

                var session = new ZohoStandInSession
                {
                    SessionId = NewId(),
                    DocumentId = documentId,
                    UserId = (string)json["user_id"],
                    Lang = (string)json["lang"]
                };
                _sessions[session.SessionId] = session;

                return Json(200, new JsonObject
                {
                    ["session_id"] = session.SessionId,
                    ["document_id"] = documentId,
                    ["url"] = OpenUrl(documentId) + "?session_id=" + session.SessionId
                });
            }
        }

        /// <summary>
        /// The document is the one the given embed URL (from an import or a session) opens.
        /// </summary>
        private Reply ReadToken(byte[] body)
        {
            if (!TryReadObject(body, out var json, out var error))
            {
                return error;
            }

            var url = (string)json["url"];
            string documentId = null;
            if (url != null && Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                var segments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
                var open = Array.IndexOf(segments, "open");
                if (open >= 0 && open + 1 < segments.Length)
                {
                    documentId = Uri.UnescapeDataString(segments[open + 1]);
                }
            }

            lock (_lock)
            {
                if (documentId == null || !_documents.ContainsKey(documentId))
                {
                    return NotFound("No Writer document opens at " + url);
                }
            }

            return Json(200, new JsonObject { ["document_id"] = documentId, ["read_token"] = ReadTokenOf(documentId) });
        }

        /// <summary>
        /// Only the Word format can be given back: the stand-in keeps the file it imported and does
        /// not convert it.
        /// </summary>
        private Reply Export(string documentId, string format)
        {
            ZohoStandInDocument document;
            lock (_lock)
            {
                if (!_documents.TryGetValue(documentId, out document))
                {
                    return NotFound("No Writer document " + documentId);
                }
            }

            if (!string.Equals(format, "docx", StringComparison.OrdinalIgnoreCase))
            {
                return Json(400, new JsonObject { ["code"] = 400, ["message"] = "Export format not supported here: " + format });
            }

            return new Reply
            {
                Status = 200,
                ContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                Body = document.Content.ToArray()
            };
        }

        private string OpenUrl(string documentId)
        {
            return BaseUrl + "writer/open/" + documentId;
        }

        private static bool TryReadObject(byte[] body, out JsonObject json, out Reply error)
        {
            json = null;
            error = null;
            try
            {
                json = JsonNode.Parse(Encoding.UTF8.GetString(body)) as JsonObject;
            }
            catch (Exception)
            {
            }

            if (json == null)
            {
                error = Json(400, new JsonObject { ["code"] = 400, ["message"] = "The body must be a JSON object." });
                return false;
            }

            return true;
        }

        #endregion

        #region WorkDrive

        /// <summary>
        /// Keeps the multipart "content" file under a new resource id; with override-name-exist set,
        /// a file of the same name in the same folder is replaced and keeps its id.
        /// </summary>
        private async Task<Reply> UploadAsync(HttpListenerRequest request, byte[] body)
        {
            if (!MediaTypeHeaderValue.TryParse(request.ContentType, out var mediaType) || string.IsNullOrEmpty(mediaType.Boundary.Value))
            {
                return Json(400, new JsonObject { ["code"] = "F6016", ["message"] = "A multipart/form-data body is required." });
            }

            byte[] content = null;
            string partFileName = null;
            var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(mediaType.Boundary).Value, new MemoryStream(body));
            for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
            {
                if (ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var disposition)
                    && HeaderUtilities.RemoveQuotes(disposition.Name).Value == "content")
                {
                    using (var buffer = new MemoryStream())
                    {
                        await section.Body.CopyToAsync(buffer);
                        content = buffer.ToArray();
                    }

                    partFileName = HeaderUtilities.RemoveQuotes(disposition.FileName).Value;
                }
            }

            if (content == null)
            {
                return Json(400, new JsonObject { ["code"] = "F6016", ["message"] = "The \"content\" file is missing." });
            }

            var fileName = request.QueryString["filename"] ?? partFileName;
            var parentId = request.QueryString["parent_id"] ?? string.Empty;
            var overrideName = string.Equals(request.QueryString["override-name-exist"], "true", StringComparison.OrdinalIgnoreCase);

            lock (_lock)
            {
                var file = overrideName ? _files.Values.FirstOrDefault(f => f.FileName == fileName && f.ParentId == parentId) : null;
                if (file == null)
                {
                    file = new ZohoStandInFile { ResourceId = NewId(), FileName = fileName, ParentId = parentId };
                    _files[file.ResourceId] = file;
                }

                file.Content = content;

                return Json(200, new JsonObject
                {
                    ["data"] = new JsonObject
                    {
                        ["type"] = "files",
                        ["attributes"] = new JsonObject
                        {
                            ["resource_id"] = file.ResourceId,
                            ["FileName"] = file.FileName,
                            ["parent_id"] = file.ParentId
                        }
                    }
                });
            }
        }

        #endregion

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static Reply NotFound(string message)
        {
            return Json(404, new JsonObject { ["code"] = 404, ["message"] = message });
        }

        private static Reply Json(int status, JsonObject body)
        {
            return new Reply { Status = status, ContentType = "application/json;charset=UTF-8", Body = Encoding.UTF8.GetBytes(body.ToJsonString()) };
        }

        private class Reply
        {
            public int Status { get; set; }
            public string ContentType { get; set; }
            public byte[] Body { get; set; }
        }
    }

    public class ZohoStandInFile
    {
        public string ResourceId { get; set; }
        public string FileName { get; set; }
        public string ParentId { get; set; }
        public byte[] Content { get; set; }
    }

    public class ZohoStandInDocument
    {
        public string DocumentId { get; set; }
        public string DocumentName { get; set; }
        public string ResourceId { get; set; }
        public string UserId { get; set; }
        public bool NewVersion { get; set; }
        public string Comment { get; set; }
        public string Lang { get; set; }
        public byte[] Content { get; set; }
    }

    public class ZohoStandInSession
    {
        public string SessionId { get; set; }
        public string DocumentId { get; set; }
        public string UserId { get; set; }
        public string Lang { get; set; }
    }

    public class ZohoStandInRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public string Query { get; set; }
        public string ContentType { get; set; }
        public string Authorization { get; set; }
        public byte[] Body { get; set; }

        public string BodyText => Encoding.UTF8.GetString(Body ?? Array.Empty<byte>());
    }
}
