/*
 * Drives a dialog that checks an emailed verification code. Navigation supplies the email and a
 * nonce. Verify posts the code and nonce to the identity API: on success it closes the secondary
 * modal and moves to the account PIN setup page with the returned access token, and on failure it
 * maps the error to a translated message. Resend asks the API for a new code, takes the fresh
 * nonce and locks the resend button for a cooldown that one shared cancellation source can cut
 * short when the dialog is left. Each user step records an analytics event.
 */
using PelvaZo.Core.Enums;
using PelvaZo.Core.Identity;
using PelvaZo.Events;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Identity;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PelvaZo.ViewModels
{
    public class IdentityEmailVerificationViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAmplitudeService _amplitudeService;
        private readonly IIdentityApi _identityApi;
        private readonly IIdentityNavigator _identityNavigator;
        private readonly ILogger _logger;

        private DelegateCommand<string> _closeCommand;
        private DelegateCommand<string> _verifyCommand;
        private DelegateCommand<string> _resendCodeCommand;
        private string _verificationCode;
        private bool _canVerify;
        private bool _codeResent;
        private bool _isResendingCode;
        private bool _isVerifyingCode;
        private bool _actionFailed;
        private string _errorMessage;
        private string _email;
        private string _nonce;
        /// <summary>
        /// Shared by every resend cooldown and cancelled in OnNavigatedFrom. It is never replaced,
        /// so once it is cancelled any later Task.Delay on its token ends at once.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new();

        /// <summary>
        /// Content tag for the analytics events and the prefix of navigation sources built from
        /// automation ids.
        /// </summary>
        private readonly string _rootTelemetry = "dialogDFPVerifyEmail";
        private readonly string _flowDfp = "flowDfp";

        /// <summary>
        /// Starts true so resend is available when the dialog first shows; OnResendCodeCommand
        /// clears it for the length of the cooldown.
        /// </summary>
        private bool _canResendCode = true;

        public IdentityEmailVerificationViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IAmplitudeService amplitudeService, IIdentityApi identityApi, ILoggerFactory loggerFactory, IIdentityNavigator identityNavigator)
        {
            _eventAggregator = eventAggregator;
            _amplitudeService = amplitudeService;
            _identityApi = identityApi;
            _identityNavigator = identityNavigator;
            _logger = loggerFactory.CreateLogger<IdentityEmailVerificationViewModel>();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Both parameters are optional. A missing one leaves the field as it was, which for a
            // fresh instance is null.
            if (navigationContext.Parameters.TryGetValue("email", out string email))
            {
                Email = email;
            }

            if (navigationContext.Parameters.TryGetValue("nonce", out string nonce))
            {
                _nonce = nonce;
            }

            // The source parameter may be absent, in which case null is recorded as the event
            // source.
            string source = navigationContext?.Parameters?.GetValue<string>("navigationSource");
            _amplitudeService.AddEvent("Show InAppDialog", new AmplitudeEventProperties() { Content = _rootTelemetry, Source = source });
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance when the same view is navigated to
            // again while it is still in the region.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Stops a running resend cooldown, so its finally block re-enables resend instead of
            // the awaiting method lingering for up to 60 seconds.
            _cancellationTokenSource.Cancel();
        }

        public DelegateCommand<string> CloseCommand
        {
            // Created lazily once. The string parameter is the invoking control's automation id,
            // which is used as the analytics source.
            get { return _closeCommand ??= new DelegateCommand<string>(OnCloseCommand); }
        }

        public DelegateCommand<string> VerifyCommand
        {
            get { return _verifyCommand ??= new DelegateCommand<string>(async (automationId) => await OnVerifyCommand(automationId)); }
        }

        public DelegateCommand<string> ResendCodeCommand
        {
            get { return _resendCodeCommand ??= new DelegateCommand<string>(async (automationId) => await OnResendCodeCommand(automationId)); }
        }

        public bool KeepAlive
        {
            // False makes Prism remove the view and this view model from the region when it is
            // deactivated, so each opening starts with fresh state.
            get { return false; }
        }

        public bool CanVerify
        {
            get { return _canVerify; }
            set
            {
                SetProperty(ref _canVerify, value);
            }
        }

        public bool CanResendCode
        {
            get { return _canResendCode; }
            set
            {
                SetProperty(ref _canResendCode, value);
            }
        }

        public bool CodeResent
        {
            get { return _codeResent; }
            set
            {
                SetProperty(ref _codeResent, value);
            }
        }

        public string VerificationCode
        {
            get { return _verificationCode; }
            set
            {
                // Verification is enabled only for a non-empty code. Clearing the code, as resend
                // does, disables it. CanVerify is updated before the code change is notified.
                CanVerify = !string.IsNullOrEmpty(value);
                SetProperty(ref _verificationCode, value);
            }
        }

        public bool IsVerifyingCode
        {
            get { return _isVerifyingCode; }
            set
            {
                SetProperty(ref _isVerifyingCode, value);
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        public bool ActionFailed
        {
            get { return _actionFailed; }
            set
            {
                SetProperty(ref _actionFailed, value);
            }
        }

        public bool IsResendingCode
        {
            get { return _isResendingCode; }
            set
            {
                SetProperty(ref _isResendingCode, value);
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }

        private void OnCloseCommand(string automationId)
        {
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
            _amplitudeService.AddEvent("Close InAppDialog", new AmplitudeEventProperties() { Content = _rootTelemetry, Source = automationId });
        }

        private async Task OnVerifyCommand(string automationId)
        {
            // Disabling verify and showing progress first keeps a second tap from posting again
            // while the request is pending.
            CanVerify = false;
            IsVerifyingCode = true;

            // Uses the nonce from navigation or, after a successful resend, the nonce returned by
            // that resend.
            IdentityCodeVerification verifyEmailModel = new IdentityCodeVerification { VerificationCode = VerificationCode, Nonce = _nonce };
            var result = await _identityApi.PostCodeVerification(verifyEmailModel);

            if (result.Success)
            {
                _amplitudeService.AddEvent("Close InAppDialog", new AmplitudeEventProperties() { Content = _rootTelemetry, Source = automationId });
                _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
                // The access token from the response is passed on. navigationSource joins the
                // telemetry root and the automation id, so an id of btnVerify gives
                // dialogDFPVerifyEmail.btnVerify.
                NavigationParameters navigationParameters = new NavigationParameters { { "accessToken", result.Response.AccessToken }, { "navigationSource", $"{_rootTelemetry}.{automationId}" } };
                _identityNavigator.NavigateIdentityPage(IdentityPage.SetupAccountPin, navigationParameters);
            }
            else
            {
                // Every error state shows a message. Invalid and Expired get their own texts,
                // while Error, Exception and any other value fall back to the no-connection text.
                // The matching reason goes to the failure event.
                ActionFailed = true;
                string failureReason;
                switch (result.Error)
                {
                    case CodeVerificationErrorState.Invalid:
                        ErrorMessage = TranslationService.GetValue("InvalidDFPVerificationCode");
                        failureReason = "CodeInvalid";
                        break;
                    case CodeVerificationErrorState.Expired:
                        ErrorMessage = TranslationService.GetValue("ExpiredDFPVerificationCode");
                        failureReason = "CodeExpired";
                        break;
                    case CodeVerificationErrorState.Error:
                    case CodeVerificationErrorState.Exception:
                    default:
                        ErrorMessage = TranslationService.GetValue("NoConnection");
                        failureReason = "NoConnection";
                        break;
                }

                _amplitudeService.AddEvent("Fail VerifyEmail", new AmplitudeEventProperties() { Content = _rootTelemetry, Reason = failureReason, Source = _flowDfp });
            }

            // Reached on both outcomes, so the button is enabled again after a failure and the
            // user can correct the code and retry.
            IsVerifyingCode = false;
            CanVerify = true;
        }

        private async Task OnResendCodeCommand(string automationId)
        {
            _amplitudeService.AddEvent("Send VerifyEmailCode", new AmplitudeEventProperties() { Source = $"{_flowDfp}.{_rootTelemetry}.{automationId}" });
            
            // Clearing the entry also disables verify through the VerificationCode setter until a
            // new code is typed. Earlier error and resent flags are reset so only this attempt's
            // outcome shows.
            VerificationCode = string.Empty;
            ActionFailed = false;
            CanResendCode = false;
            CodeResent = false;
            IsResendingCode = true;

            // The request carries only the email received at navigation.
            IdentityTriggerEmailVerificationCode triggerEmailVerificationCode = new IdentityTriggerEmailVerificationCode { Data = Email };
            var sendEmailResult = await _identityApi.PostTriggerEmailVerificationCode(triggerEmailVerificationCode);

            IsResendingCode = false;
            // Cooldown before resend is allowed again: 60 seconds after a successful send, 1
            // second after a failure so the user can retry almost at once.
            var timeSpan = TimeSpan.FromSeconds(60);
            if (sendEmailResult.Success)
            {
                // Replacing the nonce ties the next verification to the newly sent code.
                _nonce = sendEmailResult.Response.Nonce;
                CodeResent = true;
            }
            else
            {
                ActionFailed = true;
                ErrorMessage = TranslationService.GetValue("NoConnection");
                timeSpan = TimeSpan.FromSeconds(1);
            }

            try
            {
                // Cancellation from OnNavigatedFrom throws TaskCanceledException, which is logged
                // rather than passed on. The finally block restores resend in either case.
                await Task.Delay(timeSpan, _cancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                _logger.Info("Resend confirmation code after 1 min task was cancelled, due to dialog closing.");
            }
            finally
            {
                CanResendCode = true;
            }
        }
    }
}
