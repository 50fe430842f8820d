/*
 * Switches the displayed page by swapping CurrentView between view models. Each command builds a
 * fresh view model every time it runs, so a page keeps no state between visits, and its
 * constructor's file reads and server connection run again. The config page is shown first.
 */
using LanreRa.Utilities;
using System.Windows.Input;

namespace LanreRa.ViewModel
{
    class NavigationVM : ViewModelBase
    {
        private object _currentView;
        public object CurrentView
        {
            get { return _currentView; }
            set
            {
                _currentView = value;
                OnPropertyChanged(nameof(CurrentView));
            }
        }

        public ICommand HomeCommand { get; set; }
        public ICommand CameraCommand { get; set; }
        public ICommand SettingCommand { get; set; }
        public ICommand ManualBackupCommand { get; set; }


        private void Home(object obj) => CurrentView = new ConfigVM();
        private void Camera(object obj) => CurrentView = new CameraVM();
        private void Setting(object obj) => CurrentView = new SettingVM();
        private void ManualBackup(object obj) => CurrentView = new ManualBackupVM();
        
        /// <summary>
        /// Construction fails if ConfigVM's constructor throws, for example on a malformed config
        /// file.
        /// </summary>
        public NavigationVM()
        {
            HomeCommand = new RelayCommand(Home);
            CameraCommand = new RelayCommand(Camera);
            SettingCommand = new RelayCommand(Setting);
            ManualBackupCommand = new RelayCommand(ManualBackup);
            CurrentView = new ConfigVM();
        }
    }
}
