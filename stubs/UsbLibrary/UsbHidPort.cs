// STAND-IN: this file replaces the USB HID library UsbLibrary, which can't be had. It is no USB
// driver: it simulates one connected amplifier that answers Connection's reports, so that the
// program's Load, Store, live sync and firmware update can run without the device (see README.md).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UsbLibrary
{
    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    public class DataRecievedEventArgs : EventArgs
    {
        /// <summary>
        /// The input report as it came in: report id, then the 63 report bytes.
        /// </summary>
        public byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// One simulated amplifier. Every request is answered by exactly one input report 4 of 64
    /// bytes (UPDATE_DONE by none), posted to the thread that created the port.
    /// </summary>
    public class UsbHidPort
    {
        /// <summary>
        /// Names the product string the simulated amplifier reports, for example CA4_800D.
        /// </summary>
        public const string ModelVariable = "USB_STANDIN_MODEL";

        private const byte INPUT_REPORT = 0x04;
        private const int REPORT_LENGTH = 64;
        private const int BLOCK_LENGTH = 60;

        private const byte PACKAGE_CMD = 0x11;
        private const byte PACKAGE_DATA = 0x12;
        private const byte PACKAGE_UPDATE = 0x13;

        private const byte CMD_ACCEPT = 0x05;
        private const byte CMD_GET_DATA = 0x12;
        private const byte CMD_GET_VERSION = 0x26;
        private const byte CMD_UPDATE_DONE = 0xF1;

        private const byte VERSION = 10;

        private readonly SynchronizationContext context;
        private readonly Dictionary<byte, byte[]> blocks = new Dictionary<byte, byte[]>();
        private bool present;
        private bool open;

        public int ProductId { get; set; }
        public int VendorId { get; set; }

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;
        public event DataRecievedEventHandler OnDataRecieved;

        public UsbHidPort()
        {
            context = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        public void RegisterHandle(IntPtr handle)
        {
        }

        /// <summary>
        /// Device change messages never come from a simulated amplifier: nothing to parse.
        /// </summary>
        public void ParseMessages(ref System.Windows.Forms.Message m)
        {
        }

        /// <summary>
        /// The first call finds the amplifier and reports its arrival; later calls only reopen it.
        /// </summary>
        public void Open(bool notify)
        {
            open = true;
            if (!present)
            {
                present = true;
                context.Post(_ => OnSpecifiedDeviceArrived?.Invoke(this, EventArgs.Empty), null);
            }
        }

        public void Close()
        {
            open = false;
        }

        public bool Ready()
        {
            return present && open;
        }

        public void GetInfoStrings(ref string manufacturer, ref string product)
        {
            if (!present)
            {
                return;
            }
            manufacturer = "Stand-in amplifier";
            product = Environment.GetEnvironmentVariable(ModelVariable) ?? "CA4_600D";
        }

        /// <summary>
        /// data is the report after its id: package type, then 00 (or the chunk size for an
        /// update), then the payload. sendData receives the report as written.
        /// </summary>
        public void WriteFeatureReport(byte reportId, byte[] data, ref byte[] sendData)
        {
            if (!Ready())
            {
                return;
            }
            sendData[0] = reportId;
            Array.Copy(data, 0, sendData, 1, Math.Min(data.Length, sendData.Length - 1));

            if (data[0] == PACKAGE_CMD)
            {
                byte cmd = data[2];
                byte param = data[3];
                if (cmd == CMD_UPDATE_DONE)
                {
                    return;
                }
                if (cmd == CMD_GET_VERSION)
                {
                    Reply(PACKAGE_CMD, new byte[] { CMD_GET_VERSION, VERSION });
                }
                else if (cmd == CMD_GET_DATA && param != 0)
                {
                    Reply(PACKAGE_DATA, BlockReply(param));
                }
                else
                {
                    Reply(PACKAGE_CMD, new byte[] { CMD_ACCEPT });
                }
            }
            else if (data[0] == PACKAGE_DATA)
            {
                byte[] block = new byte[BLOCK_LENGTH];
                Array.Copy(data, 2, block, 0, Math.Min(data.Length - 2, BLOCK_LENGTH));
                blocks[block[0]] = block;
                Reply(PACKAGE_CMD, new byte[] { CMD_ACCEPT });
            }
            else if (data[0] == PACKAGE_UPDATE)
            {
                Reply(PACKAGE_CMD, new byte[] { CMD_ACCEPT });
            }
        }

        /// <summary>
        /// A data reply starts 00 before the block; a block never received is zeros with its type.
        /// </summary>
        private byte[] BlockReply(byte type)
        {
            byte[] reply = new byte[1 + BLOCK_LENGTH];
            byte[] block;
            if (blocks.TryGetValue(type, out block))
            {
                Array.Copy(block, 0, reply, 1, BLOCK_LENGTH);
            }
            reply[1] = type;
            return reply;
        }

        private void Reply(byte packageType, byte[] payload)
        {
            byte[] report = new byte[REPORT_LENGTH];
            report[0] = INPUT_REPORT;
            report[1] = packageType;
            Array.Copy(payload, 0, report, 3, payload.Length);
            context.Post(_ => OnDataRecieved?.Invoke(this, new DataRecievedEventArgs(report)), null);
        }
    }
}
