/*
 * Holds the identity address and a view-model copy of the latest scan results in memory, so one
 * instance carries them between pages. UpdateScanResults replaces the whole results object on each
 * call, and ResetCache clears both values.
 */
using System.Linq;
using PelvaZo.Models.Identity;
using PelvaZo.Services.Dto.Identity;

namespace PelvaZo.Services
{
    public class IdentityCacheService : IIdentityCacheService
    {
        private string _email = string.Empty;

        public string Email
        {
            get => _email;
            // A null assignment is stored as empty, so readers never get null.
            set => _email = value ?? string.Empty;
        }

        public IdentityScanResultsModel IdentityScanResults { get; private set; }

        public void UpdateScanResults(IdentityScanResultsDto identityScanResultsDto)
        {
            // Each list is mapped item by item into view models. A null list in the dto stays null
            // and does not become empty, so readers must check for null. A null dto throws on its
            // first member access.
            IdentityScanResults = new IdentityScanResultsModel
            {
                Email = identityScanResultsDto.Email,
                DataBreaches = identityScanResultsDto.DataBreaches?.Select(b => new DataBreachViewModel(b.Name, b.Date, b.ExposedData)).ToList(),
                Passwords = identityScanResultsDto.Passwords?.Select(p => new PasswordViewModel(p.Source, p.Password)).ToList(),
                Ssns = identityScanResultsDto.Ssns?.Select(s => new PersonalInformationItemViewModel(s.Label, s.Value)).ToList(),
                PersonalInformationItems = identityScanResultsDto.PersonalInformation?.Select(i => new PersonalInformationItemViewModel(i.Label, i.Value)).ToList(),
                Accounts = identityScanResultsDto.Accounts?.Select(a => new AccountViewModel(a.Site, a.UserName)).ToList()
            };
        }

        public void ResetCache()
        {
            Email = string.Empty;
            IdentityScanResults = null;
        }
    }
}
