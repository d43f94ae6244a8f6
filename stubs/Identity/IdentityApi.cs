// Stand-in for the identity (digital footprint) server, which this machine cannot reach; it runs
// in process. A verification code is made per request and valid for 10 minutes; it is delivered
// as the server's e-mail would be, by writing it to a file named after the address in a mailbox
// folder under the system temp folder, and to the log. Scan results are the findings for the
// access token's address in identity-breaches.json, copied beside the program.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PelvaZo.Core.Enums;
using PelvaZo.Core.Extensions;
using PelvaZo.Core.Identity;
using PelvaZo.Services.Dto.Identity;

namespace PelvaZo.Stubs
{
    public class IdentityApi : IIdentityApi
    {
        private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);

        private readonly ILogger _logger;
        private readonly ConcurrentDictionary<string, (string Email, string Code, DateTime IssuedAt)> _codesByNonce = new();
        private readonly ConcurrentDictionary<string, string> _emailsByToken = new();

        public IdentityApi(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<IdentityApi>();
        }

        public static string MailboxFolder { get; } = Path.Combine(Path.GetTempPath(), "PelvaZo", "mailbox");

        public Task<IdentityApiResult<TriggerEmailVerificationCodeResponse, HttpStatusCode?>> PostTriggerEmailVerificationCode(IdentityTriggerEmailVerificationCode request)
        {
            if (!request.Data.IsValidEmail())
                return Task.FromResult(new IdentityApiResult<TriggerEmailVerificationCodeResponse, HttpStatusCode?>(false, null, HttpStatusCode.BadRequest));

            var nonce = Guid.NewGuid().ToString("N");
            var code = RandomNumberGenerator.GetInt32(1_000_000).ToString("D6");
            _codesByNonce[nonce] = (request.Data, code, DateTime.UtcNow);

            Directory.CreateDirectory(MailboxFolder);
            File.WriteAllText(Path.Combine(MailboxFolder, request.Data), $"Your verification code is {code}. It is valid for 10 minutes.");
            _logger.LogInformation("Identity server: verification code {Code} sent to {Email}", code, request.Data);

            return Task.FromResult(new IdentityApiResult<TriggerEmailVerificationCodeResponse, HttpStatusCode?>(true, new TriggerEmailVerificationCodeResponse(nonce), null));
        }

        public Task<IdentityApiResult<CodeVerificationResponse, CodeVerificationErrorState?>> PostCodeVerification(IdentityCodeVerification request)
        {
            if (request.Nonce == null || !_codesByNonce.TryGetValue(request.Nonce, out var issued) || issued.Code != request.VerificationCode)
                return Task.FromResult(new IdentityApiResult<CodeVerificationResponse, CodeVerificationErrorState?>(false, null, CodeVerificationErrorState.Invalid));
            if (DateTime.UtcNow - issued.IssuedAt > CodeLifetime)
                return Task.FromResult(new IdentityApiResult<CodeVerificationResponse, CodeVerificationErrorState?>(false, null, CodeVerificationErrorState.Expired));

            _codesByNonce.TryRemove(request.Nonce, out _);
            var accessToken = Guid.NewGuid().ToString("N");
            _emailsByToken[accessToken] = issued.Email;
            return Task.FromResult(new IdentityApiResult<CodeVerificationResponse, CodeVerificationErrorState?>(true, new CodeVerificationResponse(accessToken), null));
        }

        public Task<IdentityApiResult<ScanResultsResponse, HttpStatusCode?>> GetScanResults(IdentityGetScanResults request)
        {
            if (request.AccessToken == null || !_emailsByToken.TryGetValue(request.AccessToken, out var email))
                return Task.FromResult(new IdentityApiResult<ScanResultsResponse, HttpStatusCode?>(false, null, HttpStatusCode.Unauthorized));

            var findings = JsonSerializer.Deserialize<Dictionary<string, IdentityScanResultsDto>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "identity-breaches.json")), new JsonSerializerOptions(JsonSerializerDefaults.Web));
            var results = new Dictionary<string, IdentityScanResultsDto>(findings, StringComparer.OrdinalIgnoreCase).GetValueOrDefault(email)
                          ?? new IdentityScanResultsDto { DataBreaches = new(), Passwords = new(), Ssns = new(), PersonalInformation = new(), Accounts = new() };
            results.Email = email;

            return Task.FromResult(new IdentityApiResult<ScanResultsResponse, HttpStatusCode?>(true, new ScanResultsResponse(results), null));
        }
    }
}
