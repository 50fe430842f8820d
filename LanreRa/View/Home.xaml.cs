/*
 * Builds the Home user control from its XAML markup.
 */
using System.Windows.Controls;

namespace LanreRa.View
{
    public partial class Home : UserControl
    {
        public Home()
        {
            InitializeComponent();
        }
    }
}
