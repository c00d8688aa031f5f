/*
 * Integer-coded enums for document kinds, solution modes, function codes, module states and
 * operations. Most count up from 0 in declaration order; FnSort is grouped by numeric range
 * instead.
 */
using System;

namespace DALMELIO.Framework
{
    public enum BidSort
    {
        招标文件 = 0,
        投标文件 = 1,
        招标答疑文件 = 2,
        资审文件 = 3,
        申请文件 = 4,
        资审答疑文件 = 5,
        控制价文件 = 6,
        未加密投标文件 = 7,
        未加密申请文件 = 8,
        // File marks used by the government-procurement region modules (003, 006).
        政采文件 = 9,
        政采文件_电子标 = 10,
        ZhuangBei = 11,
        BidFile = 12,
        BidFileCA = 13,
        采购文件 = 14,
        响应文件 = 15,
        答疑 = 16,
        谈判文件 = 17,
        磋商文件 = 18,
        询价文件 = 19,
        比价文件 = 20,
        响应 = 21,
    }

    public enum ESolutionSort
    {
        招标 = 0,
        投标 = 1,
        标书查看 = 2,
    }

    /// <summary>
    /// Codes are grouped by range, not sequence: 软件启动 10000, the 2000x open/new entries, 工具栏_ at
    /// 21000 and 22xxx, 标题栏_ at 23xxx, 签章_ at 41xxx and 42xxx, shutdown at 9000x and 软件异常 at 99999.
    /// 双击打开 20005 sits out of order, so pick new codes by value, not position.
    /// </summary>
    public enum FnSort
    {
        软件启动 = 10000,
        软件关闭 = 90000,
        软件关闭_是否保存工程 = 90001,
        软件退出 = 90002,
        软件异常 = 99999,
        双击打开 = 20005,
        向导页_新建 = 20001,
        向导页_打开按钮 = 20002,
        向导页_双击历史记录 = 20003,
        向导页_打开 = 20004,
        软件启动页_打开最近文件 = 20006,
        软件启动页_打开工程文件夹 = 20007,
        打开工程 = 20008,
        新建工程 = 20009,
        启动历史工程新建 = 20010,
        新建成功 = 20011,
        工具栏_流程 = 21000,
        工具栏_按钮 = 22000,
        工具栏_保存 = 22001,
        工具栏_提醒框保存 = 22002,
        工具栏_打开 = 22003,
        工具栏_自动保存 = 22004,
        标题栏_左上角_新建 = 23001,
        标题栏_左上角_打开 = 23002,
        标题栏_左上角_保存 = 23003,
        标题栏_左上角_另存为 = 23004,
        标题栏_右侧_调试菜单 = 23005,
        标题栏_右侧_广小二 = 23006,
        标题栏_右侧_帮助文档 = 23007,
        标题栏_左上角_软件设置 = 23008,
        签章_转换_开始 = 41001,
        签章_转换_完成 = 41002,
        签章_转换_异常 = 41003,
        签章_转换_合并文件 = 41004,
        签章_文件_打开 = 42001,
        签章_文件_关闭 = 42002,
    }

    /// <summary>
    /// Starts at 1, so default(HardwareUnknownEnum) is 0, which matches no member.
    /// </summary>
    public enum HardwareUnknownEnum
    {
        EmptyString = 1,
        MessageString = 2,
        Exception = 3,
    }

    public enum InitializationMode
    {
        WhenAvailable = 0,
        OnDemand = 1,
    }

    /// <summary>
    /// Values rise 0 to 4 in the listed order of stages.
    /// </summary>
    public enum ModuleState
    {
        NotStarted = 0,
        LoadingTypes = 1,
        ReadyForInitialization = 2,
        Initializing = 3,
        Initialized = 4,
    }

    public enum OpSort
    {
        签名 = 0,
        签名及加密 = 1,
        登录 = 2,
    }

    /// <summary>
    /// Starts at 1, so the default value 0 matches no member.
    /// </summary>
    public enum VerticalGroupLabelVerticalAlignment
    {
        Top = 1,
        Center = 2,
        None = 3,
    }
}
