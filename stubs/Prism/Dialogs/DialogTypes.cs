// Stand-in for Prism (Prism.Services.Dialogs), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Collections.Generic;

namespace Prism.Services.Dialogs
{
    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public enum ButtonResult
    {
        None,
        OK,
        Cancel,
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult()
        {
        }

        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public ButtonResult Result { get; }
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);

        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        /// <summary>
        /// The value under the key, or default(T) when there is none.
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (!values.TryGetValue(key, out object value) || value == null)
            {
                return default(T);
            }
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
