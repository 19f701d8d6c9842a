/*
 * Hosts two search plug-ins, found through MEF, in a plain WPF window: each plug-in is initialized
 * and its TopView is stacked under a text box. Every keystroke raises a shared sequence number and
 * sends the text with it to every plug-in. A plug-in's finished report is appended only while its
 * number is still the latest, so replies to older text are dropped. After the window closes, each
 * plug-in is uninitialized.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using DFSSearchPluginCommonModle;

namespace SearchHost
{
    /// <summary>
    /// The search window's part towards the plug-ins: a MEF catalog over the two plug-in
    /// assemblies, Initialize, KeywodsChanged on every keystroke, and the TopView items read when
    /// a plug-in reports its query finished.
    /// </summary>
    public static class Program
    {
        private const int TopCount = 5;

        [STAThread]
        public static void Main()
        {
            var app = new Application();
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            var language = new XmlDocument();
            language.Load(Path.Combine(directory, "Language", "en_US.xml"));
            app.Resources["Lan"] = new XmlDataProvider { Document = language };

            var catalog = new AggregateCatalog(
                new AssemblyCatalog(Path.Combine(directory, "DFSSearchWebPlugin.dll")),
                new AssemblyCatalog(Path.Combine(directory, "DFSSearchProgramPlugin.dll")));
            var container = new CompositionContainer(catalog);
            // GetExportedValue throws unless the catalog holds exactly one IPluginView export
            // under each of these names.
            IPluginView[] plugins = { container.GetExportedValue<IPluginView>("PetalSearch"), container.GetExportedValue<IPluginView>("ProgramSearch") };

            var keywords = new TextBox();
            var results = new TextBlock();
            var panel = new StackPanel();
            panel.Children.Add(keywords);
            panel.Children.Add(results);
            int seqId = 0;
            foreach (IPluginView plugin in plugins)
            {
                plugin.Initialize(TopCount);
                panel.Children.Add((UIElement)plugin.TopView);
                plugin.PluginQueryFinished += (finished, finishedSeqId) =>
                {
                    // Typing "ab" sends seqId 1 and then 2; a late report carrying 1 fails this
                    // check and is skipped.
                    if (finishedSeqId == seqId)
                    {
                        results.Text += $"{finished.PluginName}: {string.Join(", ", finished.TopView.GetItems().Select(item => item.FileName))}\n";
                    }
                };
            }
            keywords.TextChanged += (sender, e) =>
            {
                seqId++;
                // Clearing the results before sending leaves only the replies to the new text in
                // the results.
                results.Text = string.Empty;
                foreach (IPluginView plugin in plugins)
                {
                    plugin.KeywodsChanged(keywords.Text, seqId);
                }
            };

            app.Run(new Window { Title = "Search", Width = 480, Height = 600, Content = new ScrollViewer { Content = panel } });
            // Run returns once the window has closed, so the plug-ins are released only after
            // that.
            foreach (IPluginView plugin in plugins)
            {
                plugin.UnInitialize();
            }
        }
    }
}
