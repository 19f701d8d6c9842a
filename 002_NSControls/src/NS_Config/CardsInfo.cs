/*
 * Pairs a DLL name with a card id as two public strings.
 */
namespace NS_Config
{
    public struct CardsInfo
    {
        public string dllname;
        public string cardId;
    }
}
