/*
 * Sends one request to the gateway: the object is serialized to UTF-8 JSON with default serializer
 * settings and posted, and the status code and body text come back together. The caller decides
 * success from StatusCode, because the body is read whatever the status.
 */
using System.Text;
using System.Text.Json;
using Telbeto.PaymentSystem.Sdk;

namespace Telbeto.PaymentSystem.Akbank
{
    public class AkbankInhouseSystemClient : ISystemClient<object>
    {
        private readonly HttpClient _httpClient;
        
        public AkbankInhouseSystemClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Interface overload that sends no extra headers.
        /// </summary>
        public Task<ExecuteResponse> ExecuteAsync(string resourceUri, object req)
        {
            return ExecuteAsync(resourceUri, req, null);
        }

        public async Task<ExecuteResponse> ExecuteAsync(string resourceUri, object req, Dictionary<string, string>? additionalHeaders)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, resourceUri)
            {
                Content = new StringContent(JsonSerializer.Serialize(req), Encoding.UTF8, "application/json")
            };

            // Null or empty header sets are skipped; TryAddWithoutValidation adds values such as
            // the base64 auth-hash without format checks.
            if (additionalHeaders?.Count > 0)
            {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            // Network failures and timeouts surface as exceptions from SendAsync, not as an
            // ExecuteResponse.
            var response = await _httpClient.SendAsync(request);

            var content = await response.Content.ReadAsStringAsync();

            return new ExecuteResponse()
            {
                StatusCode = (int)response.StatusCode,
                ResponseContent = content
            };
        }
    }
}
