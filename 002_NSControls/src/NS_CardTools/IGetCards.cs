using NS_Controls;

namespace NS_CardTools
{
    /// <summary>
    /// getCard returns all cards and GetCard picks one by enumCardType. The two names differ only
    /// in case.
    /// </summary>
    public interface IGetCards
    {
        /// <summary>
        ///  获取界面
        /// </summary>
        /// <returns></returns>
        Card[] getCard();

        /// <summary>
        /// 获取指定界面
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        Card GetCard(enumCardType type);

        string GetAbilityId();
        string GetCardId();
    }
}
