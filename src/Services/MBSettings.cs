/*
 * Persists settings models as JSON files in one folder, one file per SettingId. GetModel returns
 * the file's content, or a fresh default model when no file exists. AddOrUpdate reads the model,
 * applies the caller's change, writes the whole model back and then raises SettingsChanged. One
 * lock serialises these steps within this instance.
 */
using System;
using System.IO;
using System.Text.Json;
using PelvaZo.Enums;
using PelvaZo.Services.Dto;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Services
{
    /// <summary>
    /// Keeps each settings model as a JSON file, named after its SettingId, in the given folder.
    /// </summary>
    public class MBSettings : IMBSettings
    {
        private readonly string _folder;
        private readonly object _lock = new();

        public MBSettings(string folder)
        {
            _folder = folder;
        }

        public event EventHandler<SettingId> SettingsChanged;

        public T GetModel<T>() where T : ISettingsModel, new()
        {
            lock (_lock)
            {
                var path = PathOf<T>();
                return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : new T();
            }
        }

        public void AddOrUpdate<T>(Action<T> update) where T : ISettingsModel, new()
        {
            T model;
            lock (_lock)
            {
                model = GetModel<T>();
                update(model);
                Directory.CreateDirectory(_folder);
                File.WriteAllText(PathOf<T>(), JsonSerializer.Serialize(model));
            }

            // Raised after the lock is released, so handlers do not run while the lock is held.
            SettingsChanged?.Invoke(this, model.SettingId);
        }

        /// <summary>
        /// Creates a throwaway instance only to read its SettingId; for example,
        /// ApplicationSettings maps to ApplicationSettings.json in the folder.
        /// </summary>
        private string PathOf<T>() where T : ISettingsModel, new() => Path.Combine(_folder, $"{new T().SettingId}.json");
    }
}
