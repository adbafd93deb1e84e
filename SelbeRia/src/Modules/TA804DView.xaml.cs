/*
 * WPF user control; its constructor builds the XAML-declared content by calling
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace SelbeRia.Modules
{
    public partial class TA804DView : UserControl
    {
        public TA804DView()
        {
            InitializeComponent();
        }
    }
}
