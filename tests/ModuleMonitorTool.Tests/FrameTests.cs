using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ModuleMonitorTool.Tests;

public class FrameTests
{
    [Fact]
    public void ReadFramesAskForTheRegistersAndThePdPower()
    {
        // 0x92 is 146, the number of registers read from address 0.
        Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x92, 0xC4, 0x67 }, DataReg.ReadAllRegData());
        byte[] pd = DataReg.ReadPdVol();
        Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 146, 0x00, 0x04 }, pd.Take(6));
        ushort crc16 = DataReg.Crc16Check(pd, 6);
        Assert.Equal(new[] { (byte)(crc16 >> 8), (byte)crc16 }, pd.Skip(6));
    }

    [Fact]
    public void FloatWriteFrameCarriesTheValueHighByteFirstAndEndsAtItsCrc()
    {
        byte[] frame = DataReg.WriteFloatRegData(114, 4, 1.0f);
        Assert.Equal(12, frame.Length);
        // 114 is 0x72 and 0x0004 is the byte count; 1.0f is 3F 80 00 00 high byte first.
        Assert.Equal(new byte[] { 0x01, 0x10, 0x00, 0x72, 0x00, 0x04, 0x3F, 0x80, 0x00, 0x00 }, frame.Take(10));
        ushort crc16 = DataReg.Crc16Check(frame, 10);
        Assert.Equal(new[] { (byte)(crc16 >> 8), (byte)crc16 }, frame.Skip(10));
    }

    [Fact]
    public void StringWriteFramePadsShortTextAndCutsLongText()
    {
        // After the 6-byte header, short text is padded with zeros to the field size.
        Assert.Equal(new byte[] { (byte)'V', (byte)'1', 0, 0, 0, 0 }, DataReg.WriteStringRegData(40, 6, "V1").Skip(6).Take(6));
        byte[] cut = DataReg.WriteStringRegData(24, 8, "ABCDEFGHIJ");
        // 6 header bytes, 8 data bytes and 2 CRC bytes; text past the field size is dropped.
        Assert.Equal(16, cut.Length);
        Assert.Equal("ABCDEFGH", System.Text.Encoding.ASCII.GetString(cut, 6, 8));
    }

    private class TypingBox : TextBox
    {
        /// <summary>
        /// Imitates a keystroke: a KeyPress handler refuses it by setting Handled, otherwise it is
        /// appended.
        /// </summary>
        public bool Type(char key)
        {
            var e = new KeyPressEventArgs(key);
            OnKeyPress(e);
            if (!e.Handled)
                AppendText(key.ToString());
            return !e.Handled;
        }
    }

    [Fact]
    public void NumericBoxTakesOnlyWhatParsesAsANumber()
    {
        var box = new TypingBox();
        NumericTextBoxHelper.EnableNumericInput(box);
        Assert.True(box.Type('-'));
        Assert.True(box.Type('.'));
        Assert.True(box.Type('5'));
        Assert.False(box.Type('a'));
        // A minus sign after digits is refused.
        Assert.False(box.Type('-'));
        Assert.Equal("-.5", box.Text);
    }

    [Fact]
    public void TryGetFailsOnTextThatIsNotItsKindOfNumber()
    {
        Assert.False(NumericTextBoxHelper.TryGetFloat(new TextBox { Text = "" }, out _));
        // A comma is not taken as a decimal separator.
        Assert.False(NumericTextBoxHelper.TryGetFloat(new TextBox { Text = "1,5" }, out _));
        Assert.False(NumericTextBoxHelper.TryGetByte(new TextBox { Text = "256" }, out _));
        Assert.False(NumericTextBoxHelper.TryGetByte(new TextBox { Text = "2.5" }, out _));
    }
}
