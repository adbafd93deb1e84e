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
    }
}
