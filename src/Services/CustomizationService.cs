using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Services
{
    /// <summary>
    /// Reads customizations.json, which maps a module name to the names of its customizations,
    /// for example { "Dashboard": [ "WhatsNewTab" ] }. Without the file nothing is customized.
    /// </summary>
    public class CustomizationService : ICustomizationService
    {
        private readonly Dictionary<CustomizableModule, List<CustomizationType>> _customizations = new();

        public CustomizationService(string filePath)
        {
            if (File.Exists(filePath))
                _customizations = JsonSerializer.Deserialize<Dictionary<CustomizableModule, List<CustomizationType>>>(
                    File.ReadAllText(filePath), new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } });
        }

        public IEnumerable<CustomizationType> GetCustomizations(CustomizableModule module) =>
            _customizations.TryGetValue(module, out var customizations) ? customizations : Enumerable.Empty<CustomizationType>();
    }
}
