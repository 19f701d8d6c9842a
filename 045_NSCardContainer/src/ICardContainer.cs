using System.Windows.Media;

namespace NS_CardContainer
{
    /// <summary>
    /// What the service market asks of the card container: the account shown in its head and the new-card tip.
    /// </summary>
    public interface ICardContainer
    {
        ImageSource GetHeadImage();
        string GetNickName();
        bool LoginOrOut();
        void SyncAccountInfo(ImageSource img, string nickname, int ilogin, string userid);
        int GetNumTip();
        void ShowNumTip(int num = 1);
    }
}
