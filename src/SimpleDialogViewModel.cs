/*
 * Prism dialog view model driven entirely by dialog parameters. OnDialogOpened copies the texts
 * and the two button results from the parameters, refreshes every binding and publishes
 * DialogOpenedEvent. Each button command then raises RequestClose with its stored result, and
 * OnDialogClosed publishes DialogClosedEvent.
 */
using System;
using PelvaZo.Events.Dialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace PelvaZo.ViewModels.Dialogs
{
    /// <summary>
    /// A dialog with a header, a body and one or two buttons, each closing it with its result.
    /// </summary>
    public class SimpleDialogViewModel : BindableBase, IDialogAware
    {
        private readonly IEventAggregator _eventAggregator;
        private DelegateCommand<string> _primaryCommand;
        private DelegateCommand<string> _secondaryCommand;
        /// <summary>
        /// Set only in OnDialogOpened; until then, or when the parameter is missing, the value
        /// stays the default ButtonResult.None.
        /// </summary>
        private ButtonResult _primaryResult;
        private ButtonResult _secondaryResult;

        public SimpleDialogViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public event Action<IDialogResult> RequestClose;

        public string Title { get; private set; }

        public string Header { get; private set; }

        public string Body { get; private set; }

        public string ButtonTextPrimary { get; private set; }

        public string ButtonTextSecondary { get; private set; }

        public bool ShowSecondaryButton { get; private set; }

        /// <summary>
        /// Created on first access; the command's string argument is ignored.
        /// </summary>
        public DelegateCommand<string> PrimaryCommand => _primaryCommand ??= new DelegateCommand<string>(_ => RequestClose?.Invoke(new DialogResult(_primaryResult)));

        public DelegateCommand<string> SecondaryCommand => _secondaryCommand ??= new DelegateCommand<string>(_ => RequestClose?.Invoke(new DialogResult(_secondaryResult)));

        /// <summary>
        /// The secondary button shows unless "showSecondaryButton" is false.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetValue<string>("title");
            Header = parameters.GetValue<string>("header");
            Body = parameters.GetValue<string>("body");
            ButtonTextPrimary = parameters.GetValue<string>("buttonTextPrimary");
            ButtonTextSecondary = parameters.GetValue<string>("buttonTextSecondary");
            _primaryResult = parameters.GetValue<ButtonResult>("buttonResultPrimary");
            _secondaryResult = parameters.GetValue<ButtonResult>("buttonResultSecondary");
            // With no key the button shows; with a key its value decides, so only an explicit
            // false hides the button.
            ShowSecondaryButton = !parameters.TryGetValue("showSecondaryButton", out bool show) || show;
            // An empty property name tells bindings that every property changed. This is needed
            // because the private setters raise no notifications themselves.
            RaisePropertyChanged(string.Empty);
            _eventAggregator.GetEvent<DialogOpenedEvent>().Publish();
        }

        public void OnDialogClosed()
        {
            _eventAggregator.GetEvent<DialogClosedEvent>().Publish();
        }
    }
}
