/*
 * Builds the Setting user control from its XAML markup.
 */
using System.Windows.Controls;

namespace LanreRa.View
{
    public partial class Setting : UserControl
    {
        public Setting()
        {
            InitializeComponent();
        }
    }
}
