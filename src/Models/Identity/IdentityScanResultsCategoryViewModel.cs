/*
 * One entry of the report's category menu, with a fixed name and count of findings. IsSelected
 * raises change notifications so the menu can mark the chosen entry.
 */
using PelvaZo.Core.Enums;
using Prism.Mvvm;

namespace PelvaZo.Models.Identity
{
    /// <summary>
    /// An entry of the scan report's category menu.
    /// </summary>
    public class IdentityScanResultsCategoryViewModel : BindableBase
    {
        private bool _isSelected;

        public IdentityScanResultsCategoryViewModel(IdentityScanResultCategoryName name, int count)
        {
            Name = name;
            Count = count;
        }

        public IdentityScanResultCategoryName Name { get; }

        public int Count { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
