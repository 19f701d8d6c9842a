/*
 * Position string and visibility flag for showing a UI element.
 */
namespace VelveNia.Core
{
    public struct UIShowParam
    {
        public string pos;
        public bool uiVisible;
    }
}
