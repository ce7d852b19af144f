using System.Globalization;
using System.Windows.Forms;

namespace ModuleMonitorTool;

/// <summary>
/// 数值输入辅助类（解决文本框无法输入小数点和负号）
/// </summary>
internal static class NumericTextBoxHelper
{
    /// <summary>
    /// 为文本框启用数值输入（支持小数点和负号）
    /// </summary>
    /// <param name="textBox">目标文本框</param>
    public static void EnableNumericInput(TextBox textBox)
    {
        // Each call adds another handler, so enabling the same box twice runs the check twice.
        // Only keystrokes are checked; text assigned in code never passes through here.
        textBox.KeyPress += NumericTextBox_KeyPress;
    }

    /// <summary>
    /// 数值文本框按键处理：允许输入数字、小数点、负号
    /// </summary>
    private static void NumericTextBox_KeyPress(object? sender, KeyPressEventArgs e)
    {
        // 允许控制键（退格、删除等）
        if (char.IsControl(e.KeyChar))
            return;

        // 获取当前文本框
        if (sender is not TextBox textBox)
            return;

        // 构建预期的输入后文本（处理光标位置）
        string currentText = textBox.Text;
        int selectionStart = textBox.SelectionStart;
        // The typed character replaces any selection, so the check runs on the text as it would
        // read after the key.
        int selectionLength = textBox.SelectionLength;

        // 移除选中的文本，插入新字符
        string newText = currentText.Remove(selectionStart, selectionLength)
                                    .Insert(selectionStart, e.KeyChar.ToString());

        // 验证新文本是否为合法的数值格式
        if (!IsValidNumericInput(newText))
        {
            // Marking the key handled drops the character and leaves the text unchanged. Parsing
            // uses invariant culture, so only '.' is accepted as a decimal separator.
            e.Handled = true; // 非法输入，阻止
        }
    }

    /// <summary>
    /// 验证是否为合法的数值输入（支持小数、负数）
    /// </summary>
    /// <param name="text">待验证文本</param>
    /// <returns>是否合法</returns>
    private static bool IsValidNumericInput(string text)
    {
        // 允许的特殊情况：空文本、仅减号、仅小数点
        if (string.IsNullOrEmpty(text) || text == "-" || text == ".")
            return true;

        // 支持负数小数点（如 -.5）
        if (text == "-.")
            return true;

        // 尝试解析为数字
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
    }

    /// <summary>
    /// 安全设置数值文本框的值（带格式化）
    /// </summary>
    /// <param name="textBox">目标文本框</param>
    /// <param name="value">数值</param>
    /// <param name="decimalPlaces">小数位数</param>
    public static void SetNumericText(TextBox textBox, float value, int decimalPlaces)
    {
        // Invariant culture keeps '.' as the separator so TryGetFloat reads the text back; 3.14159
        // with 2 places gives "3.14".
        textBox.Text = value.ToString($"F{decimalPlaces}", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 安全获取文本框中的浮点数
    /// </summary>
    /// <param name="textBox">目标文本框</param>
    /// <param name="value">解析结果</param>
    /// <returns>解析是否成功</returns>
    public static bool TryGetFloat(TextBox textBox, out float value)
    {
        if (float.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return true;

        // 解析失败，重置为 0
        value = 0f;
        // 0 is also a valid value, so callers must check the return value rather than the result.
        return false;
    }

    /// <summary>
    /// 安全获取文本框中的字节数
    /// </summary>
    /// <param name="textBox">目标文本框</param>
    /// <param name="value">解析结果</param>
    /// <returns>解析是否成功</returns>
    public static bool TryGetByte(TextBox textBox, out byte value)
    {
        // Only whole numbers from 0 to 255 parse; "2.5", "-1" or "256" return false.
        if (byte.TryParse(textBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return true;

        // 解析失败，重置为 0
        value = 0;
        return false;
    }
}

/// <summary>
/// 应用程序配置
/// </summary>
internal static class ApplicationConfiguration
{
    /// <summary>
    /// 初始化应用程序（设置 DPI 感知）
    /// </summary>
    public static void Initialize()
    {
        // These calls must run before the first window is created; text rendering cannot be
        // changed after that.
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
#if NET
        // SystemAware scales to the DPI in effect at startup rather than adjusting per monitor.
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}
