/*
 * Stateless view model that NavigationVM sets as the current view for manual backup.
 */
using LanreRa.Utilities;

namespace LanreRa.ViewModel
{
    class ManualBackupVM : ViewModelBase
    {
        public ManualBackupVM()
        {

        }
    }
}
