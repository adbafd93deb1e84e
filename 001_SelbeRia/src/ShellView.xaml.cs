using System.Windows;
using System.Windows.Controls;

namespace SelbeRia
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            // Builds the named controls that Caliburn.Micro binds to by name.
            InitializeComponent();
        }

        /// <summary>
        /// Add opens its menu on a left click; the menu's items raise the Add commands.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            MainContextMenu.PlacementTarget = AddButton;
            MainContextMenu.IsOpen = true;
        }
    }
}
