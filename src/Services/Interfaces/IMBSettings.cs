using System;
using PelvaZo.Enums;
using PelvaZo.Services.Dto;

namespace PelvaZo.Services.Interfaces
{
    /// <summary>
    /// The user's settings, one model per SettingId.
    /// </summary>
    public interface IMBSettings
    {
        event EventHandler<SettingId> SettingsChanged;

        T GetModel<T>() where T : ISettingsModel, new();

        void AddOrUpdate<T>(Action<T> update) where T : ISettingsModel, new();
    }
}
