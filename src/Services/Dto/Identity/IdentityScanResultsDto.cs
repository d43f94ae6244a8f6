/*
 * Data shapes for one address's scan findings, with one list per category. Ssns and
 * PersonalInformation share the label-and-value record. IdentityCacheService copies each list into
 * view models and keeps a null list null.
 */
using System.Collections.Generic;

namespace PelvaZo.Services.Dto.Identity
{
    /// <summary>
    /// The identity server's findings for one e-mail address.
    /// </summary>
    public class IdentityScanResultsDto
    {
        public string Email { get; set; }

        public List<DataBreachDto> DataBreaches { get; set; }

        public List<PasswordDto> Passwords { get; set; }

        public List<PersonalInformationDto> Ssns { get; set; }

        public List<PersonalInformationDto> PersonalInformation { get; set; }

        public List<AccountDto> Accounts { get; set; }
    }

    /// <summary>
    /// Date is kept as the received text and is never parsed here.
    /// </summary>
    public record DataBreachDto(string Name, string Date, List<string> ExposedData);

    public record PasswordDto(string Source, string Password);

    public record PersonalInformationDto(string Label, string Value);

    public record AccountDto(string Site, string UserName);
}
