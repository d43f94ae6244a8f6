/*
 * Request and response shapes for the identity exchange. The shared field names link them: the
 * Nonce from TriggerEmailVerificationCodeResponse goes with a code into IdentityCodeVerification,
 * and its AccessToken goes into IdentityGetScanResults.
 */
namespace PelvaZo.Services.Dto.Identity
{
    public class IdentityTriggerEmailVerificationCode
    {
        /// <summary>
        /// The e-mail address to send the code to.
        /// </summary>
        public string Data { get; set; }
    }

    public class IdentityCodeVerification
    {
        public string VerificationCode { get; set; }

        public string Nonce { get; set; }
    }

    public class IdentityGetScanResults
    {
        public string AccessToken { get; set; }
    }

    public record TriggerEmailVerificationCodeResponse(string Nonce);

    public record CodeVerificationResponse(string AccessToken);

    public record ScanResultsResponse(IdentityScanResultsDto IdentityScanResultsDto);
}
