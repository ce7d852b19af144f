/*
 * Defines the byte layout of the module's parameter and measurement area and builds the request
 * frames the tool sends over the serial line to read or write it. Each builder returns a complete
 * frame: device address 0x01, a function byte (0x03 to read, 0x10 to write), a big-endian 16-bit
 * start offset, a big-endian 16-bit length, any data bytes, then the Modbus CRC-16 in
 * low-byte-first order. The float and string writers only turn their value into a fixed-size byte
 * block and pass it to WriteSingleRegData. WriteSingleRegData lays out the frame and calls
 * Crc16Check last, over every byte written before the checksum. Nothing here opens a port or keeps
 * state.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

namespace ModuleMonitorTool
{
    /// <summary>
    /// 数据寄存器定义与操作
    /// </summary>
    public static class DataReg
    {
        #region RAM
        public const int DATA_SAVE_START_ADDRESS = 0;//数据保存起始地址
        
        /// <summary>
        /// Each field starts where the previous one ends (address plus size), e.g. 24 + 8 = 32 for
        /// the production date, so changing one size means shifting every later address and both
        /// totals.
        /// </summary>
        public const int DEVICE_MODEL_FLASH_ADDRESS = 0;//设备型号定义地址
        public const int DEVICE_MODEL_SIZE = 24;
        public const int DEVICE_ID_FLASH_ADDRESS = 24;//设备ID定义地址
        public const int DEVICE_ID_SIZE = 8;
        public const int DEVICE_PRODUCE_DATA_FLASH_ADDRESS = 32;//设备生产日期起始地址
        public const int DEVICE_PRODUCE_DATA_SIZE = 8;
        public const int DEVICE_BIN_VERSION_FLASH_ADDRESS = 40;//应用程序版本地址
        public const int DEVICE_BIN_VERSION_SIZE = 6;
        public const int TEC_OFFSET_FLASH_ADDRESS = 46;//TEC温度offset地址
        public const int TEC_OFFSET_SIZE = 4;
        public const int TEC_PARA_A1_FLASH_ADDRESS = 50;//TEC参考电阻系数A1
        public const int TEC_PARA_A1_SIZE = 4;
        public const int TEC_PARA_A2_FLASH_ADDRESS = 54;//TEC参考电阻系数A2
        public const int TEC_PARA_A2_SIZE = 4;
        public const int TEC_PARA_B1_FLASH_ADDRESS = 58;//TEC参考电阻系数B1
        public const int TEC_PARA_B1_SIZE = 4;
        public const int TEC_PARA_B2_FLASH_ADDRESS = 62;//TEC参考电阻系数B2
        public const int TEC_PARA_B2_SIZE = 4;
        public const int TEC_PARA_C1_FLASH_ADDRESS = 66;//TEC参考电阻系数C1
        public const int TEC_PARA_C1_SIZE = 4;
        public const int TEC_PARA_C2_FLASH_ADDRESS = 70;//TEC参考电阻系数C2
        public const int TEC_PARA_C2_SIZE = 4;
        public const int TEC_PARA_D1_FLASH_ADDRESS = 74;//TEC参考电阻系数D1
        public const int TEC_PARA_D1_SIZE = 4;
        public const int TEC_PARA_D2_FLASH_ADDRESS = 78;//TEC参考电阻系数D2
        public const int TEC_PARA_D2_SIZE = 4;
        public const int LD_PARA_A1_FLASH_ADDRESS = 82;//LD温度校准系数A1
        public const int LD_PARA_A1_SIZE = 4;
        public const int LD_PARA_A2_FLASH_ADDRESS = 86;//LD温度校准系数A2
        public const int LD_PARA_A2_SIZE = 4;
        public const int PD_PARA_K_FLASH_ADDRESS = 90;//PD校准系数K
        public const int PD_PARA_K_SIZE = 4;
        public const int PD_PARA_B_FLASH_ADDRESS = 94;//PD校准系数b
        public const int PD_PARA_B_SIZE = 4;
        public const int LD_PARA_C1_FLASH_ADDRESS = 98;//LD电流校准系数C1
        public const int LD_PARA_C1_SIZE = 4;
        public const int LD_PARA_C2_FLASH_ADDRESS = 102;//LD电流校准系数C2
        public const int LD_PARA_C2_SIZE = 4;
        public const int LD_PARA_D1_FLASH_ADDRESS = 106;//LD电流校准数D1
        public const int LD_PARA_D1_SIZE = 4;
        public const int LD_PARA_D2_FLASH_ADDRESS = 110;//LD电流校准系数D2
        public const int LD_PARA_D2_SIZE = 4;

        /// <summary>
        /// DAC:ADC十进制数据存储
        /// </summary>
        public const int TEC_TEMP_DAC_VALUE_ADDRESS = 114;//TEC温度设置  
        public const int TEC_TEMP_DAC_VALUE_SIZE = 4;
        public const int LD_CUR_DAC_VALUE_ADDRESS = 118;//LD电流设置
        public const int LD_CUR_DAC_VALUE_SIZE = 4;
        public const int BOARD_TEMPERATURE_ADDRESS = 122;//模块板卡温度
        public const int BOARD_TEMPERATURE_SIZE = 4;

        public const int TEC_TEMP_ADC_VALUE_ADDRESS = 126;//TEC温度回读
        public const int TEC_TEMP_ADC_VALUE_SIZE = 4;
        public const int LD_CUR_ADC_VALUE_ADDRESS = 130;//LD电流回读
        public const int LD_CUR_ADC_VALUE_SIZE = 4;
        public const int TEC_VOL_ADC_VALUE_ADDRESS = 134;//TEC电压回读
        public const int TEC_VOL_ADC_VALUE_SIZE = 4;
        public const int TEC_CUR_ADC_VALUE_ADDRESS = 138;//TEC电流回读
        public const int TEC_CUR_ADC_VALUE_SIZE = 4;

        /// <summary>
        /// The mode, phase and two enable fields are one byte each, at offsets 142 to 145.
        /// </summary>
        public const int RUN_MODE_ADDRESS = 142;//功率模式
        public const int RUN_MODE_SIZE = 1;
        public const int RUN_PHASE_ADDRESS = 143;//采样相位
        public const int RUN_PHASE_SIZE = 1;
        public const int TEC_ENABLE_ADDRESS = 144;//TEC开关
        public const int TEC_ENABLE_SIZE = 1;
        public const int LD_ENABLE_ADDRESS = 145;//LD开关
        public const int LD_ENABLE_SIZE = 1;

        /// <summary>
        /// The PD readback lies past DATA_TOTAL_LEN, so ReadAllRegData does not cover it and
        /// ReadPdVol fetches it on its own.
        /// </summary>
        public const int PD_VOL_ADC_VALUE_ADDRESS = 146;//PD功率回读值
        public const int PD_VOL_ADC_VALUE_SIZE = 4;

        /// <summary>
        /// Equals PD_VOL_ADC_VALUE_ADDRESS + PD_VOL_ADC_VALUE_SIZE, the end of the last field.
        /// </summary>
        public const int DATA_SAVE_TOTAL_BYTE_LEN = 150;//数据保存总长度=146+4=150个字节   
        /// <summary>
        /// Length requested by ReadAllRegData: offsets 0 to 145, stopping just before the PD
        /// readback.
        /// </summary>
        public const int DATA_TOTAL_LEN = 146;//数据总长度=146字节
        #endregion
        #region 数据
        /// <summary>
        /// 读取所有寄存器数据
        /// </summary>
        /// <returns></returns>
        public static byte[] ReadAllRegData()
        {
            // Fixed 8-byte request: six header bytes plus two CRC bytes; for a length of 146 the
            // length field becomes 0x00 0x92.
            byte[] sendData = new byte[8];
            int dataIndex = 0;
            sendData[dataIndex++] = 0x01;
            sendData[dataIndex++] = 0x03;
            sendData[dataIndex++] = 0x00;
            sendData[dataIndex++] = 0x00;
            int bufferLength = DATA_TOTAL_LEN;
            sendData[dataIndex++] = (byte)((bufferLength >> 8) & 0xff);
            sendData[dataIndex++] = (byte)((bufferLength) & 0xff);
            // dataIndex is 6 here, so the checksum covers only the header.
            ushort crc16 = Crc16Check(sendData, dataIndex);
            // Crc16Check has already swapped its bytes, so writing its high byte first puts the
            // raw CRC's low byte first on the wire.
            sendData[dataIndex++] = (byte)((crc16 >> 8) & 0xff);
            sendData[dataIndex++] = (byte)((crc16) & 0xff);
            return sendData;

        }
        /// <summary>
        /// 读取PD功率回读值
        /// </summary>
        /// <returns></returns>
        public static byte[] ReadPdVol()
        {
            byte[] sendData = new byte[8];
            int dataIndex = 0;
            sendData[dataIndex++] = 0x01;
            sendData[dataIndex++] = 0x03;
            sendData[dataIndex++] = 0x00;
            // The offset 146 goes only into the low byte with a zero high byte; as a constant it
            // must stay within 0 to 255 or this assignment no longer compiles.
            sendData[dataIndex++] = PD_VOL_ADC_VALUE_ADDRESS;
            int bufferLength = PD_VOL_ADC_VALUE_SIZE;
            sendData[dataIndex++] = (byte)((bufferLength >> 8) & 0xff);
            sendData[dataIndex++] = (byte)((bufferLength) & 0xff);
            ushort crc16 = Crc16Check(sendData, dataIndex);
            sendData[dataIndex++] = (byte)((crc16 >> 8) & 0xff);
            sendData[dataIndex++] = (byte)((crc16) & 0xff);
            return sendData;

        }
        /// <summary>
        /// 单个寄存器数据写指令
        /// </summary>
        /// <param name="address"></param>
        /// <param name="registerCount"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] WriteSingleRegData(ushort address, ushort registerCount, byte[] data)
        {
            // Frame size is 6 header bytes + registerCount data bytes + 2 CRC bytes, so
            // registerCount counts bytes here, e.g. 4 for a float gives a 12-byte frame.
            int dataLength = 8 + registerCount;
            byte[] payload = new byte[dataLength];
            // Copying into a larger zero-filled buffer lets data be shorter than registerCount
            // (the missing bytes go out as 0); data longer than 8 + registerCount makes Array.Copy
            // throw.
            Array.Copy(data, 0, payload, 0, data.Length);

            byte[] sendData = new byte[dataLength];
            int dataIndex = 0;
            sendData[dataIndex++] = 0x01;//板卡地址
            sendData[dataIndex++] = 0x10;//功能码
            sendData[dataIndex++] = (byte)((address >> 8) & 0xff);//高位地址
            sendData[dataIndex++] = (byte)((address) & 0xff);//低位地址

            sendData[dataIndex++] = (byte)((registerCount >> 8) & 0xff);//寄存器个数高位
            sendData[dataIndex++] = (byte)((registerCount) & 0xff);//寄存器个数低位

            // Only the first registerCount bytes are sent; any further bytes of data are dropped.
            for (int i = 0; i < registerCount; i++)
                sendData[dataIndex++] = payload[i];

            // The CRC covers header and data (dataIndex = 6 + registerCount) and is appended after
            // them.
            ushort crc16 = Crc16Check(sendData, dataIndex);
            sendData[dataIndex++] = (byte)((crc16 >> 8) & 0xff);
            sendData[dataIndex++] = (byte)((crc16) & 0xff);
            return sendData;
        }
        /// <summary>
        /// 写浮点寄存器数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="dataLen"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] WriteFloatRegData(ushort address, ushort dataLen, float value)
        {
            // BitConverter yields the host's byte order; reversing on little-endian hosts sends
            // IEEE-754 big-endian, e.g. 1.0f becomes 3F 80 00 00.
            byte[] data = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);
            return WriteSingleRegData(address, dataLen, data);
        }
        /// <summary>
        /// 字符串转换为数据写指令
        /// </summary>
        /// <param name="address"></param>
        /// <param name="dataLen"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] WriteStringRegData(ushort address, ushort dataLen, string value)
        {
            // ASCII encoding turns characters outside 0 to 127 into '?'.
            byte[] data = Encoding.ASCII.GetBytes(value);
            // The block is forced to exactly dataLen bytes: longer text is cut, shorter text is
            // padded with zero bytes, e.g. "AB" with dataLen 8 becomes 41 42 00 00 00 00 00 00.
            if (data.Length > dataLen)
            {
                Array.Resize(ref data, dataLen);
            }
            else if (data.Length < dataLen)
            {
                byte[] paddedArray = new byte[dataLen];
                Array.Copy(data, 0, paddedArray, 0, data.Length);
                data = paddedArray;
            }
            return WriteSingleRegData(address, dataLen, data);
        }
        #endregion

        /// <summary>
        /// 计算多项式CRC16
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static ushort Crc16Check(byte[] data, int length)
        {
            //0xA001 (x16 + x15 + x2 + x0)
            int i, j;
            // Modbus CRC-16: starts at 0xFFFF and takes each byte least-significant bit first;
            // only the first length bytes are included, so callers pass the index just before the
            // checksum.
            ushort crc = 0xFFFF;
            for (i = 0; i < length; i++)
            {
                crc = (ushort)(crc ^ data[i]);
                for (j = 0; j < 8; j++)
                {
                    // When the bit shifted out is 1 the polynomial is folded in after the shift;
                    // otherwise it is a plain shift.
                    if ((crc & 1) == 1)
                    {
                        crc = (ushort)(crc >> 1);
                        crc = (ushort)(crc ^ 0xA001);
                    }
                    else
                    {
                        crc = (ushort)(crc >> 1);
                    }
                }
            }
            // Swaps the two bytes of the result, e.g. the check value 0x4B37 for ASCII "123456789"
            // is returned as 0x374B, so callers writing high byte then low byte emit 0x37 then
            // 0x4B.
            return (ushort)((crc >> 8) | ((crc) << 8));
        }
    }
}
