using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModuleMonitorTool.Tests;

/// <summary>
/// What a user does through the main window, against the stand-in module on MODULE_PORT (stubs/virtual-module.sh).
/// </summary>
public sealed class MainFormTests : IDisposable
{
    private readonly MainForm form = new MainForm();

    /// <summary>
    /// PerformClick raises Click only on a visible, enabled button, so the form must be shown.
    /// </summary>
    public MainFormTests() => form.Show();

    public void Dispose() => form.Dispose();

    /// <summary>
    /// Single also checks that each name is used by exactly one control.
    /// </summary>
    private T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    private string Status => Find<Label>("statusLabel").Text;

    private void Open(string port)
    {
        Find<ComboBox>("portBox").Text = port;
        Find<Button>("openButton").PerformClick();
    }

    private void Write(string name, string text)
    {
        Find<TextBox>(name).Text = text;
        Find<Button>(name + "_WRITE").PerformClick();
    }

    private string ReadBack(string name)
    {
        // Cleared first so text left from the write cannot pass for a successful read.
        Find<TextBox>(name).Text = "";
        Find<Button>("readButton").PerformClick();
        return Find<TextBox>(name).Text;
    }

    [Fact]
    public void StartShowsARowForEachDeviceAddressField()
    {
        var names = typeof(DeviceAddress).GetFields().Select(f => f.Name)
            .Where(n => n.EndsWith("_SIZE")).Select(n => n.Substring(0, n.Length - "_SIZE".Length)).ToList();
        // Every _SIZE field has a matching _ADDRESS field, giving 37 rows.
        Assert.Equal(37, names.Count);
        foreach (string name in names)
        {
            Find<TextBox>(name);
            Find<Button>(name + "_WRITE");
        }
    }

    [Fact]
    public void ConnectOpensTheModulePortAndReportsAPortThatCannotOpen()
    {
        Find<Button>("readButton").PerformClick();
        Assert.Equal("串口未打开", Status);
        Open("/dev/no-such-port");
        Assert.StartsWith("串口打开失败", Status);
        Assert.Equal("打开串口", Find<Button>("openButton").Text);

        Open(Environment.GetEnvironmentVariable("MODULE_PORT"));
        Assert.Equal("关闭串口", Find<Button>("openButton").Text);
        Find<Button>("openButton").PerformClick();
        Assert.Equal("打开串口", Find<Button>("openButton").Text);
    }

    [Fact]
    public void WrittenFloatTextAndByteComeBackThroughRead()
    {
        Open(Environment.GetEnvironmentVariable("MODULE_PORT"));
        Write("DAC_TEC_TEMP", "25.5");
        Assert.Equal("DAC_TEC_TEMP 写入成功", Status);
        Write("DEVICE_MODEL", "LM-1550");
        Write("TEC_ENABLE", "1");
        // Floats are shown with four decimals.
        Assert.Equal("25.5000", ReadBack("DAC_TEC_TEMP"));
        Assert.Equal("读取成功", Status);
        Assert.Equal("LM-1550", ReadBack("DEVICE_MODEL"));
        Assert.Equal("1", ReadBack("TEC_ENABLE"));
    }

    [Fact]
    public void PdPowerIsReadByItsOwnFrame()
    {
        Open(Environment.GetEnvironmentVariable("MODULE_PORT"));
        // The PD value is written like any float row but comes back only through the separate PD
        // read frame.
        Write("ADC_PD_POWER", "-1.25");
        Assert.Equal("-1.2500", ReadBack("ADC_PD_POWER"));
    }

    [Fact]
    public void InvalidValuesAreRefusedAndNothingIsWritten()
    {
        Open(Environment.GetEnvironmentVariable("MODULE_PORT"));
        Write("RUN_MODE", "7");
        Write("DAC_LD_CURRENT", "3");
        // An empty float box and a byte of 256 must be refused without overwriting the 3 and 7
        // written before.
        Write("DAC_LD_CURRENT", "");
        Assert.Equal("DAC_LD_CURRENT 数值无效", Status);
        Write("RUN_MODE", "256");
        Assert.StartsWith("RUN_MODE 数值无效", Status);
        Assert.Equal("3.0000", ReadBack("DAC_LD_CURRENT"));
        Assert.Equal("7", ReadBack("RUN_MODE"));
    }
}
