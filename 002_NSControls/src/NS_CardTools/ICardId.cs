/*
 * Contract exposing a read-only string cardId.
 */
namespace NS_CardTools
{
    public interface ICardId
    {
        //卡片ID
        string cardId { get; }
    }
}
