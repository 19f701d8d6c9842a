/*
 * Holds one shared set of three callback lists (active-state change, button click with a string
 * argument, and show-menu) that other code registers into and later fires. The IsActive setter
 * stores the flag and immediately fires the active-change callbacks with the new value.
 */
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Events;
using System;

namespace WeltaVio.Common
{
    public class ButtonStateChangeEvent : Singleton<ButtonStateChangeEvent>
    {
        private Action<bool> ActiveChangeEvent;
        private Action<string> ButtonClickEvent;
        private Action ShowMenuEvent;

        public void RegistShowMenuEvent(Action action)
        {
            this.ShowMenuEvent += action;
        }

        public void RegistButtonClickEvent(Action<string> action)
        {
            this.ButtonClickEvent += action;
        }
        public void RegisterActiveChangeEvent(Action<bool> action)
        {
            this.ActiveChangeEvent += action;
        }

        public void NotifyActiveChanged()
        {
            this.ActiveChangeEvent?.Invoke(IsActive);
        }

        public void NotifyShowMenu()
        {
            this.ShowMenuEvent?.Invoke();
        }

        /// <summary>
        /// Callers that pass nothing send "button" to every registered click handler. With no
        /// handler registered, the call does nothing.
        /// </summary>
        public void NotifyClick(string para = "button")
        {
            this.ButtonClickEvent?.Invoke(para);
        }

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                this.NotifyActiveChanged();
            }
        }
    }
}
