/*
 * View model that exposes a single Settings string, set to a fixed label on construction.
 */
using LanreRa.Model;
using LanreRa.Utilities;

namespace LanreRa.ViewModel
{
    class SettingVM : ViewModelBase
    {
        private readonly PageModel _pageModel;
        
        public string Settings { get; set; }

        public SettingVM()
        {
            _pageModel = new PageModel();
            Settings = "Source Name";
        }
    }
}
