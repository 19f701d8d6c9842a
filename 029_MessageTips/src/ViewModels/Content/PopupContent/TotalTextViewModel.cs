/*
 * Holds the total text shown in the popup and the visibility of its panel. PopupContentViewModel
 * shows or hides the panel according to the item count and the active layout.
 */
using MessageTips.Common;
using MessageTips.Messages;
using System.Windows;

namespace MessageTips.ViewModels.Content.PopupContent
{
  /// <summary>
  /// 总文字区ViewModel
  /// </summary>
  public class TotalTextViewModel : NotifyBase
  {
    /// <summary>
    /// 总文字
    /// </summary>
    private string totalText;

    /// <summary>
    /// 总文字
    /// </summary>
    public string TotalText
    {
      get
      {
        return this.totalText;
      }

      set
      {
        this.totalText = value;
        DoNotify("TotalText");
      }
    }

    /// <summary>
    /// 总文字显示
    /// </summary>
    private Visibility totalTextPanelVisibility;

    /// <summary>
    /// 总文字显示
    /// </summary>
    public Visibility TotalTextPanelVisibility
    {
      get
      {
        return this.totalTextPanelVisibility;
      }

      set
      {
        this.totalTextPanelVisibility = value;
        DoNotify("TotalTextPanelVisibility");
      }
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="tips"></param>
    public TotalTextViewModel(Message tips)
    {
      this.TotalText = tips.TotalText;
      // The panel starts visible; PopupContentViewModel's InitUI collapses it when there is
      // exactly one item or no total text.
      TotalTextPanelVisibility = Visibility.Visible;
    }

  }
}
