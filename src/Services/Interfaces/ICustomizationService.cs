/*
 * Returns the customizations that apply to the given module.
 */
using System.Collections.Generic;
using PelvaZo.Services.Enums;

namespace PelvaZo.Services.Interfaces
{
    public interface ICustomizationService
    {
        IEnumerable<CustomizationType> GetCustomizations(CustomizableModule module);
    }
}
