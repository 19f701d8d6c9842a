/*
 * Callback signature that takes a single string named params and returns nothing.
 */
namespace HwMdcClientW
{
    public delegate void OnOpenUIEvent(string @params);
}
