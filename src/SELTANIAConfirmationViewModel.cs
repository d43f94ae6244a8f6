/*
 * Handles a confirmation dialog that runs a support tool executable from the user's downloads
 * folder. Yes launches the file at once if it is already there. Otherwise it downloads the file
 * from the configured URL, shows progress through IsDownloading, writes it to that folder and
 * launches it hidden. A download failure removes a partly written file and opens an error dialog.
 * Cancel closes the secondary modal, and so do both the shortcut path and the download path of
 * Yes.
 */
using PelvaZo.Core.Interfaces;
using PelvaZo.Events;
using PelvaZo.Services;
using PelvaZo.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;

namespace PelvaZo.ViewModels {
    public class SELTANIAConfirmationViewModel : BindableBase, INavigationAware, IRegionMemberLifetime {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;
        private readonly IOSFacilities _osFacilities;
        private readonly IEnvironmentService _environmentService;
        private readonly ILogger _logger;

        private DelegateCommand<string> _cancelCommand;
        private DelegateCommand<string> _yesCommand;

        private bool _isDownloading;

        /// <summary>
        /// Name of the file that is both looked for and written in the downloads folder, so an
        /// earlier download is reused on the next Yes.
        /// </summary>
        private const string SELTANIA_FILENAME = "MB-SupportTool.exe";

        public SELTANIAConfirmationViewModel(IEventAggregator eventAggregator, IDialogService dialogService, IOSFacilities osFacilities, IEnvironmentService environmentService, ILoggerFactory loggerFactory) {
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            _osFacilities = osFacilities;
            _environmentService = environmentService;
            _logger = loggerFactory.CreateLogger<SELTANIAConfirmationViewModel>();
        }

        public void OnNavigatedTo(NavigationContext navigationContext) {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext) {
        }

        public DelegateCommand<string> CancelCommand {
            get { return _cancelCommand ??= new DelegateCommand<string>(ExecuteCancelCommand); }
        }

        public DelegateCommand<string> YesCommand {
            get { return _yesCommand ??= new DelegateCommand<string>(ExecuteYesCommand); }
        }

        public bool IsDownloading {
            get { return _isDownloading; }
            set {
                SetProperty(ref _isDownloading, value);
            }
        }

        public bool KeepAlive {
            get { return false; }
        }

        private void ExecuteCancelCommand(string automationId) {
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        private async void ExecuteYesCommand(string automationId) {
            string downloadsFolderString = _osFacilities.GetDownloadsFolderLocation();
            var fileName = Path.Join(downloadsFolderString, SELTANIA_FILENAME);

            // An existing file is launched without being downloaded again, whatever its content.
            if (File.Exists(fileName)) {
                _osFacilities.LaunchProcess(fileName, "", ProcessWindowStyle.Hidden);
                _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
                return;
            }

            // Set before the request so the view shows progress. The catch block reads it to tell
            // whether the failure came before the file was fully written.
            IsDownloading = true;

            try {
                using var client = new HttpClient();
                using var response = await client.GetStreamAsync(_environmentService.SupportToolUrl);
                using var dest = new FileStream(fileName, FileMode.OpenOrCreate);
                await response.CopyToAsync(dest);
                // Closing the stream before launching releases the file for the new process. The
                // using declaration alone would only dispose it when the method ends.
                dest.Close();
                // Cleared here, before launch, so an exception from LaunchProcess reaches the
                // catch block without deleting the completed file.
                IsDownloading = false;
                _osFacilities.LaunchProcess(fileName, "", ProcessWindowStyle.Hidden);
            }
            catch (Exception ex) {
                _logger.Error(ex, "Error downloading Support Tool. Showing error dialog.");
                // Deleting a partial file keeps the File.Exists shortcut from launching an
                // incomplete executable on the next attempt.
                if (IsDownloading && File.Exists(fileName)) {
                    File.Delete(fileName);
                }
                IsDownloading = false;
                ShowDownloadErrorDialog();
            }
            // Reached after success and after a handled failure, where it follows
            // ShowDownloadErrorDialog.
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        /// <summary>
        /// Opens the shared SimpleDialog view with a single OK button and a fixed size of 460 by
        /// 240. The empty callback ignores the result.
        /// </summary>
        private void ShowDownloadErrorDialog() {
            var dialogParams = new DialogParameters();
            dialogParams.Add("header", TranslationService.GetValue("DownloadSupportTool"));
            dialogParams.Add("body", TranslationService.GetValue("DownloadSupportToolError"));
            dialogParams.Add("buttonTextPrimary", TranslationService.GetValue("Ok"));
            dialogParams.Add("buttonResultPrimary", ButtonResult.OK);
            dialogParams.Add("title", TranslationService.GetValue("DownloadSupportTool"));
            dialogParams.Add("height", 240);
            dialogParams.Add("width", 460);
            dialogParams.Add("showSecondaryButton", false);
            dialogParams.Add("automationID", "dialogDownloadSupportToolError");
            _dialogService.ShowDialog("SimpleDialog", dialogParams, (IDialogResult r) => { });
        }
    }
}
