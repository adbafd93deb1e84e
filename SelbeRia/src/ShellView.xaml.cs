using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SelbeRia.Modules;

namespace SelbeRia
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            // Builds the named controls that the handlers below use.
            InitializeComponent();

            DataContextChanged += (sender, e) => ((INotifyPropertyChanged)e.NewValue).PropertyChanged += Shell_PropertyChanged;
        }

        /// <summary>
        /// Add opens its menu on a left click; the menu's items raise the Add commands.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            MainContextMenu.PlacementTarget = AddButton;
            MainContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Every activation shows a new view made for the active amplifier, as a view locator
        /// would. The old view leaves the tree, so its channel controls unhook when they unload,
        /// and the new view's controls bind their own channels when they load.
        /// </summary>
        private void Shell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ActiveItem") return;

            object item = ((ShellViewModel)sender).ActiveItem;
            FrameworkElement view = null;

            if (item is TA604DViewModel) view = new TA604DView();
            if (item is TA804DViewModel) view = new TA804DView();
            if (view != null) view.DataContext = item;

            ActiveItem.Content = view;
        }
    }
}
