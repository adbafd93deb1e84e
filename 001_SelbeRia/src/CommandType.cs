namespace SelbeRia
{
    /// <summary>
    /// Codes are set explicitly, so reordering members leaves their values unchanged.
    /// </summary>
    public enum CommandType
    {
        CMD_NULL = 0x00,
        CMD_ACCEPT = 0x01,
        CMD_MUTE = 0x02,
        CMD_UNMUTE = 0x03,
        CMD_GET_DATA = 0x04,
        CMD_GET_VERSION = 0X05,
        CMD_STORE_DATA = 0X06,
        CMD_UPDATE_MODE = 0X07,
        CMD_UPDATE_DONE = 0x08,
    }
    public enum PackageType
    {
        USB_NULL = 0,
        USB_CMD = 1,
        USB_DATA = 2,
        USB_UDATE = 3,
        USB_VERSION = 4
    }
    public enum ModeUSB
    {
        /// <summary>
        /// Following members take 1, 2 and 3 implicitly; inserting one renumbers the rest.
        /// </summary>
        ModeUSB_OFF = 0,
        ModeUSB_Data,
        ModeUSB_Update,
        ModeUSB_UpdateError
    }  

    public enum InputSourceType
    {
        ANALOG = 0,
        PINKNOISE
    }
}
