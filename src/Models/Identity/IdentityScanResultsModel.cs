using System.Collections.Generic;

namespace PelvaZo.Models.Identity
{
    /// <summary>
    /// The findings of an identity scan for one address; a list is null when the server sent none.
    /// </summary>
    public class IdentityScanResultsModel
    {
        public string Email { get; init; }

        public List<DataBreachViewModel> DataBreaches { get; init; }

        public List<PersonalInformationItemViewModel> PersonalInformationItems { get; init; }

        public List<PersonalInformationItemViewModel> Ssns { get; init; }

        public List<PasswordViewModel> Passwords { get; init; }

        public List<AccountViewModel> Accounts { get; init; }
    }

    public record DataBreachViewModel(string Name, string Date, List<string> ExposedData);

    public record PersonalInformationItemViewModel(string Label, string Value);

    public record PasswordViewModel(string Source, string Password);

    public record AccountViewModel(string Site, string UserName);
}
