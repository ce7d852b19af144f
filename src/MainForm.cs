using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace ModuleMonitorTool;

/// <summary>
/// 主窗口：串口连接、读取模块寄存器、写入参数
/// </summary>
public class MainForm : Form
{
    /// <summary>
    /// A read that waits more than 1 s throws TimeoutException, which Communicate shows in the
    /// status bar instead of hanging the window.
    /// </summary>
    private readonly SerialPort serialPort = new SerialPort { ReadTimeout = 1000 };
    private readonly ComboBox portBox = new ComboBox { Name = "portBox", Width = 200 };
    private readonly Button openButton = new Button { Name = "openButton", Text = "打开串口", AutoSize = true };
    private readonly Button readButton = new Button { Name = "readButton", Text = "读取", AutoSize = true };
    private readonly Label statusLabel = new Label { Name = "statusLabel", Dock = DockStyle.Bottom, Height = 24 };
    /// <summary>
    /// One entry per DeviceAddress pair, in table order; an entry's index is also its table row.
    /// </summary>
    private readonly List<(string Name, ushort Address, ushort Size, TextBox Box)> rows = new();

    public MainForm()
    {
        Text = "模块监控工具";
        Width = 560;
        Height = 720;
        portBox.Items.AddRange(SerialPort.GetPortNames());
        openButton.Click += OpenButton_Click;
        readButton.Click += ReadButton_Click;
        Disposed += (sender, e) => serialPort.Dispose();

        var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        top.Controls.AddRange(new Control[] { portBox, openButton, readButton });
        var table = new TableLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, ColumnCount = 3 };

        // DeviceAddress 中每个 X_ADDRESS 与 X_SIZE 组成一行：1 字节为整数，4 字节为浮点，其余为文本
        foreach (FieldInfo addressField in typeof(DeviceAddress).GetFields())
        {
            // A field not ending in _ADDRESS keeps its full name, so its _SIZE lookup fails or the
            // check below skips it.
            string name = addressField.Name.Replace("_ADDRESS", "");
            FieldInfo? sizeField = typeof(DeviceAddress).GetField(name + "_SIZE");
            if (!addressField.Name.EndsWith("_ADDRESS") || sizeField == null)
                continue;
            // The unboxing casts need both fields to be declared ushort; any other type throws
            // here.
            var row = (Name: name, Address: (ushort)addressField.GetValue(null)!, Size: (ushort)sizeField.GetValue(null)!,
                       Box: new TextBox { Name = name, Width = 220 });
            if (row.Size == 1 || row.Size == 4)
                NumericTextBoxHelper.EnableNumericInput(row.Box);
            var writeButton = new Button { Name = name + "_WRITE", Text = "写入", AutoSize = true };
            // Each pass has its own row variable, so every button writes only its own row.
            writeButton.Click += (sender, e) => WriteRow(row);
            // rows.Count is still this row's index here, so rows.Add must stay after the three Add
            // calls.
            table.Controls.Add(new Label { Text = name, AutoSize = true, Anchor = AnchorStyles.Left }, 0, rows.Count);
            table.Controls.Add(row.Box, 1, rows.Count);
            table.Controls.Add(writeButton, 2, rows.Count);
            rows.Add(row);
        }
        // The table goes in first so it is docked last and fills only what the top panel and
        // status bar leave.
        Controls.AddRange(new Control[] { table, top, statusLabel });
    }

    private void OpenButton_Click(object? sender, EventArgs e)
    {
        try
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();
                statusLabel.Text = "串口已关闭";
            }
            else
            {
                serialPort.PortName = portBox.Text;
                serialPort.Open();
                statusLabel.Text = "串口已打开：" + portBox.Text;
            }
        }
        catch (Exception ex)
        {
            statusLabel.Text = "串口打开失败：" + ex.Message;
        }
        // Follows the real port state, so after a failed open the button still offers to open.
        openButton.Text = serialPort.IsOpen ? "关闭串口" : "打开串口";
    }

    /// <summary>
    /// 读取全部寄存器（0..145）与 PD 功率（146..149），两帧都校验通过后才刷新文本框
    /// </summary>
    private void ReadButton_Click(object? sender, EventArgs e)
    {
        Communicate(() =>
        {
            // A read reply is address, function and byte count, then the data, then 2 CRC bytes;
            // for 146 data bytes it is 151.
            byte[] all = Query(DataReg.ReadAllRegData(), 3 + DataReg.DATA_TOTAL_LEN + 2);
            // Both replies are fetched before any box changes, so a timeout or CRC error on either
            // leaves every box as it was.
            byte[] pd = Query(DataReg.ReadPdVol(), 3 + DataReg.PD_VOL_ADC_VALUE_SIZE + 2);
            byte[] memory = new byte[DataReg.DATA_SAVE_TOTAL_BYTE_LEN];
            Array.Copy(all, 3, memory, 0, DataReg.DATA_TOTAL_LEN);
            // The PD bytes go at their own address, so the loop below reads every row from one
            // buffer.
            Array.Copy(pd, 3, memory, DataReg.PD_VOL_ADC_VALUE_ADDRESS, DataReg.PD_VOL_ADC_VALUE_SIZE);
            foreach (var row in rows)
            {
                // A row that reaches past the buffer is skipped and keeps its old text.
                if (row.Address + row.Size > memory.Length)
                    continue;
                if (row.Size == 1)
                    row.Box.Text = memory[row.Address].ToString();
                else if (row.Size == 4)
                {
                    // 高字节在前，与 WriteFloatRegData 相同
                    byte[] data = new byte[4];
                    Array.Copy(memory, row.Address, data, 0, 4);
                    // The float comes high byte first, so 1.0 arrives as 3F 80 00 00 and is
                    // reversed on little-endian hosts.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(data);
                    NumericTextBoxHelper.SetNumericText(row.Box, BitConverter.ToSingle(data, 0), 4);
                }
                else
                    row.Box.Text = Encoding.ASCII.GetString(memory, row.Address, row.Size).Split('\0')[0];
            }
            return "读取成功";
        });
    }

    private void WriteRow((string Name, ushort Address, ushort Size, TextBox Box) row)
    {
        byte[] frame;
        // Input is checked before Communicate, so an invalid value sends no frame.
        if (row.Size == 4)
        {
            if (!NumericTextBoxHelper.TryGetFloat(row.Box, out float value))
            {
                statusLabel.Text = row.Name + " 数值无效";
                return;
            }
            frame = DataReg.WriteFloatRegData(row.Address, row.Size, value);
        }
        else if (row.Size == 1)
        {
            if (!NumericTextBoxHelper.TryGetByte(row.Box, out byte value))
            {
                statusLabel.Text = row.Name + " 数值无效（0~255）";
                return;
            }
            frame = DataReg.WriteSingleRegData(row.Address, 1, new[] { value });
        }
        else
            frame = DataReg.WriteStringRegData(row.Address, row.Size, row.Box.Text);
        Communicate(() =>
        {
            // The write reply is 8 bytes: address, function, start and count echoed, then the CRC.
            Query(frame, 8);
            return row.Name + " 写入成功";
        });
    }

    /// <summary>
    /// 串口未打开、超时或校验错误时在状态栏提示
    /// </summary>
    private void Communicate(Func<string> action)
    {
        // Checked first so no frame is sent and no box changes while closed.
        if (!serialPort.IsOpen)
        {
            statusLabel.Text = "串口未打开";
            return;
        }
        try
        {
            statusLabel.Text = action();
        }
        catch (Exception ex) when (ex is TimeoutException || ex is IOException)
        {
            statusLabel.Text = "通讯失败：" + ex.Message;
        }
    }

    /// <summary>
    /// 发送一帧，读取 replyLength 字节应答并校验 CRC（高字节在前，与请求帧相同）
    /// </summary>
    private byte[] Query(byte[] request, int replyLength)
    {
        // Drops bytes still waiting from an earlier exchange so they are not taken as this reply.
        serialPort.DiscardInBuffer();
        serialPort.Write(request, 0, request.Length);
        byte[] reply = new byte[replyLength];
        // Read may return fewer bytes than asked; the timeout applies to each Read, not to the
        // whole reply.
        for (int count = 0; count < replyLength;)
            count += serialPort.Read(reply, count, replyLength - count);
        ushort crc16 = DataReg.Crc16Check(reply, replyLength - 2);
        // The CRC covers every byte but the last two and is sent high byte first.
        if (reply[replyLength - 2] != (byte)((crc16 >> 8) & 0xff) || reply[replyLength - 1] != (byte)(crc16 & 0xff))
            throw new IOException("应答 CRC 校验错误");
        return reply;
    }
}
