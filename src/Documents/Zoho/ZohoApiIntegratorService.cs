/*
 * Sends document definitions to the Zoho Creator REST API through RestSharp. Create posts a new
 * record, edit patches an existing record by external id, and read fetches a record. Each call
 * takes the debug or production base URL from BaseUrlAsync according to DebugHelper.IsDebug, adds
 * an Authorization header from AuthorizationAsync, and builds the JSON body by hand, with
 * JsonStringValue quoting text values. Every method returns the raw response body as a string.
 */
using Abp.Dependency;
using Abp.UI;
using RestSharp;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Threading.Tasks;
using Peltafen.Compliance.Debugging;
using Peltafen.Compliance.Storage;
using System.Net.Http;
using Abp.Domain.Repositories;
using Abp.UI.Inputs;
using Abp.Application.Services.Dto;
using System.Linq;

namespace Peltafen.Compliance.Documents.Zoho
{
    public partial class ZohoApiIntegratorService : IZohoApiIntegratorService, ISingletonDependency
    {
        public async Task<string> CreateDocument(string saveUrl, DocumentDefinition document, string lang = "es")
        {
            // DebugHelper.IsDebug is fixed when the code is compiled, so a debug build always
            // calls the debug API URL.
            var url = DebugHelper.IsDebug ? await BaseUrlAsync(ZohoSettingNames.CreatorDebugApiUrl) : await BaseUrlAsync(ZohoSettingNames.CreatorApiUrl);
           
            var client = new RestClient(url + "sistemacumplimiento/DocumentManager/add");

            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json; ");
            request.AddHeader("Authorization", await AuthorizationAsync());
            var processedContent = "";
            if (document.BinaryObjectId != null)
            {
                // Logic and Title are quoted through JsonStringValue, and characteristic Ids go in
                // unquoted and comma-separated inside brackets.
                processedContent = @$"{{  ""Logics"":{JsonStringValue(document.Logic)}, ""Title_Document"":{JsonStringValue(document.Title)}, ""Characteristic_Title"":[{document.Characteristics.Select(c => c.Id).Join(",")}] }}";
            }
            else {
                processedContent = @$"{{  ""Logics"":{JsonStringValue(document.Logic)}, ""Title_Document"":{JsonStringValue(document.Title)}, ""Characteristic_Title"":[{document.Characteristics.Select(c => c.Id).Join(",")}] }}";
            }

            // Attaches the hand-built JSON as the raw request body.
            request.AddParameter("text/plain", processedContent, ParameterType.RequestBody);


            var response = await client.ExecuteAsync(request);


            return response.Content;
        }

        public async Task<string> EditDocument(string saveUrl, DocumentDefinition document, string lang = "es")
        {
            var url = DebugHelper.IsDebug ? await BaseUrlAsync(ZohoSettingNames.CreatorDebugApiUrl) : await BaseUrlAsync(ZohoSettingNames.CreatorApiUrl);

            // The attachment URL comes from SaveZohoBinaryObject and replaces the argument. It is
            // sent only in the fallback body below.
            saveUrl = await SaveZohoBinaryObject(document);

            var client = new RestClient(url + "sistemacumplimiento/DocumentManager/" + document.ExternalId.ToString());

            var request = new RestRequest(Method.PATCH);
            request.AddHeader("Content-Type", "application/json; charset=UTF-8");
            request.AddHeader("Authorization", await AuthorizationAsync());
            // Uses ExternalRecordId rather than Id. For example, records 17 and 23 give [17,23],
            // and an empty list gives [].
            var characteristicTitles = (document.Characteristics.Count > 0) ? "[" + string.Join(",", document.Characteristics.Select(x => x.ExternalRecordId).ToArray()) + "]" : "[]";

            var processedContent = "";
            // With a binary object the characteristic list uses external record ids, and without
            // one it uses local Ids. Both bodies wrap the fields in a data object for the PATCH.
            if (document.BinaryObjectId != null)
            {
                processedContent = @$"{{  ""data"": {{  ""Logics"": {JsonStringValue(document.Logic)}, ""Title_Document"":{JsonStringValue(document.Title)}, ""Characteristic_Title"":{characteristicTitles} }} }}";
            }
            else
            {
                processedContent = @$"{{   ""data"":{{  ""Logics"":{JsonStringValue(document.Logic)}, ""Title_Document"":{JsonStringValue(document.Title)}, ""Characteristic_Title"":[{document.Characteristics.Select(c => c.Id).Join(",")}] }} }}";//weird schema
            }
            request.AddParameter("text/plain", processedContent, ParameterType.RequestBody);
            
            var response = await client.ExecuteAsync(request);

            // Only a 400 response whose body contains "character is undefined" triggers a second
            // POST to another form with the full document fields. That reply is awaited but not
            // read, and the original 400 body is still returned.
            if (response.Content.Contains("character is undefined") && response.StatusCode == HttpStatusCode.BadRequest)
            {
                var fallbackClient = new RestClient(url + "consultorlegal/SistemaPrecreados/form/TaskEmailJob");
                var fallbackRequest = new RestRequest(Method.POST);
                fallbackRequest.AddHeader("Content-Type", "application/json");
                fallbackRequest.AddHeader("Authorization", await AuthorizationAsync());
                // A missing category, company or date is sent as null or an empty text.
                var fallbackContent = "{  \"data\": {" +
                    "    \"Title_Document\": " + JsonStringValue(document.Title) + "," +
                    "    \"Attach\": " + JsonStringValue(saveUrl) + "," +
                    "    \"Characteristic_Title\": " + characteristicTitles + "," +
                    "    \"Document_Category\": " + JsonConvert.SerializeObject(document.Category?.Id) + "," +
                    "    \"Document_Company\": " + JsonConvert.SerializeObject(document.Company?.Id) + "," +
                    "    \"General_ExpirationDate\": " + JsonStringValue(document.GeneralExpirationDate?.ToZohoDateString()) + "," +
                    "    \"Publish_Date\": " + JsonStringValue(document.PublishDate?.ToZohoDateString()) + "," +
                    "    \"Status_Legal_Control\": " + ((int)document.GeneralStatus).ToString() +
                    "  }}";

                // Category and company ids are serialized directly, the dates go through
                // ToZohoDateString and JsonStringValue, and the status is cast to int and written
                // unquoted.
                fallbackRequest.AddParameter("text/plain", fallbackContent, ParameterType.RequestBody);
                await fallbackClient.ExecuteAsync(fallbackRequest);
            }
            return response.Content;
        }

        public async Task<string> ReadDocument(DocumentDefinition document, string lang = "es")
        {
            var url = DebugHelper.IsDebug ? await BaseUrlAsync(ZohoSettingNames.CreatorDebugApiUrl) : await BaseUrlAsync(ZohoSettingNames.CreatorApiUrl);

            // Reads from a different application path than create and edit use, addressed by the
            // document's external id.
            var client = new RestClient(url+"consultorlegal/GestorDocumentos/DocumentManager/" + document.ExternalId.ToString());
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json; charset=UTF-8");
            request.AddHeader("Authorization", await AuthorizationAsync());
           
            IRestResponse response = await client.ExecuteAsync(request);


            return response.Content;
        }

        private static string JsonStringValue(object value)
        {
            // Converts any value with ToString and quotes it as a JSON string literal. For
            // example, Say "hi" becomes "Say \"hi\"", and the number 5 becomes "5".
            return JsonConvert.ToString(value?.ToString());
        }

    }
}
