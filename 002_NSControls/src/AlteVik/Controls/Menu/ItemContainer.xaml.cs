/*
 * A menu item drawn as a Border that exposes its label text and image path as dependency
 * properties for its markup to bind. It turns light blue while the pointer is over it and white
 * once it leaves. The two private handlers take effect only when attached to the element's
 * MouseEnter and MouseLeave events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AlteVik.Controls.Menu { 
    public partial class ItemContainer : Border { 
        /// <summary>
        /// Registered without metadata, so both properties default to null until set.
        /// </summary>
        public static readonly DependencyProperty MenuItemTextProperty = DependencyProperty.Register(
            "MenuItemText",
            typeof(string),
            typeof(ItemContainer)
        );
        public static readonly DependencyProperty MenuItemImagePathProperty = DependencyProperty.Register(
            "MenuItemImagePath",
            typeof(string),
            typeof(ItemContainer)
        );

        public string MenuItemText {
            get => (string)GetValue(MenuItemTextProperty);
            set => SetValue(MenuItemTextProperty, value);
        }
        public string MenuItemImagePath {
            get => (string)GetValue(MenuItemImagePathProperty);
            set => SetValue(MenuItemImagePathProperty, value);
        }

        /// <summary>
        /// Loads the XAML part of the class, so it must run before any named child element is
        /// touched.
        /// </summary>
        public ItemContainer() { 
            this.InitializeComponent();
        }



        private void onMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) { 
            this.Background = Brushes.LightBlue;
        }

        private void onMouseLeave(object sender, System.Windows.Input.MouseEventArgs e) { 
            // Always resets to White, so a Background set elsewhere is lost after the first hover.
            this.Background = Brushes.White;
        }
    }
}
