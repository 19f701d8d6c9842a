/*
 * Declares a Prism publish/subscribe event that carries a ToolEventPara payload.
 */
using Prism.Events;

namespace GarvoDor { 
    public class ToolEvent : PubSubEvent<ToolEventPara>
    {       
    }
}
