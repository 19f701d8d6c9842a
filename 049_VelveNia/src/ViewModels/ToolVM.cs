/*
 * Holds a tool's feature id and its selected, enabled and visible flags as plain settable
 * properties; the click and state-change handlers do nothing.
 */
using VelveNia.Utils;

namespace VelveNia.ViewModels
{
    class ToolVM
    {
        public string FeatureId
        {
            get; set;
        }

        public bool IsSelected
        {
            get;set;
        }

        public bool IsEnable
        {
            get; set;
        }

        public bool IsVisible
        {
            get; set;
        }

        public void OnClick()
        {

        }

        public void OnStateChanged(string info)
        {

        }
    }
}
