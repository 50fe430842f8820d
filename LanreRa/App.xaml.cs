using System.Windows;

namespace LanreRa
{
    public partial class App : Application
    {
    }
}
