/*
 * Payload for ToolEvent: a type string and an untyped parameter object.
 */
namespace GarvoDor {
    public struct ToolEventPara
    {
        public string type;
        public System.Object Para;
    }
}
