/*
 * Builds the main window from its XAML markup.
 */
using System.Windows;

namespace LanreRa
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
