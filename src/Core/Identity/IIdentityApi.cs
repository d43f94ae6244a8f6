/*
 * Declares three identity-server calls: sending an email verification code, checking that code and
 * fetching scan results; each returns an IdentityApiResult with a success flag and a typed
 * response or error.
 */
using System.Net;
using System.Threading.Tasks;
using PelvaZo.Core.Enums;
using PelvaZo.Services.Dto.Identity;

namespace PelvaZo.Core.Identity
{
    /// <summary>
    /// The identity (digital footprint) server.
    /// </summary>
    public interface IIdentityApi
    {
        /// <summary>
        /// A failure carries a nullable HTTP status code.
        /// </summary>
        Task<IdentityApiResult<TriggerEmailVerificationCodeResponse, HttpStatusCode?>> PostTriggerEmailVerificationCode(IdentityTriggerEmailVerificationCode request);

        /// <summary>
        /// A failure carries a CodeVerificationErrorState rather than an HTTP status.
        /// </summary>
        Task<IdentityApiResult<CodeVerificationResponse, CodeVerificationErrorState?>> PostCodeVerification(IdentityCodeVerification request);

        /// <summary>
        /// As with the trigger call, errors are HTTP statuses.
        /// </summary>
        Task<IdentityApiResult<ScanResultsResponse, HttpStatusCode?>> GetScanResults(IdentityGetScanResults request);
    }

    /// <summary>
    /// Response is set on success, Error otherwise.
    /// </summary>
    public record IdentityApiResult<TResponse, TError>(bool Success, TResponse Response, TError Error);
}
