/*
 * Encodes and decodes the monitor wire frame: a two-byte total length, a one-byte message ID, a
 * four-byte message number and an optional payload, seven header bytes in all. Serialize builds
 * one frame from the properties, and the static Deserialize reads one frame back from a byte range
 * and reports where the next frame starts. The formatter adapts that reader to the loop
 * SocketClient runs over its receive buffer. It turns an incomplete frame into a request to keep
 * the unread bytes and wait for more.
 */
using System;
using Mirorel.Enterprise;

namespace Mirorel.Net
{
    public class MonitorTransportProtocol
    {
        public const byte MSG_REGISTER = 1;
        public const byte MSG_REGISTER_REPLY = 2;
        public const byte MSG_CTRL = 3;
        public const byte MSG_CTRL_REPLY = 4;
        public const byte MSG_REPORT = 5;

        /// <summary>
        /// These names reuse the MSG_ values, so a frame built with either name carries the same ID
        /// byte.
        /// </summary>
        public const byte REGISTER_REQ = MSG_REGISTER;
        public const byte REGISTER_RESP = MSG_REGISTER_REPLY;
        public const byte MONITOR_REQ = MSG_CTRL;
        public const byte MONITOR_REPLY = MSG_CTRL_REPLY;
        public const byte MONITOR_REPORT = MSG_REPORT;
        public const byte CONTROLLER_REQ = 6;
        public const byte CONTROLLER_REPLY = 7;
        public const byte CONTROLLER_REPORT_STATUS = 8;

        public const byte DATA_ERROR = 0;
        public const byte DATA_CONNECT = 1;
        public const byte DATA_SESSION_BEGIN = 2;
        public const byte DATA_RECEIVE = 3;
        public const byte DATA_SEND = 4;
        public const byte DATA_SESSION_END = 5;
        public const byte DATA_DISCONNECT = 6;

        public ushort Length
        {
            get;
            set;
        }

        public byte MsgId
        {
            get;
            set;
        }

        public uint MsgNo
        {
            get;
            set;
        }

        public byte[] Data
        {
            get;
            set;
        }

        public byte[] Serialize()
        {
            int dataLen = (Data == null || Data.Length == 0) ? 0 : Data.Length;
            // Length counts the whole frame, header included: a 3-byte payload gives 3 + 7 = 10,
            // and a null or empty payload gives 7.
            this.Length = (ushort)(dataLen + 7);

            byte[] result = new byte[dataLen + 7];

            byte[] lenData = HelperRoutines.UShort2ByteArray(this.Length);

            int offset = 0;
            Array.Copy(lenData, 0, result, offset, 2);
            offset += 2;

            result[offset] = this.MsgId;
            offset += 1;

            Array.Copy(HelperRoutines.UInt2ByteArray(this.MsgNo, true), 0, result, offset, 4);
            offset += 4;

            if (dataLen > 0)
            {
                Array.Copy(this.Data, 0, result, offset, dataLen);
            }

            return result;
        }

        public static MonitorTransportProtocol Deserialize(byte[] data, int offset, int size, out int nextIndex)
        {
            nextIndex = offset;

            // Nothing is consumed in these cases: nextIndex stays at offset when the claimed range
            // runs past the array or holds fewer than seven bytes.
            if (data.Length < offset + size) { return null; }

            if (size < 7) { return null; }

            MonitorTransportProtocol result = new MonitorTransportProtocol();

            int innerOffset = offset;

            result.Length = (ushort)HelperRoutines.ByteArray2Short(data, innerOffset, true);

            // A length below seven cannot cover the header, so nextIndex moves one byte past
            // offset. A length above size means the frame has not fully arrived, so nextIndex
            // stays at offset.
            if (result.Length < 7)
            {
                result = null;
                nextIndex = offset + 1;
                return null;
            }
            else if (result.Length > size)
            {
                result = null;
                nextIndex = offset;
                return null;
            }

            innerOffset += 2;
            result.MsgId = data[innerOffset];
            innerOffset += 1;

            result.MsgNo = HelperRoutines.ByteArray2UInt(data, innerOffset, true);
            innerOffset += 4;

            // For a length of 10 the payload is 10 - 7 = 3 bytes, copied from offset + 7, which
            // leaves nextIndex at offset + 10.
            if (result.Length > 7)
            {
                result.Data = new byte[result.Length - 7];
                Array.Copy(data, innerOffset, result.Data, 0, result.Data.Length);
                innerOffset += result.Data.Length;
            }

            nextIndex = innerOffset;

            return result;
        }
    }

    public class MonitorTransportProtocolFormater : IMessageFormatter
    {
        public object Deserialize(FormatArgs args)
        {
            if (args == null ||
                args.Data == null ||
                args.Data.Length == 0 ||
                args.Available == 0)
            { return null; }

            int nextIndex = -1;

            MonitorTransportProtocol result = MonitorTransportProtocol.Deserialize(args.Data, args.Offset, args.Available, out nextIndex);

            // A null result is treated as an incomplete frame: Continue asks the caller to keep
            // the unread bytes, and NextPackageOffset points back at their start.
            if (result == null)
            {
                args.Continue = true;
                args.NextPackageOffset = args.Offset;
                return null;
            }

            args.Message = result;

            // Continue is true only when bytes remain after this frame. With Available 20 and a
            // 12-byte frame, 20 > 12 keeps the loop going, while a single exact 12-byte frame sets
            // it false.
            args.Continue = args.Available > (nextIndex - args.Offset);

            args.NextPackageOffset = nextIndex;

            return result;
        }
    }
}
