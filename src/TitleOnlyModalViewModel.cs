using PelvaZo.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace PelvaZo.ViewModels
{
    /// <summary>
    /// View model of the modal views that show their title only; closes the modal layer that the
    /// view opens in ("Primary", "Secondary" or "Tertiary").
    /// </summary>
    public class TitleOnlyModalViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private DelegateCommand<string> _closeCommand;

        public TitleOnlyModalViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public DelegateCommand<string> CloseCommand => _closeCommand ??= new DelegateCommand<string>(ExecuteCloseCommand);

        private void ExecuteCloseCommand(string layer)
        {
            switch (layer)
            {
                case "Primary":
                    _eventAggregator.GetEvent<ClosePrimaryModalEvent>().Publish();
                    break;
                case "Secondary":
                    _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
                    break;
                case "Tertiary":
                    _eventAggregator.GetEvent<CloseTertiaryModalEvent>().Publish();
                    break;
            }
        }
    }
}
