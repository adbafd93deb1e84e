/*
 * WPF user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace SelbeRia.Modules
{
    public partial class TA604DView : UserControl
    {
        public TA604DView()
        {
            InitializeComponent();
        }
    }
}
