using System;
using System.Collections.Generic;
using BelvaRel.Util;
using Prism.Modularity;
using VelveNia.Core;

namespace ZalneLio.Common
{
    /// <summary>
    /// A plug-in tool: the region it renders into, its place in the tool bar and the module
    /// (catalog name and type) that fills the region.
    /// </summary>
    public class ExternalToolInfo
    {
        public ExternalToolInfo(string regionName, int toolPosition, string moduleType, string moduleTypeName)
        {
            RegionName = regionName;
            ToolPosition = toolPosition;
            ModuleType = moduleType;
            ModuleTypeName = moduleTypeName;
        }

        public string RegionName { get; }

        public int ToolPosition { get; }

        public string ModuleType { get; }

        public string ModuleTypeName { get; }
    }

    /// <summary>
    /// The plug-in tools of the tool bar. Their modules go into the module catalog on demand and
    /// are loaded once the tool bar view has loaded (ViewLoadedEvent).
    /// </summary>
    public class ExternalTool
    {
        public List<ExternalToolInfo> Modules { get; } = new List<ExternalToolInfo>()
        {
            new ExternalToolInfo("CAST_VIEW_REGION", 0, "WeltaVioModule", "WeltaVio.WeltaVioModule, WeltaVio")
        };

        private Action loadModuleAction;

        public ExternalTool()
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ViewLoadedEvent>().Subscribe(ViewLoaded);
        }

        public void SetLoadModuleAction(Action action)
        {
            loadModuleAction = action;
        }

        public void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            Modules.ForEach(item => moduleCatalog.AddModule(item.ModuleType, item.ModuleTypeName, InitializationMode.OnDemand));
        }

        private void ViewLoaded(bool loaded)
        {
            Logger.Warn($"tool view loaded : {loaded}", nameof(ViewLoaded));
            if (loaded)
            {
                loadModuleAction?.Invoke();
            }
        }
    }
}
