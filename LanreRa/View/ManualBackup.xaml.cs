/*
 * Builds the ManualBackup user control from its XAML markup.
 */
using System.Windows.Controls;

namespace LanreRa.View
{
    public partial class ManualBackup : UserControl
    {
        public ManualBackup()
        {
            InitializeComponent();
        }
    }
}
