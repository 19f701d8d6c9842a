using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NS_Controls
{
    /// <summary>
    /// 用来获取一个卡片所有信息的接口
    /// </summary>
    public interface ICardData
    {

        /// <summary>
        /// 获取卡片ID
        /// </summary>
        /// <returns></returns>
        string getCardID();

        /// <summary>
        /// 获取版本
        /// </summary>
        /// <returns></returns>
        Version getCardVersion();

        /// <summary>
        /// 获取卡片的名字
        /// </summary>
        /// <returns></returns>
        string getCardName();

        /// <summary>
        /// 获取卡片的简介
        /// </summary>
        /// <returns></returns>
        string getCardBrief();

        /// <summary>
        /// 获取卡片的详细简介
        /// </summary>
        /// <returns></returns>
        string getCardIntroBody();

        /// <summary>
        /// 获取卡片的开发商
        /// </summary>
        /// <returns></returns>
        string getCardDeveloper();

        /// <summary>
        /// 获取卡片的图标
        /// </summary>
        /// <returns></returns>
        BitmapImage getIcon();

        /// <summary>
        /// 获取卡片的预览界面
        /// </summary>
        /// <returns></returns>
        BitmapImage[] getCardPreview();

        /// <summary>
        /// 获取卡片的隐私声明
        /// </summary>
        /// <returns></returns>
        string getCardPrivateDeclaim();
    }
}
