/*
 * Holds the text for a toast prompt. It starts with a localized default and is replaced by any
 * string published on MessageShowPromptWindow, which the bound view then shows.
 */
using System;

namespace PenKit.ViewModels
{
    using Event;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Mvvm;
    using Utils;

    internal class PromptWindowViewModel : BindableBase
    {
        private readonly IContainerExtension container;
        private readonly IEventAggregator aggregator;

        private string _toastText = PenUtils.LanguageManager.GetString("Toast_not_supported_func");

        /// <summary>
        /// The PromptWindowViewModel
        /// </summary>
        /// <param name="container">param container</param>
        /// <param name="aggregator">param aggregator</param>
        public PromptWindowViewModel(IContainerExtension container, IEventAggregator aggregator)
        {
            this.container = container;
            this.aggregator = aggregator;

            // The subscription is made in the constructor, so text published before this view
            // model exists is not received.
            this.aggregator.GetEvent<MessageShowPromptWindow>().Subscribe(this.SubPrompWindow);
        }

        /// <summary>
        /// The SubPrompWindow
        /// </summary>
        /// <param name="text">param text</param>
        private void SubPrompWindow(String text)
        {
            // SetProperty raises change notification only when the text differs from the current
            // value.
            ToastText = text;
        }

        public String ToastText
        {
            get { return _toastText; }
            set { this.SetProperty(ref _toastText, value); }
        }
    }
}
