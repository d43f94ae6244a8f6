/*
 * Backs the Learn view with navigation callbacks that take no action, keeping only the event
 * aggregator passed in by the container.
 */
using PelvaZo.Models;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace PelvaZo.ViewModels
{
    public class LearnViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Set once in the constructor from the injected aggregator.
        /// </summary>
        private IEventAggregator _eventAggregator;

        public LearnViewModel(IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Returning true lets Prism reuse this instance whenever the view is navigated to.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Allow this ViewModel instance to be part of the Region
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }
    }
}
