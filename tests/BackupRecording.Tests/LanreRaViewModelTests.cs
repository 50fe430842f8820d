/*
 * Builds LanreRa's view models in this process inside an entered Workspace and checks what they
 * expose: the camera list and its checks, the configuration fields with and without Config.json,
 * and page switching. Types and properties are looked up by name through reflection, so a rename
 * on either side breaks these tests only at run time.
 */
using LanreRa.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Xunit;

namespace BackupRecording.Tests
{
    // LanreRa's view models are internal to it, and Mono cannot read its
    // assembly's WPF attributes to let a friend in: the tests reach them by
    // reflection, as WPF's bindings do.
    public class LanreRaViewModelTests
    {
        [Fact]
        public void CameraVMListsTheServersCamerasByNameCheckedWhereCameraJsonHoldsThem()
        {
            // Enter is needed because the view models run here and read the settings files from
            // the current directory and the cameras from BVMS_CAMERAS.
            using (var workspace = new Workspace().Enter())
            {
                workspace.WriteConfig("Config.json", "MP4");

                object cameraVM = Create("CameraVM");

                var cameras = Get<ObservableCollection<CameraModel>>(cameraVM, "Cameras");
                Assert.True(Get<bool>(cameraVM, "HasCameraData"));
                // cameras.json lists Parking, Entrance and Lobby in that order, so this order
                // shows the list is sorted by name.
                Assert.Equal(new[] { "Entrance", "Lobby", "Parking" }, cameras.Select(c => c.CameraName));
                // Only Entrance and Parking appear in Camera.json.
                Assert.Equal(new[] { true, false, true }, cameras.Select(c => c.IsSelected));
                Assert.Equal(new[] { "10.0.0.11", "10.0.0.12", "10.0.0.13" }, cameras.Select(c => c.NetworkAddress));
                // Guid.ToString writes lowercase hex, which this id, made only of digits, matches.
                Assert.Equal(Workspace.Entrance, cameras[0].DeviceId.ToString());
            }
        }

        [Fact]
        public void CameraVMSaysWhyWhenNoServerAnswers()
        {
            using (var workspace = new Workspace().Enter())
            {
                workspace.WriteConfig("Config.json", "MP4");
                File.Delete(workspace.CamerasFile);

                object cameraVM = Create("CameraVM");

                Assert.False(Get<bool>(cameraVM, "HasCameraData"));
                // The server's exception message is shown as it stands; here the address carries
                // no port, unlike the ManualBackup error.
                Assert.Equal("No BVMS server answers at 127.0.0.1.", Get<string>(cameraVM, "HasMessage"));
                Assert.Empty(Get<ObservableCollection<CameraModel>>(cameraVM, "Cameras"));
            }
        }

        [Fact]
        public void ConfigVMShowsConfigJsonOrTheDefaultsWithoutIt()
        {
            string[] settings = { "ServerAddress", "Port", "User", "Password", "SourceName", "TargetDirectory", "ExportFormat", "StartTime", "EndTime", "ServerDirectory", "ClientDirectory" };
            using (var workspace = new Workspace().Enter())
            {
                // Created before any Config.json exists, since the Workspace writes only
                // Camera.json, so these are the defaults.
                object defaults = Create("ConfigVM");
                Assert.Equal(new[] { "127.0.0.1", "5390", "BVMS_User_Admin", "", "Backup Recording", @"G:\Exports", "Native", "00:00:00", "23:59:59", "", "" },
                    settings.Select(setting => Get<string>(defaults, setting)));

                workspace.WriteConfig("Config.json", "MP4");
                object config = Create("ConfigVM");

                // Every value comes back as a string, Port included; TargetDirectory and
                // ServerDirectory both hold the server folder, as WriteConfig sets them.
                Assert.Equal(new[] { "127.0.0.1", "5390", "admin", "secret", "Daily", workspace.ServerDirectory, "MP4", "08:00:00", "17:30:00", workspace.ServerDirectory, workspace.ClientDirectory },
                    settings.Select(setting => Get<string>(config, setting)));
            }
        }

        [Fact]
        public void NavigationVMStartsOnHomeAndEachCommandShowsItsPage()
        {
            using (new Workspace().Enter())
            {
                object navigation = Create("NavigationVM");
                // Subscribed after construction, so setting the first view is not counted.
                var changed = new List<string>();
                ((INotifyPropertyChanged)navigation).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
                Assert.Equal("ConfigVM", Get<object>(navigation, "CurrentView").GetType().Name);

                foreach (var page in new[] { ("CameraCommand", "CameraVM"), ("SettingCommand", "SettingVM"), ("ManualBackupCommand", "ManualBackupVM"), ("HomeCommand", "ConfigVM") })
                {
                    Get<ICommand>(navigation, page.Item1).Execute(null);
                    Assert.Equal(page.Item2, Get<object>(navigation, "CurrentView").GetType().Name);
                }
                Assert.Equal("Source Name", Get<string>(Create("SettingVM"), "Settings"));
                // Four commands give four notifications, so each switch raises CurrentView exactly
                // once.
                Assert.Equal(4, changed.Count(name => name == "CurrentView"));
            }
        }

        private static object Create(string viewModel)
        {
            // The second argument lets Activator use a non-public constructor; an unknown name
            // makes GetType return null, and CreateInstance then throws.
            return Activator.CreateInstance(typeof(CameraModel).Assembly.GetType("LanreRa.ViewModel." + viewModel), true);
        }

        private static T Get<T>(object viewModel, string property)
        {
            // GetProperty finds public properties only and returns null for an unknown name, which
            // ends in a NullReferenceException.
            return (T)viewModel.GetType().GetProperty(property).GetValue(viewModel);
        }
    }
}
