/*
 * Exposes one message's image path, image text, title, body text and layout direction as bindable
 * properties for the ordinary display area. The constructor fills them from the message and gives
 * the caller an update callback bound to InitUI, so a later message can be pushed into the same
 * instance. Both visibilities start collapsed and only become Visible when the matching text is
 * non-empty.
 */
using System;
using System.Windows;
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.Views;
using UIControl.Common;
using LogTools = MessageTips.Common.LogTools;

namespace MessageTips.ViewModels.Content.CommonContent
{
  /// <summary>
  /// 通常显示区ViewModel
  /// </summary>
  public class CommonContentViewModel : NotifyBase
  {
    /// <summary>
    /// 主题内容
    /// </summary>
    private string content;

    /// <summary>
    /// 图片路径(文件路径)
    /// </summary>
    private string imagePath;

    /// <summary>
    /// 图片显示文字
    /// </summary>
    private string imageText;

    /// <summary>
    /// 通知的标题栏是否显示
    /// </summary>
    private Visibility contentTitleVisibility = Visibility.Collapsed;

    /// <summary>
    /// 当前显示的通知
    /// </summary>
    private readonly Message message;

    /// <summary>
    /// 通知主题内容标题
    /// </summary>
    private string contentTitle;

    /// <summary>
    /// 主题内容
    /// </summary>
    private Visibility contentVisibility = Visibility.Collapsed;

    /// <summary>
    /// 当前显示方向
    /// </summary>
    private FlowDirection currentDirection;

    /// <summary>
    /// 主题内容
    /// </summary>
    public string Content
    {
      get
      {
        return this.content;
      }

      set
      {
        this.content = value;
        // Each setter raises the change notification with a literal name string that must stay
        // equal to the property name, or bindings to a renamed property stop updating.
        DoNotify("Content");
      }
    }

    /// <summary>
    /// 通知主题内容标题
    /// </summary>
    public string ContentTitle
    {
      get
      {
        return this.contentTitle;
      }

      set
      {
        this.contentTitle = value;
        DoNotify("ContentTitle");
      }
    }

    /// <summary>
    /// 通知的标题栏是否显示
    /// </summary>
    public Visibility ContentTitleVisibility
    {
      get
      {
        return this.contentTitleVisibility;
      }

      set
      {
        this.contentTitleVisibility = value;
        DoNotify("ContentTitleVisibility");
      }
    }

    /// <summary>
    /// 主题内容
    /// </summary>
    public Visibility ContentVisibility
    {
      get
      {
        return this.contentVisibility;
      }

      set
      {
        this.contentVisibility = value;
        DoNotify("ContentVisibility");
      }
    }
    /// <summary>
    /// 图片路径(文件路径)
    /// </summary>
    public string ImagePath
    {
      get
      {
        return this.imagePath;
      }

      set
      {
        this.imagePath = value;
        DoNotify("ImagePath");
      }
    }

    /// <summary>
    /// 图片显示文字
    /// </summary>
    public string ImageText
    {
      get
      {
        return this.imageText;
      }

      set
      {
        this.imageText = value;
        DoNotify("ImageText");
      }
    }

    /// <summary>
    /// 当前显示方向
    /// </summary>
    public FlowDirection CurrentDirection
    {
      get
      {
        return this.currentDirection;
      }

      set
      {
        this.currentDirection = value;
        DoNotify("CurrentDirection");
      }
    }

    /// <summary>
    /// 通常显示区ViewModel构造函数
    /// </summary>
    /// <param name="tips">Tips</param>
    public CommonContentViewModel(Message tips,out Action<Message> action)
    {
      message = tips;
      ImagePath = tips.ImagePath;
      ImageText = tips.ImageText;
      ContentTitle = tips.ContentTitle;
      // Content and its visibility are set only for non-empty text, so an empty body leaves the
      // body area collapsed.
      if (!string.IsNullOrEmpty(message.Content))
      {
        Content = message.Content;
        ContentVisibility = Visibility.Visible;
      }
      // The direction is read once from DllMessageView's static flowDirection member; later calls
      // through the callback do not refresh it.
      CurrentDirection = DllMessageView.flowDirection;
      // ContentTitle was already copied above, but its visibility only turns Visible through
      // InitUI's non-empty check.
      InitUI(tips);
      // The out callback lets the owner re-run InitUI with a newer message after construction.
      action = InitUI;
    }

    /// <summary>
    /// 初始化UIの表示
    /// </summary>
    private void InitUI(Message tips)
    {
      LogTools.LOGGER_DEBUG("InitUI enter :" + tips.ContentTitle + "Contnent :" + tips.Content + "ImagePath :" + tips.ImagePath);
      // Each field is applied only when non-empty, so an empty value in a later message leaves the
      // earlier text and its Visible state in place; ImageText is not refreshed here at all.
      if (!string.IsNullOrEmpty(tips.Content))
      {
        Content = tips.Content;
        ContentVisibility = Visibility.Visible;
      }
      if (!string.IsNullOrEmpty(tips.ContentTitle))
      {
        ContentTitle = tips.ContentTitle;
        ContentTitleVisibility = Visibility.Visible;
      }
      if (!string.IsNullOrEmpty(tips.ImagePath))
      {
        ImagePath = tips.ImagePath;
      }
    }
  }
}
