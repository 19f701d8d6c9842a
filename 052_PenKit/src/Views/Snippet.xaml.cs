/*
 * Hosts a screenshot panel that the user can mark, edit and drag out of the window. Dragging hides
 * the window. When the drop reports any effect other than None, telemetry is recorded, the window
 * closes and the application is asked to shut down softly; otherwise the window comes back and a
 * not-supported prompt is shown. Pen and rect events set the save flag and copy it into the cancel
 * button's Tag. isClosing, set once closing starts, stops an edit result from being applied and
 * stops the window from being shown again.
 */
using System;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using PenKit.Controls;
using PenKit.Event;
using PenKit.Utils;
using PenKit.ViewModels;
using PenUtils;

namespace PenKit.Views
{
    /// <summary>
    /// Snippet.xaml 的交互逻辑
    /// </summary>
    public partial class Snippet
    {
        private readonly IContainerExtension container;
        private readonly IEventAggregator aggregator;
        /// <summary>
        /// Set by any pen stroke, rect change or accepted edit and cleared after a successful drop;
        /// the pen and rect handlers copy its value into cancelButton.Tag.
        /// </summary>
        private bool saveRequired;
        private bool isClosing;

        public Snippet(IContainerExtension container, IEventAggregator aggregator)
        {
            InitializeComponent();

            this.container = container;
            this.aggregator = aggregator;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            isClosing = true;
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // Runs after the base close. The panel is passed to the view model's closing command,
            // and nothing runs when DataContext is not a SnippetViewModel.
            base.OnClosed(e);
            (this.DataContext as SnippetViewModel)?.ClosingWindowCommand?.Execute(screenShotPanel);
        }

        private void OnDragStart(object sender, EventArgs.DragStartRountedEventArgs e)
        {
            this.Hide();
        }

        private void OnDragEnd(object sender, EventArgs.DragEndRoutedEventArgs e)
        {
            e.Handled = true;

            var isSupportExt = false;

            // Any drop effect other than None counts as accepted. Telemetry uses the attribute
            // found for the sender's Telemetry point and is skipped when none is found.
            if (e.ActualEffects != DragDropEffects.None)
            {
                var telemetryAttr = EnumHelper.GetAttribute<TelemetryDragDropAttribute>(Telemetry.GetPoint(sender as DependencyObject));
                telemetryAttr?.PutTelemetryData(e.TargetProcessName);
                isSupportExt = true;
            }

            if (isSupportExt)
            {
                saveRequired = false;
                Close();
                ApplicationEx.SoftShutdown(Application.Current);
            }
            else
            {
                Show();
                var promptWindow = container.Resolve<PromptWindow>();
                aggregator.GetEvent<MessageShowPromptWindow>().Publish(LanguageManager.GetString("Toast_not_supported_drag"));
                promptWindow.Show();
            }
        }

        private void OnScreenShotPanelPenEnd(object sender, EventArgs.PenEndRoutedEventArgs e)
        {
            // An empty rectangle means nothing was selected, so the buttons and the save flag stay
            // unchanged.
            if (e.Rect.IsEmpty)
            {
                return;
            }
            penButton.IsEnabled = true;
            saveButton.IsEnabled = true;
            topButton.IsEnabled = true;
            saveRequired = true;
            cancelButton.Tag = saveRequired;
            e.Handled = true;
        }

        private void OnScreenShotPanelRectChanged(object sender, EventArgs.RectChangedRoutedEventArgs e)
        {
            saveRequired = true;
            cancelButton.Tag = saveRequired;
            e.Handled = true;
        }

        private void OnPenBtnClick(object sender, RoutedEventArgs e)
        {
            var screenshot = Editor.Edit(screenShotPanel.Screenshot);

            // A null result means there is no edited image. Once closing has begun, neither the
            // panel nor the window is touched.
            if (screenshot != null && !isClosing)
            {
                saveRequired = true;
                screenShotPanel.Screenshot = screenshot;
                screenShotPanel.ShowOpacityLayer();
                screenShotPanel.Resizeable = false;
            }

            if (!isClosing)
            {
                Show();
            }
        }

    }
}
