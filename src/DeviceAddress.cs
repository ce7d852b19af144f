/*
 * Maps a 154-byte device data region as pairs of constants, each field an ADDRESS offset with a
 * SIZE length in bytes. Fields are laid end to end from offset 0 with no gaps or overlaps, so
 * every ADDRESS equals the previous ADDRESS plus the previous SIZE. A field therefore covers the
 * half-open span from ADDRESS to ADDRESS plus SIZE. Changing any size means shifting every address
 * after it and both end markers.
 */
namespace ModuleMonitorTool;

/// <summary>
/// 设备内存地址定义
/// </summary>
public static class DeviceAddress
{
    // 数据区起始
    public const ushort DATA_ADDRESS_START                 = 0;

    // 设备型号
    public const ushort DEVICE_MODEL_ADDRESS               = 0;
    /// <summary>
    /// The model field starts at DATA_ADDRESS_START and fills offsets 0 through 23, so the ID field
    /// begins at 24.
    /// </summary>
    public const ushort DEVICE_MODEL_SIZE                  = 24;

    // 设备 ID
    public const ushort DEVICE_ID_ADDRESS                  = 24;
    /// <summary>
    /// 24 plus 8 gives 32, the start of the production date field.
    /// </summary>
    public const ushort DEVICE_ID_SIZE                     = 8;

    // 设备生产日期
    public const ushort DEVICE_PRODUCE_DATA_ADDRESS        = 32;
    public const ushort DEVICE_PRODUCE_DATA_SIZE           = 8;

    // BIN 固件版本号
    public const ushort DEVICE_BIN_VERSION_ADDRESS         = 40;
    /// <summary>
    /// The version field ends at offset 45, so the first 4-byte TEC coefficient starts at 46.
    /// </summary>
    public const ushort DEVICE_BIN_VERSION_SIZE            = 6;

    // TEC 系数 - 偏移
    public const ushort TEC_OFFSET_ADDRESS                 = 46;
    /// <summary>
    /// From here through offset 109 every field is 4 bytes wide, so each address is 4 above the
    /// last: 46, 50, 54 and on up to 106.
    /// </summary>
    public const ushort TEC_OFFSET_SIZE                    = 4;

    // TEC 系数 - A1
    public const ushort TEC_PARA_A1_ADDRESS                = 50;
    public const ushort TEC_PARA_A1_SIZE                   = 4;

    // TEC 系数 - A2
    public const ushort TEC_PARA_A2_ADDRESS                = 54;
    public const ushort TEC_PARA_A2_SIZE                   = 4;

    // TEC 系数 - B1
    public const ushort TEC_PARA_B1_ADDRESS                = 58;
    public const ushort TEC_PARA_B1_SIZE                   = 4;

    // TEC 系数 - B2
    public const ushort TEC_PARA_B2_ADDRESS                = 62;
    public const ushort TEC_PARA_B2_SIZE                   = 4;

    // TEC 系数 - 生产工厂粗调温度
    public const ushort TEC_FACTORY_TEMP_ADDRESS           = 66;
    public const ushort TEC_FACTORY_TEMP_SIZE              = 4;

    // TEC 系数 - 空闲温度 1
    public const ushort TEC_IDLE_1_ADDRESS                 = 70;
    public const ushort TEC_IDLE_1_SIZE                    = 4;

    // TEC 系数 - 工作温度
    public const ushort TEC_WORK_TEMP_ADDRESS              = 74;
    public const ushort TEC_WORK_TEMP_SIZE                 = 4;

    // TEC 系数 - 空闲温度 2
    public const ushort TEC_IDLE_2_ADDRESS                 = 78;
    public const ushort TEC_IDLE_2_SIZE                    = 4;

    // TEC 系数 - 生产工厂细调温度
    public const ushort TEC_FACTORY_FINE_ADDRESS           = 82;
    public const ushort TEC_FACTORY_FINE_SIZE              = 4;

    // TEC 系数 - 工作细调温度
    public const ushort TEC_WORK_FINE_ADDRESS              = 86;
    public const ushort TEC_WORK_FINE_SIZE                 = 4;

    // PD 斜率参数（换算 PD 光功率）
    public const ushort PD_PARA_K_ADDRESS                  = 90;
    /// <summary>
    /// 90 plus 4 gives 94 for the PD offset parameter that follows.
    /// </summary>
    public const ushort PD_PARA_K_SIZE                     = 4;

    // PD 偏移参数（换算 PD 光功率）
    public const ushort PD_PARA_B_ADDRESS                  = 94;
    public const ushort PD_PARA_B_SIZE                     = 4;

    // LD 电流 - 生产工厂
    public const ushort LD_FACTORY_CURRENT_ADDRESS         = 98;
    public const ushort LD_FACTORY_CURRENT_SIZE            = 4;

    // LD 电流 - 空闲 5
    public const ushort LD_IDLE_5_ADDRESS                  = 102;
    public const ushort LD_IDLE_5_SIZE                     = 4;

    // LD 电流 - 工作电流
    public const ushort LD_WORK_CURRENT_ADDRESS            = 106;
    public const ushort LD_WORK_CURRENT_SIZE               = 4;

    // 继电器开关状态
    public const ushort RELAY_SWITCH_ADDRESS               = 110;
    /// <summary>
    /// Four 1-byte fields follow at offsets 110 to 113, and the 4-byte DAC and ADC fields resume at
    /// 114.
    /// </summary>
    public const ushort RELAY_SWITCH_SIZE                  = 1;

    // 从机 ID
    public const ushort SLAVE_ID_ADDRESS                   = 111;
    public const ushort SLAVE_ID_SIZE                      = 1;

    // SOA 直流模式启用
    public const ushort SOA_DC_MODE_ENABLE_ADDRESS         = 112;
    public const ushort SOA_DC_MODE_ENABLE_SIZE            = 1;

    // SOA 脉冲模式启用
    public const ushort SOA_PULSE_MODE_ENABLE_ADDRESS      = 113;
    public const ushort SOA_PULSE_MODE_ENABLE_SIZE         = 1;

    // DAC TEC 目标温度
    public const ushort DAC_TEC_TEMP_ADDRESS               = 114;
    /// <summary>
    /// The two DAC fields and the next four ADC fields step by 4 from 114 to 138, so the last of
    /// them ends at offset 141.
    /// </summary>
    public const ushort DAC_TEC_TEMP_SIZE                  = 4;

    // DAC LD 目标电流
    public const ushort DAC_LD_CURRENT_ADDRESS             = 118;
    public const ushort DAC_LD_CURRENT_SIZE                = 4;

    // ADC 板卡温度
    public const ushort ADC_BOARD_TEMP_ADDRESS             = 122;
    public const ushort ADC_BOARD_TEMP_SIZE                = 4;

    // ADC TEC 温度
    public const ushort ADC_TEC_TEMP_ADDRESS               = 126;
    public const ushort ADC_TEC_TEMP_SIZE                  = 4;

    // ADC LD 电流
    public const ushort ADC_LD_CURRENT_ADDRESS             = 130;
    public const ushort ADC_LD_CURRENT_SIZE                = 4;

    // ADC TEC 电压
    public const ushort ADC_TEC_VOL_ADDRESS                = 134;
    public const ushort ADC_TEC_VOL_SIZE                   = 4;

    // ADC TEC 电流
    public const ushort ADC_TEC_CURRENT_ADDRESS            = 138;
    public const ushort ADC_TEC_CURRENT_SIZE               = 4;

    // 运行模式状态
    public const ushort RUN_MODE_ADDRESS                   = 142;
    /// <summary>
    /// Run mode, run phase and the two enable states each take 1 byte, at offsets 142 to 145.
    /// </summary>
    public const ushort RUN_MODE_SIZE                      = 1;

    // 运行阶段状态
    public const ushort RUN_PHASE_ADDRESS                  = 143;
    public const ushort RUN_PHASE_SIZE                     = 1;

    // TEC 启用状态
    public const ushort TEC_ENABLE_ADDRESS                 = 144;
    public const ushort TEC_ENABLE_SIZE                    = 1;

    // LD 启用状态
    public const ushort LD_ENABLE_ADDRESS                  = 145;
    public const ushort LD_ENABLE_SIZE                     = 1;

    // ADC PD 光功率
    public const ushort ADC_PD_POWER_ADDRESS               = 146;
    /// <summary>
    /// 146 plus 4 gives 150 for the fine TEC target, which is the last field.
    /// </summary>
    public const ushort ADC_PD_POWER_SIZE                  = 4;

    // DAC TEC 目标温度细调
    public const ushort DAC_TEC_FINE_ADDRESS               = 150;
    /// <summary>
    /// This field covers offsets 150 to 153, so the region ends one past its last byte.
    /// </summary>
    public const ushort DAC_TEC_FINE_SIZE                  = 4;

    // 数据区结束
    public const ushort DATA_ADDRESS_END                   = 154;
    /// <summary>
    /// DATA_ADDRESS_END is exclusive, one past offset 153. DATA_TOTAL_LEN equals it only because
    /// DATA_ADDRESS_START is 0, and both must grow if a field is added after offset 153.
    /// </summary>
    public const ushort DATA_TOTAL_LEN                     = 154;
}
