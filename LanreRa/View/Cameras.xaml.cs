using LanreRa.Model;
using LanreRa.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace LanreRa.View
{
    /// <summary>
    /// Activate cameras for WELLEVAN processing.
    /// </summary>
    public partial class Cameras : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Cameras()
        {
            InitializeComponent();
            // CameraVM connects to the server in its constructor, so this view waits until the
            // camera list loads or fails.
            this.DataContext = new CameraVM();
        }

        #region events

        /// <summary>
        /// User clicked the "Select all" checkbox. Every camera in
        /// <see cref="CameraVM"/>.<see cref="CameraVM.Cameras"/> takes the
        /// checkbox state as its selection.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CameraVM cvm)
            {
                // An indeterminate checkbox counts as unchecked.
                bool isSelected = ((CheckBox)sender).IsChecked == true;
                foreach (CameraModel cm in cvm.Cameras)
                {
                    cm.IsSelected = isSelected;
                }
                // Refresh redraws the list so each item's checkbox shows the new IsSelected value.
                CameraList.Items.Refresh();
            }
        }

        /// <summary>
        /// User click Save Selected Cameras. Save selected cameras to the
        /// file Camera.json.
        /// </summary>
        private void SaveSelectedCameras_Click(object sender, RoutedEventArgs e)
        {   
            // This is the same path the backup program reads. The folder must already exist or the
            // write throws.
            string sFilePath = "C:\\ProgramData\\BackupRecording\\Camera.json";

            if (this.DataContext is CameraVM cameraVM)
            {
                // 1. Fetch the list of cameras that the user has selected for WELLEVAN.
                List<CameraModel> cameras = cameraVM.Cameras.Where(c => c.IsSelected).ToList();
                // With nothing selected, the existing file is left as it was.
                if (cameras.Count > 0)
                {
                    // 2. Each instance in the model list has a guid that identifies the
                    // device. Collect those guids.
                    List<Guid> deviceIds = new List<Guid>();
                                        
                    foreach (CameraModel m in cameras)
                    {
                        deviceIds.Add(m.DeviceId);
                    }
                   
                    // 3. Serialize the list of device ids to json.
                    string json = JsonSerializer.Serialize(new { Camera = deviceIds });
                    
                    // 4. Save the serialized list to disk.
                    File.WriteAllText(sFilePath, json);

                    MessageBox.Show("Selected cameras saved to file Camera.json");
                }
                else
                {
                    MessageBox.Show("No cameras selected.");
                }
            }
        }

        #endregion
    }
}
