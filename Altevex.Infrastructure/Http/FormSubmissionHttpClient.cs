/*
 * Posts the contact form fields as URL-encoded content to a fixed relative path on the injected
 * HttpClient, then turns the outcome into a SubmissionResult. Submit owns the request and catches
 * failures, and HandleServerResponse reads a completed response. Errors never propagate to the
 * caller; each one is logged and becomes a failed result with a user-facing message.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.Infrastructure.Http.Dto;
using Altevex.AltevexApplication.Abstractions;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.Http
{
    public class FormSubmissionHttpClient : IContactFormSubmissionClient
    {
        private readonly HttpClient                         _httpClient;
        private readonly ILogger<FormSubmissionHttpClient>  _logger;
        /// <summary>
        /// Relative, so it is resolved against the HttpClient's BaseAddress, which must be set.
        /// </summary>
        private const    string                             ResourceUri = "device/altevex/email/contact/en";

        public FormSubmissionHttpClient(HttpClient httpClient, ILogger<FormSubmissionHttpClient> logger)
        {
            _httpClient = httpClient;
            _logger     = logger;
        }

        public async Task<SubmissionResult> Submit(string name, string email, string subject, string message)
        {
            // The server's field names differ from the parameters: subject goes out as "title" and
            // message as "text".
            var formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("name",  name),
                new KeyValuePair<string, string>("email", email),
                new KeyValuePair<string, string>("title", subject),
                new KeyValuePair<string, string>("text",  message)
            });

            try
            {
                var response = await _httpClient.PostAsync(ResourceUri, formContent).ConfigureAwait(false);

                return await HandleServerResponse(response).ConfigureAwait(false);
            }
            catch (TaskCanceledException e)
            {
                // HttpClient timeouts surface as TaskCanceledException, so they get their own
                // message distinct from other failures.
                _logger.LogError(e, "Error submitting content form.");

                return new SubmissionResult(false, "Service unavailable, please send an email to support@devicemaker.example");
            }
            catch (Exception ex)
            {
                // Also catches exceptions thrown inside HandleServerResponse, such as a body that
                // is not valid JSON.
                _logger.LogError(ex, "Error submitting content form.");

                return new SubmissionResult(false, "Service unavailable.");
            }
        }

        private async Task<SubmissionResult> HandleServerResponse(HttpResponseMessage response)
        {
            // A non-2xx reply returns its reason phrase without reading the body.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"Form submission unsuccessful: {response.StatusCode} | {response.ReasonPhrase}");

                return new SubmissionResult(false, response.ReasonPhrase);
            }

            var resultStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var result = JsonConvert.DeserializeObject<FormSubmissionResponseDto>(resultStr);

            // Example: a status of 4 returns the server's own Message, and 1 is the only success.
            // A status of 0 (also what a missing field yields), a negative value or 7 and above
            // gives the generic error.
            switch ( result.Status )
            {
                case 1:  return new SubmissionResult(true,  "Message sent.");
                case int status when status > 1 && status <= 6: return new SubmissionResult(false, result.Message);
                default:           return new SubmissionResult(false, "An error occured");
            }
        }
    }
}
