/*
 * Declares three string getters for implementers to supply.
 */
using NS_CardTools;
using NS_Controls;

namespace NS_CardHotTopics
{
    public interface IHotSearchBigData
    {
        string GetSlot();
        string GetAbilityID();
        string GetType1();
    }
}
