// Stand-in for Prism's dialog service types (Prism.Wpf is not served by the package registry).
using System;
using Prism.Common;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None,
        OK,
        Cancel
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public ButtonResult Result { get; }
    }

    public interface IDialogParameters
    {
        bool TryGetValue<T>(string key, out T value);

        T GetValue<T>(string key);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    /// <summary>
    /// Prism's IDialogAware also has CanCloseDialog, but this stub has none, so a dialog cannot
    /// refuse to close.
    /// </summary>
    public interface IDialogAware
    {
        event Action<IDialogResult> RequestClose;

        string Title { get; }

        void OnDialogOpened(IDialogParameters parameters);

        void OnDialogClosed();
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }
}
