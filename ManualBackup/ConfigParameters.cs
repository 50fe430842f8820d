/*
 * Holds the settings that Program reads from the JSON config file. Every value is a string, and
 * each property must match its JSON key exactly because the default deserializer is
 * case-sensitive.
 */
namespace ManualBackup
{
    public class ConfigParameters
    {
        public string ServerAddress { get; set; }
        public string Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string SourceName { get; set; }
        public string TargetDirectory { get; set; }
        public string ExportFormat { get; set; }
        public string Date { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string ServerDirectory { get; set; }
        public string ClientDirectory { get; set; }
    }
}
