/*
 * Holds the model, version and updater file name for one device update.
 */
namespace SelbeRia
{
    public class DeviceUpdate
    {
        public string Model { get; set; }
        public string Version { get; set; }
        public string FileUpdater { get; set; }
    }
}
