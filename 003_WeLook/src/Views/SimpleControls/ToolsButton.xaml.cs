/*
 * Draws a button from image paths by swapping the fill of rectBK as the mouse state changes. The
 * normal image shows at rest, the hover image while the pointer is over the control, and the press
 * image while the left button is down. Releasing the button shows the hover image again because
 * the pointer is still over the control. Setting DisableTag to true shows the disabled image and
 * turns off hit testing, so no mouse handler changes the image until it is cleared. Each path is
 * appended to the application pack URI root.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WeLook.Views.SimpleControls
{
	/// <summary>
	/// Interaction logic for ToolsButton.xaml
	/// </summary>
	public partial class ToolsButton : UserControl
	{
		/// <summary>
		/// All four path properties default to empty. Only NormalImagePath and DisableTag have
		/// change callbacks, so a new press, hover or disable path takes effect only at the next
		/// mouse event or DisableTag change.
		/// </summary>
		public static readonly DependencyProperty PressImagePathProperty = DependencyProperty.Register("PressImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

		public static readonly DependencyProperty HoverImagePathProperty = DependencyProperty.Register("HoverImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

		public static readonly DependencyProperty NormalImagePathProperty = DependencyProperty.Register("NormalImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", OnNormalImagePathChangedCallback));

		public static readonly DependencyProperty DisableImagePathProperty = DependencyProperty.Register("DisableImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

		/// <summary>
		/// Its callback switches both the image and hit testing.
		/// </summary>
		public static readonly DependencyProperty DisableTagProperty = DependencyProperty.Register("DisableTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, OnDisableTagChangedCallback));

		public ToolsButton()
		{
			this.InitializeComponent();
		}

		public string PressImagePath
		{
			get
			{
				return (string)this.GetValue(ToolsButton.PressImagePathProperty);
			}
			set
			{
				base.SetValue(ToolsButton.PressImagePathProperty, value);
			}
		}

		public string HoverImagePath
		{
			get
			{
				return (string)this.GetValue(ToolsButton.HoverImagePathProperty);
			}
			set
			{
				base.SetValue(ToolsButton.HoverImagePathProperty, value);
			}
		}

		public string NormalImagePath
		{
			get
			{
				return (string)this.GetValue(ToolsButton.NormalImagePathProperty);
			}
			set
			{
				base.SetValue(ToolsButton.NormalImagePathProperty, value);
			}
		}

		private static void OnNormalImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ToolsButton toolsButton = d as ToolsButton;
			toolsButton.OnNormalImagePathChanged((string)e.NewValue);
		}

		public string DisableImagePath
		{
			get
			{
				return (string)this.GetValue(ToolsButton.DisableImagePathProperty);
			}
			set
			{
				base.SetValue(ToolsButton.DisableImagePathProperty, value);
			}
		}

		public bool DisableTag
		{
			get
			{
				return (bool)this.GetValue(ToolsButton.DisableTagProperty);
			}
			set
			{
				base.SetValue(ToolsButton.DisableTagProperty, value);
			}
		}
		private static void OnDisableTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ToolsButton toolsButton = d as ToolsButton;
			toolsButton.OnDisableTagChanged((bool)e.NewValue);
		}
		/// <summary>
		/// While the control is disabled, a new normal path is stored but not drawn. It appears
		/// when DisableTag returns to false, because OnDisableTagChanged redraws from
		/// NormalImagePath.
		/// </summary>
		void OnNormalImagePathChanged(string path)
		{
			if(!DisableTag){
				ChangeRectBKImage(path);
			}
		}
		void OnDisableTagChanged(bool disable)
		{
			// This reads the property rather than the parameter; both hold the new value when the
			// callback runs.
			if (DisableTag)
			{
				// With hit testing off, the rectBK mouse handlers stop receiving events, so the
				// disabled image stays until DisableTag is cleared.
				this.IsHitTestVisible = false;
				ChangeRectBKImage(DisableImagePath);
			}
			else
			{
				this.IsHitTestVisible = true;
				ChangeRectBKImage(NormalImagePath);
			}
		}
		void ChangeRectBKImage(string path)
		{
			rectBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,," + path)));
		}
		public void rectBK_MouseEnter(object sender, MouseEventArgs e)
		{
			if (!DisableTag)
			{
				ChangeRectBKImage(HoverImagePath);
			}
		}
		public void rectBK_MouseLeave(object sender, MouseEventArgs e)
		{
			if (!DisableTag)
			{
				ChangeRectBKImage(NormalImagePath);
			}
		}

		/// <summary>
		/// The pressed image lasts until the button is released or the pointer leaves. Leaving
		/// restores the normal image.
		/// </summary>
		public void rectBK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!DisableTag)
			{
				ChangeRectBKImage(PressImagePath);
			}
		}

		public void rectBK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!DisableTag)
			{
				ChangeRectBKImage(HoverImagePath);
			}
		}

	}
}
