/*
 * Builds the toolbar: it keeps a bindable list of region hosts and places one tool button, or a
 * plugin's own view, in each. Tool descriptions come from AddToolEvent and from the external
 * module list, and both go through AddTool. AddTool creates or clears the named region on the UI
 * thread and then, unless the tool is plugin-provided, resolves a button for it. Button creation
 * passes the tool description through a named container registration, under a lock.
 */
using ZalneLio.Common;
using ZalneLio.Views;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Modularity;
using Prism.Regions;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace ZalneLio.ViewModels
{
    public class ToolSetViewModel : BindableBase
    {
        /// <summary>
        /// Subscribes to AddToolEvent before starting the data exchange and the tool manager, so no
        /// tool notice is published before a handler exists.
        /// </summary>
        public ToolSetViewModel(IContainerExtension container, IModuleManager moduleManager, IRegionManager regionManager)
        {
            _moduleManager = moduleManager;
            _container = container;
            _regionManager = regionManager;

            InitSubscribes();
            Singleton<ToolDataExchange>.GetInstance.Init();
            Singleton<ExternalTool>.GetInstance.SetLoadModuleAction(ViewLoaded);
            Logger.Debug("ToolMgr GetToolInfoAsync", ".ctor");
            // ToolMgr starts itself here, on first use, so its tool notices come once ToolDataExchange listens.
            ToolMgr.GetInstance.GetToolInfoAsync();
        }

        #region props
        private ConcurrentDictionary<string, UIElement> ToolMap { get; set; } = new ConcurrentDictionary<string, UIElement>();
        public ObservableCollection<RegionControl> ToolItems { get; set; } = new ObservableCollection<RegionControl>();
        #endregion

        #region private
        private void InitSubscribes()
        {
            Logger.Warn($"toolsView init subcribe", nameof(InitSubscribes));
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<AddToolEvent>().Subscribe(AddTool);
        }

        /// <summary>
        /// Walks the external modules on a worker thread. AddTool blocks on the dispatcher, so each
        /// module's region exists before its LoadModule call is queued on the UI thread.
        /// </summary>
        private void ViewLoaded()
        {
            Task.Run(() =>
            {
                Singleton<ExternalTool>.GetInstance.Modules.ForEach(item =>
                {
                    AddTool(new ToolBaseInfo(item.RegionName, item.ToolPosition));
                    Application.Current.Dispatcher?.InvokeAsync(() =>
                    {
                        _moduleManager.LoadModule(item.ModuleType);
                    });
                });
            });
        }

        /// <summary>
        /// Calls from event and worker threads funnel here. Invoke runs the work on the UI thread
        /// and waits for it, so the region and button exist when AddTool returns.
        /// </summary>
        private void AddTool(ToolBaseInfo tool)
        {
            Application.Current.Dispatcher?.Invoke(() =>
            {
                Logger.Warn($"recv add tool event", nameof(AddTool));
                AddRegion(tool.RegionName, tool.ToolIndex, tool.IsPluginAccess);
                if (tool.IsPluginAccess)
                {
                    Logger.Warn($"only add region", nameof(AddTool));
                    return;
                }
                Logger.Warn($"add tool button", nameof(AddTool));
                AddToolButton(tool);
            });
            Logger.Warn($"addTool end", nameof(AddTool));
        }

        /// <summary>
        /// Rejects a null tool or one without an id or name, adds the new button to the tool's
        /// region and activates it. ToolMap keeps the latest button for each ToolId, replacing any
        /// earlier one.
        /// </summary>
        private void AddToolButton(ToolBaseInfo tool)
        {
            if (tool == null)
            {
                Logger.Error($"add tool button err, tool is null", nameof(AddToolButton));
                return;
            }
            if (string.IsNullOrEmpty(tool.ToolId) || string.IsNullOrEmpty(tool.ToolName))
            {
                Logger.Error($"add tool button err, toolId : " + tool.ToolId + ", toolName : " + tool.ToolName, nameof(AddToolButton));
                return;
            }
            ToolButton button = CreateToolButton(tool);
            if (button == null) 
            {
                return;
            }
            ToolMap.AddOrUpdate(tool.ToolId, button, (key, old) =>
            {
                old = null;
                return button;
            });
            _regionManager.Regions[tool.RegionName].Add(button);
            _regionManager.Regions[tool.RegionName].Activate(button);
        }

        /// <summary>
        /// Creates one RegionControl for each region name, at the given position. When the name is
        /// already registered, a non-plugin tool empties the region so its new button replaces the
        /// old ones, while a plugin keeps the existing content.
        /// </summary>
        private void AddRegion(string regionName, int index, bool isPluginAccess)
        {
            lock (addRegionLock)
            {
                Logger.Warn($"add region, regionName : " + regionName, nameof(AddRegion));
                if (_regionManager.Regions.ContainsRegionWithName(regionName))
                {
                    Logger.Warn($"current regionName has been registed, regionName : " + regionName, nameof(AddRegion));
                    if (!isPluginAccess)
                    {
                        _regionManager.Regions[regionName].RemoveAll();
                    }
                    return;
                }
                RegionControl control = _container.Resolve<RegionControl>();
                control.Position = index;
                RegionManager.SetRegionName(control, regionName);
                RegionManager.SetRegionManager(control, _regionManager);
                ToolItems.Add(control);
            }
        }

        /// <summary>
        /// Registers the tool under the shared name and resolves the button inside the same lock.
        /// Two threads can then not swap each other's registration between these two calls.
        /// </summary>
        private ToolButton CreateToolButton(ToolBaseInfo tool)
        {
            Logger.Debug($"create tool button, toolId : " + tool.ToolId, nameof(CreateToolButton));
            lock (resolveLock)
            {
                _container.RegisterInstance(tool, TOOL_INFO_REGISTER_NAME);
                return _container.Resolve<ToolButton>();
            }
        }

        private static readonly string TOOL_INFO_REGISTER_NAME = "TOOL_INFO";
        private readonly IContainerExtension _container;
        private readonly IRegionManager _regionManager;
        private IModuleManager _moduleManager;
        private object addRegionLock = new object();
        private object resolveLock = new object();
        #endregion
    }
}
