// Stand-in for the laser module (TEC, LD, PD), which is not here: a register memory of
// DeviceAddress.DATA_TOTAL_LEN bytes, all zero at start, that answers the read (0x03) and write
// (0x10) frames of DataReg for board address 0x01 on the serial port named on its command line.
// A frame with a wrong CRC, another function or an address range past the memory gets no reply.
using System;
using System.IO.Ports;

namespace ModuleMonitorTool;

internal static class ModuleSimulator
{
    private static readonly byte[] memory = new byte[DeviceAddress.DATA_TOTAL_LEN];

    private static void Main(string[] args)
    {
        using var port = new SerialPort(args[0]);
        port.Open();
        while (true)
        {
            if (port.ReadByte() != 0x01)
                continue;
            byte function = (byte)port.ReadByte();
            if (function != 0x03 && function != 0x10)
                continue;
            byte[] head = { 0x01, function, 0, 0, 0, 0 };
            Read(port, head, 2, 4);
            int address = (head[2] << 8) | head[3];
            int count = (head[4] << 8) | head[5];
            if (address + count > memory.Length)
                continue;
            byte[] frame = new byte[6 + (function == 0x10 ? count : 0) + 2];
            Array.Copy(head, frame, 6);
            Read(port, frame, 6, frame.Length - 6);
            ushort crc16 = DataReg.Crc16Check(frame, frame.Length - 2);
            if (frame[frame.Length - 2] != (byte)(crc16 >> 8) || frame[frame.Length - 1] != (byte)crc16)
                continue;

            byte[] reply;
            if (function == 0x03)
            {
                reply = new byte[3 + count + 2];
                reply[2] = (byte)count;
                Array.Copy(memory, address, reply, 3, count);
            }
            else
            {
                Array.Copy(frame, 6, memory, address, count);
                reply = new byte[8];
                Array.Copy(frame, reply, 6);
            }
            reply[0] = 0x01;
            reply[1] = function;
            crc16 = DataReg.Crc16Check(reply, reply.Length - 2);
            reply[reply.Length - 2] = (byte)(crc16 >> 8);
            reply[reply.Length - 1] = (byte)crc16;
            port.Write(reply, 0, reply.Length);
        }
    }

    private static void Read(SerialPort port, byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            int read = port.Read(buffer, offset, count);
            offset += read;
            count -= read;
        }
    }
}
