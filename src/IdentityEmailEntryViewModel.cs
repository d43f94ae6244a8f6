/*
 * Backs the email entry step of the identity scan. The user types an address, the view validates
 * it through IDataErrorInfo, and the scan command asks the identity API to send a verification
 * code. The entered email is copied into the shared identity cache on every set and read back from
 * it on arrival. Because of this, the value carries over to the new instance that is created on
 * each visit, since KeepAlive is false. On success, a secondary modal event is published carrying
 * the email, the response nonce and a telemetry source. On failure, a connection-issue dialog is
 * shown.
 */
using System.Threading.Tasks;
using PelvaZo.Core.Enums;
using PelvaZo.Core.Extensions;
using PelvaZo.Core.Identity;
using PelvaZo.Core.Interfaces;
using PelvaZo.Enums;
using PelvaZo.Events;
using PelvaZo.Extensions;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Identity;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.ComponentModel;

namespace PelvaZo.ViewModels
{
    public class IdentityEmailEntryViewModel : BindableBase, IDataErrorInfo, INavigationAware, IRegionMemberLifetime
    {
        #region fields
        private readonly IEventAggregator _eventAggregator;

        private readonly IIdentityApi _identityApi;

        private readonly IIdentityNavigator _identityNavigator;

        private readonly IIdentityCacheService _identityCacheService;

        private readonly IOSFacilities _osFacilities;

        private readonly IDialogService _dialogService;

        private DelegateCommand<string> _backCommand;

        private DelegateCommand<string> _scanNowCommand;

        private DelegateCommand<string> _viewPrivacyPolicyCommand;

        private string _email;

        private bool _isLoadingAnimation;

        private readonly string _rootTelemetry = "pageIdentityEmailEntry";
        #endregion

        public IdentityEmailEntryViewModel(IEventAggregator eventAggregator, IIdentityApi identityApi, IIdentityNavigator identityNavigator, IIdentityCacheService identityCacheService, IOSFacilities osFacilities, IDialogService dialogService)
        {
            _eventAggregator = eventAggregator;
            _identityApi = identityApi;
            _identityNavigator = identityNavigator;
            _identityCacheService = identityCacheService;
            _osFacilities = osFacilities;
            _dialogService = dialogService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Email = _identityCacheService.Email;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public DelegateCommand<string> BackCommand => _backCommand ?? (_backCommand = new DelegateCommand<string>(OnBackCommand));

        /// <summary>
        /// The async lambda lets a DelegateCommand&lt;string&gt;, which takes a synchronous action,
        /// start the Task-returning handler. CanScanNow raises no change notification of its own,
        /// so the indexer below calls RaiseCanExecuteChanged whenever Email is validated.
        /// </summary>
        public DelegateCommand<string> ScanNowCommand => _scanNowCommand ?? (_scanNowCommand = new DelegateCommand<string>(async automationId => await OnScanNowCommand(automationId)).ObservesCanExecute(() => CanScanNow));

        public DelegateCommand<string> ViewPrivacyPolicyCommand => _viewPrivacyPolicyCommand ?? (_viewPrivacyPolicyCommand = new(ExecuteViewPrivacyPolicyCommand));

        public bool KeepAlive => false;

        public bool IsLoadingAnimation
        {
            get => _isLoadingAnimation;
            set => SetProperty(ref _isLoadingAnimation, value);
        }

        /// <summary>
        /// Email address
        /// </summary>
        public string Email
        {
            get => _email;
            set
            {
                SetProperty(ref _email, value.Trim());
                _identityCacheService.Email = _email;
            }
        }

        public bool IsValidEmail => Email.IsValidEmail();

        public bool CanScanNow => IsValidEmail;

        /// <summary>
        /// Null means there is no object-level error; validation is reported per property through
        /// the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// WPF data-error validation reads this indexer when the Email binding updates, which also
        /// makes it the point where the scan command's enabled state is refreshed. A blank field
        /// gets no message, so it is not shown as an error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                if (propertyName == nameof(Email))
                {
                    _scanNowCommand?.RaiseCanExecuteChanged();

                    if (!IsValidEmail && !string.IsNullOrEmpty(Email))
                    {
                        return TranslationService.GetValue("InvalidEmail");
                    }
                }
                return null;
            }
        }

        private void OnBackCommand(string automationId)
        {
            // The cache is reset before navigating because OnNavigatedTo on the next visit loads
            // Email from it.
            _identityCacheService.ResetCache();
            _identityNavigator.NavigateIdentityPage(IdentityPage.Initial);
        }

        private async Task OnScanNowCommand(string automationId)
        {
            // The flag is cleared right after the await and before the branch, so it is off
            // whether the modal or the error dialog follows.
            IsLoadingAnimation = true;
            var triggerEmailVerificationCode = new IdentityTriggerEmailVerificationCode
            {
                Data = Email
            };

            var result = await _identityApi.PostTriggerEmailVerificationCode(triggerEmailVerificationCode);
            IsLoadingAnimation = false;
            if (result.Success)
            {
                // The modal receives the trimmed email, the nonce returned by the API, and a
                // source such as "pageIdentityEmailEntry.btnScan" built from the clicked element's
                // automation id.
                _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(Enums.Enums.SecondaryModalType.IdentityVerifyEmail, new NavigationParameters
                {
                    {"email", Email},
                    {"nonce", result.Response.Nonce},
                    {"navigationSource", _rootTelemetry + "." + automationId},
                });
            }
            else
            {
                ShowErrorDialog();
            }
        }

        /// <summary>
        /// Every failed result, whatever its cause, is shown as the same no-connection dialog with
        /// a single OK button. The empty callback means the button the user presses is ignored.
        /// </summary>
        private void ShowErrorDialog()
        {
            var dialogParameters = new DialogParameters
            {
                { "header", TranslationService.GetValue("ConnectionIssue") },
                { "body", TranslationService.GetValue("NoConnection") },
                { "buttonTextPrimary", TranslationService.GetValue("Ok") },
                { "buttonResultPrimary", ButtonResult.OK },
                { "title", TranslationService.GetValue("ConnectionIssue") },
                { "height", 240 },
                { "width", 460 },
                { "showSecondaryButton", false },
                { "automationID", "dialogIdentityTriggerEmailVerificationCodeFailedNoInternet" }
            };

            _dialogService.ShowDialog("SimpleDialog", dialogParameters, r => { });
        }

        /// <summary>
        /// Opens a fixed privacy policy address through the OS facilities; unlike the other
        /// commands in these pages, it logs no analytics event.
        /// </summary>
        private void ExecuteViewPrivacyPolicyCommand(string automationID)
        {
            _osFacilities.OpenUrl(new Uri("https://links.example/support/privacy_policy"));
        }
    }
}
