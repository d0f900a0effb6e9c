/*
 * Calls Zoho's HTTP APIs for Writer documents, WorkDrive uploads and Creator validator records,
 * and replaces placeholders inside .docx bytes locally. Each call builds its address from a URL
 * setting that BaseUrlAsync ends with a slash, and signs the request with the OAuth token setting
 * through AuthorizationAsync; NewJsonRequestAsync serializes JSON bodies. ReadJson turns an
 * unsuccessful response into a UserFriendlyException and parses a successful one, while
 * AddDocumentValidator returns the body whatever the status. ReplaceWordTextProperty rewrites
 * word/document.xml in a copy of the archive using ReplaceInParagraphs and ReplaceRange.
 */
using Abp.Configuration;
using Abp.UI;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Peltafen.Compliance.Debugging;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Documents.Zoho
{
    /// <summary>
    /// Writer (sessions, read tokens, imports, exports), WorkDrive (uploads) and the Creator
    /// validator records. Zoho's addresses and token are the settings named in <see cref="ZohoSettingNames"/>.
    /// </summary>
    public partial class ZohoApiIntegratorService
    {
        /// <summary>
        /// The WordprocessingML namespace of the p (paragraph) and t (text) elements searched in
        /// word/document.xml.
        /// </summary>
        private static readonly XNamespace WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private readonly ISettingManager _settingManager;
        private readonly IBinaryObjectManager _binaryObjectManager;

        public ZohoApiIntegratorService(ISettingManager settingManager, IBinaryObjectManager binaryObjectManager)
        {
            _settingManager = settingManager;
            _binaryObjectManager = binaryObjectManager;
        }

        public async Task<string> GetDocumentReadToken(string url, string lang = "es")
        {
            var client = new RestClient(await BaseUrlAsync(ZohoSettingNames.WriterApiUrl) + "documents/readtoken");
            var request = await NewJsonRequestAsync(Method.POST, new { url, lang });

            var result = ReadJson(await client.ExecuteAsync(request), "read token");
            // A missing read_token gives a null token, which becomes "token=" with an empty value;
            // a token "a b" is escaped to "a%20b".
            var token = (string)result["read_token"];

            // Appended by the caller to the embed URL, so it starts the query or continues it.
            return $"{(url != null && url.Contains("?") ? "&" : "?")}token={Uri.EscapeDataString(token ?? string.Empty)}";
        }

        public async Task<ZohoDocumentSession> GetDocumentSession(string writerId, string userId, string lang = "es")
        {
            // Escaping keeps a writerId that contains '/' inside one path segment, and a null
            // writerId leaves the segment empty.
            var client = new RestClient(await BaseUrlAsync(ZohoSettingNames.WriterApiUrl) + "documents/" + Uri.EscapeDataString(writerId ?? string.Empty) + "/session");
            var request = await NewJsonRequestAsync(Method.POST, new { user_id = userId, lang });

            return ReadJson(await client.ExecuteAsync(request), "document session").ToObject<ZohoDocumentSession>();
        }

        /// <summary>
        /// Adds a validator record for the document in Creator and returns the raw response body.
        /// </summary>
        public async Task<string> AddDocumentValidator(long documentDefinitionId, string userId)
        {
            // DebugHelper.IsDebug selects the debug Creator address instead of the normal one.
            var url = DebugHelper.IsDebug ? await BaseUrlAsync(ZohoSettingNames.CreatorDebugApiUrl) : await BaseUrlAsync(ZohoSettingNames.CreatorApiUrl);

            var client = new RestClient(url + "sistemacumplimiento/DocumentValidator/add");
            var request = await NewJsonRequestAsync(Method.POST, new { data = new { Document_Id = documentDefinitionId, Validator_User = userId } });

            var response = await client.ExecuteAsync(request);
            // The caller must read any error from this body, because no status check is made.
            return response.Content;
        }

        public async Task<byte[]> DownloadExportedDocument(string documentId, string format)
        {
            var client = new RestClient(await BaseUrlAsync(ZohoSettingNames.WriterApiUrl) + "download/" + Uri.EscapeDataString(documentId ?? string.Empty));
            var request = new RestRequest(Method.GET);
            request.AddHeader("Authorization", await AuthorizationAsync());
            request.AddQueryParameter("format", ToExportFormat(format));

            var response = await client.ExecuteAsync(request);
            // A failed export raises a UserFriendlyException carrying the numeric status and the
            // response body.
            if (!response.IsSuccessful)
            {
                throw new UserFriendlyException($"Zoho export of document '{documentId}' failed ({(int)response.StatusCode}): {response.Content}");
            }

            return response.RawBytes;
        }

        public Task<byte[]> ReplaceWordTextProperty(string placeholder, string value, byte[] file)
        {
            // These early returns, like the later ones, hand back the caller's own array and not a
            // copy.
            if (string.IsNullOrEmpty(placeholder) || file is null || file.Length == 0)
            {
                return Task.FromResult(file);
            }

            using (var stream = new MemoryStream())
            {
                // Update mode needs a seekable, writable stream, and copying into one leaves the
                // caller's array untouched.
                stream.Write(file, 0, file.Length);

                // The archive writes its changes to the stream only when disposed, which is why
                // ToArray runs after this block; leaveOpen true keeps the stream readable then.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Update, true))
                {
                    var entry = archive.GetEntry("word/document.xml");
                    if (entry is null)
                    {
                        // Returning the original array discards whatever the disposing archive
                        // writes to the stream.
                        return Task.FromResult(file);
                    }

                    XDocument xml;
                    using (var entryStream = entry.Open())
                    {
                        xml = XDocument.Load(entryStream);
                    }

                    if (!ReplaceInParagraphs(xml, placeholder, value ?? string.Empty))
                    {
                        return Task.FromResult(file);
                    }

                    // The entry is deleted and recreated, not written in place, so no trailing
                    // bytes of the old XML remain when the new content is shorter.
                    entry.Delete();
                    using (var entryStream = archive.CreateEntry("word/document.xml").Open())
                    {
                        xml.Save(entryStream, SaveOptions.DisableFormatting);
                    }
                }

                // This array is a new archive holding the changed document part.
                return Task.FromResult(stream.ToArray());
            }
        }

        public async Task<ZohoWorkDriveUploadResult> UploadFileToZohoWorkDrive(byte[] file, string fileName)
        {
            var client = new RestClient(await BaseUrlAsync(ZohoSettingNames.WorkDriveApiUrl) + "upload");
            var request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", await AuthorizationAsync());
            request.AddQueryParameter("filename", fileName);
            // The target WorkDrive folder comes from the WorkDriveFolderId setting.
            request.AddQueryParameter("parent_id", await _settingManager.GetSettingValueAsync(ZohoSettingNames.WorkDriveFolderId));
            request.AddQueryParameter("override-name-exist", "true");
            // The bytes go as a multipart file part named "content".
            request.AddFile("content", file, fileName);

            return ReadJson(await client.ExecuteAsync(request), "WorkDrive upload").ToObject<ZohoWorkDriveUploadResult>();
        }

        public async Task<string> ImportDocumentFileToZoho(string resourceId, string documentName, string userId, bool newVersion, string comment, string lang = "es")
        {
            var client = new RestClient(await BaseUrlAsync(ZohoSettingNames.WriterApiUrl) + "documents/import");
            var request = await NewJsonRequestAsync(Method.POST, new
            {
                resource_id = resourceId,
                document_name = documentName,
                user_id = userId,
                new_version = newVersion,
                comment,
                lang
            });

            // The result is null when the answer has no document_url.
            return (string)ReadJson(await client.ExecuteAsync(request), "document import")["document_url"];
        }

        /// <summary>
        /// Uploads the document's stored file to WorkDrive and returns the uploaded file's id, or
        /// null when the document has no stored file.
        /// </summary>
        private async Task<string> SaveZohoBinaryObject(DocumentDefinition document)
        {
            if (document.BinaryObjectId == null)
            {
                return null;
            }

            // A stored id whose binary object no longer exists also yields null.
            var file = await _binaryObjectManager.GetOrNullAsync(document.BinaryObjectId.Value);
            if (file is null)
            {
                return null;
            }

            // The upload is named after the document's title with a .docx extension.
            var upload = await UploadFileToZohoWorkDrive(file.Bytes, $"{document.Title}.docx");
            return upload.data.attributes.resource_id;
        }

        private async Task<string> BaseUrlAsync(string settingName)
        {
            var url = await _settingManager.GetSettingValueAsync(settingName);
            // "a/b" becomes "a/b/", so the relative paths that callers append join correctly.
            return url.EndsWith("/") ? url : url + "/";
        }

        private async Task<string> AuthorizationAsync()
        {
            // The header value has the form "Zoho-oauthtoken <token>".
            return "Zoho-oauthtoken " + await _settingManager.GetSettingValueAsync(ZohoSettingNames.OAuthToken);
        }

        private async Task<RestRequest> NewJsonRequestAsync(Method method, object body)
        {
            var request = new RestRequest(method);
            request.AddHeader("Authorization", await AuthorizationAsync());
            // A RequestBody parameter named with a content type is sent as the raw body with that
            // type.
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return request;
        }

        private static JObject ReadJson(IRestResponse response, string what)
        {
            if (!response.IsSuccessful)
            {
                // ErrorMessage is used only when Content is null.
                throw new UserFriendlyException($"Zoho {what} failed ({(int)response.StatusCode}): {response.Content ?? response.ErrorMessage}");
            }

            // JObject.Parse throws when a successful body is not a JSON object.
            return JObject.Parse(response.Content);
        }

        private static string ToExportFormat(string format)
        {
            // "word" gives "docx" and "Pdf" gives "pdf"; any other name, such as "DOCX", is passed
            // on in lower case, and null stays null.
            switch (format?.ToUpperInvariant())
            {
                case "WORD":
                    return "docx";
                case "PDF":
                    return "pdf";
                default:
                    return format?.ToLowerInvariant();
            }
        }

        /// <summary>
        /// Replaces the placeholder in the text of each paragraph, also where Word has split it
        /// over several runs; the replacement takes the formatting of the run where the
        /// placeholder starts.
        /// </summary>
        private static bool ReplaceInParagraphs(XDocument xml, string placeholder, string value)
        {
            var replaced = false;

            // Descendants walks in document order and includes nested paragraphs, which are
            // visited on their own.
            foreach (var paragraph in xml.Descendants(WordNamespace + "p"))
            {
                // Text of paragraphs nested in this one (text boxes) is left to those paragraphs.
                var texts = paragraph.Descendants(WordNamespace + "t")
                    .Where(t => t.Ancestors(WordNamespace + "p").First() == paragraph)
                    .ToList();

                // Joining the run texts finds a placeholder that Word split over runs, such as
                // "{{Na" followed by "me}}".
                var content = string.Concat(texts.Select(t => t.Value));
                var index = content.IndexOf(placeholder, StringComparison.Ordinal);

                while (index >= 0)
                {
                    ReplaceRange(texts, index, placeholder.Length, value);
                    // This keeps content in step with the t elements that ReplaceRange just
                    // edited, so later indexes line up.
                    content = content.Substring(0, index) + value + content.Substring(index + placeholder.Length);
                    // Searching from index + value.Length skips the inserted text, so a value that
                    // contains the placeholder cannot loop forever; with content "A{{X}}B{{X}}"
                    // and value "yy", the first match is at 1 and the second is then found at 4.
                    index = content.IndexOf(placeholder, index + value.Length, StringComparison.Ordinal);
                    replaced = true;
                }
            }

            return replaced;
        }

        private static void ReplaceRange(List<XElement> texts, int start, int length, string value)
        {
            // position is the offset in the joined paragraph text where the current run starts.
            var position = 0;
            var inserted = false;

            foreach (var text in texts)
            {
                var current = text.Value;
                var textStart = position;
                var textEnd = position + current.Length;
                position = textEnd;

                // Runs that lie wholly before or after the range [start, start + length) are left
                // alone.
                if (textEnd <= start || textStart >= start + length)
                {
                    continue;
                }

                // With runs "Hel", "lo {{Na" and "me}}!", start 6 and length 8, the second run
                // gives from 3 and to 7, becoming "lo " + value, and the third gives 0 and 4,
                // leaving "!".
                var from = Math.Max(start, textStart) - textStart;
                var to = Math.Min(start + length, textEnd) - textStart;

                // Only the first overlapping run receives the value, so the replacement takes that
                // run's formatting; the other runs lose their part of the placeholder and may be
                // left empty.
                text.Value = current.Substring(0, from) + (inserted ? string.Empty : value) + current.Substring(to);
                // xml:space="preserve" keeps Word from dropping leading or trailing spaces, such
                // as those in "lo ".
                text.SetAttributeValue(XNamespace.Xml + "space", "preserve");
                inserted = true;
            }
        }
    }
}
