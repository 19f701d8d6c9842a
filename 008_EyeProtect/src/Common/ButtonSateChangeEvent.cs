/*
 * Holds one shared on/off flag for the eye-protection button and a list of callbacks. Every
 * assignment to IsActive invokes all registered callbacks synchronously on the setting thread,
 * even when the value is unchanged.
 */
using GarvoDor;
using System;

namespace EyeProtect.Common
{
    public class ButtonSateChangeEvent : ToolSingleton<ButtonSateChangeEvent>
    {
        private bool isActive;

        public bool IsActive
        {
            get => isActive;
            set
            {
                isActive = value;
                NotifyActiveChanged();
            }
        }

        private Action<bool> ActiveChangeEvent;

        public void RegisterActiveChangeEvent(Action<bool> action)
        {
            ActiveChangeEvent += action;
        }

        public void NotifyActiveChanged()
        {
            ActiveChangeEvent?.Invoke(IsActive);
        }

    }
}
