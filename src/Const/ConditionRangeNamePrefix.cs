/*
 * Enumerations of codes used across the add-in: condition range name kinds, data pump record
 * kinds, file type flags and table layouts. ConditionRangeNamePrefix and TableType take implicit
 * values counted from zero in declaration order, so reordering their members changes their
 * numbers. DbDataType and FileTypeFlag give every member an explicit number, so their order in the
 * source carries no meaning. Changing one of these numbers changes the value that is stored or
 * compared for that member.
 */
using System;

namespace Jalnovik.EDS.ExcelAddIn.Core.Const
{
    public enum ConditionRangeNamePrefix
    {
        /// <summary>
        /// Implicit values run from 0 here to 6 at RoutingConditionRangeName. Member names keep
        /// their exact case when turned into text.
        /// </summary>
        conditionRangeName,
        conditionXTableRangeName,
        conditionYTableRangeName,
        conditionXYTableRangeName,
        conditionXDTableRangeName,
        LconditionRangeName,
        RoutingConditionRangeName
    }

    /// <summary>
    /// 数据泵：零件、BOM零件、零件制程
    /// </summary>
    public enum DbDataType
    {
        /// <summary>
        /// Each member is a single bit: Part is 2048 and PartBranch is 4096. Bom is 512 and
        /// PartToRouting is 16384. No two members share a bit.
        /// </summary>
        Part = 1 << 11,
        PartBranch = 1 << 12,
        Bom = 1 << 9,
        PartToRouting = 1 << 14
    }
    /// <summary>
    /// 文件类型标识
    /// </summary>
    public enum FileTypeFlag
    {
        /// <summary>
        /// 质量计算模型
        /// </summary>
        PMS = 100,
        /// <summary>
        /// 压机订单
        /// </summary>
        SCS = 110,
        /// <summary>
        /// 卷参数定义表
        /// </summary>
        ODS = 120,
        /// <summary>
        /// 装订卷参数定义表
        /// </summary>
        ODSL = 125,
        /// <summary>
        /// 参数化模型参数定义表
        /// </summary>
        ODS_M = 121,
        /// <summary>
        /// 卷尺寸表
        /// </summary>
        ODS_D = 122,
        /// <summary>
        /// 压机BOM
        /// </summary>
        PBODS = 130,
        /// <summary>
        /// 压机BOM-BOM
        /// </summary>
        PBB = 135,
        /// <summary>
        /// 参数化BOM
        /// </summary>
        EBOM = 140,
        /// <summary>
        /// 参数化模型BOM
        /// </summary>
        EBOM_M = 141,
        /// <summary>
        /// BOM-非标零部件表
        /// </summary>
        PART = 150,
        /// <summary>
        /// 标准机加件
        /// </summary>
        STANDARDPART = 160,
        /// <summary>
        /// 零件制程
        /// </summary>
        A_ARRANGEMENT = 170,
        /// <summary>
        /// BOM-零部件表
        /// </summary>
        MTL = 180,
        /// <summary>
        /// 零件表
        /// </summary>
        TL = 190,
        /// <summary>
        /// 理论表
        /// </summary>
        THEORY = 200,
        /// <summary>
        /// BuildData
        /// </summary>
        BD = 210,
        /// <summary>
        /// SEBPlan
        /// </summary>
        SEB = 220,
        /// <summary>
        /// InspectPlan
        /// </summary>
        INS = 230,
        /// <summary>
        /// ImprovementSummary
        /// </summary>
        NSI = 240,
        /// <summary>
        /// FunctionId
        /// </summary>
        FIM = 250,
        /// <summary>
        /// WoodDesign
        /// </summary>
        WD = 260,
        /// <summary>
        /// CSTDesign
        /// </summary>
        CSTD = 270,
        /// <summary>
        /// SingleDoorDesign
        /// </summary>
        SDD = 280,
        /// <summary>
        /// 装机文件
        /// </summary>
        UG = 290,
        /// <summary>
        /// Hydraulic Door design
        /// </summary>
        HDD = 300,
        /// <summary>
        /// Plank package list
        /// </summary>
        PCK = 310,
        /// <summary>
        /// 零部件表与理论表的对位导表文件
        /// </summary>
        TLDFIM = 320,
        /// <summary>
        /// Design Change
        /// </summary>
        CHG = 330,
        /// <summary>
        /// Function_Id_Map
        /// </summary>
        FMI = 350,
        /// <summary>
        /// INDEX
        /// </summary>
        IND = 360,
        /// <summary>
        ///单个SUR
        /// </summary>
        SUR = 370,
        /// <summary>
        ///质量Check表
        /// </summary>
        GCG = 380,
        /// <summary>
        ///验收表
        /// </summary>
        ADT = 390,

        /// <summary>
        ///售后工作指导计划
        /// </summary>
        CSU = 400,

        /// <summary>
        /// 三维模型
        /// </summary>
        MBD = 410,

        /// <summary>
        /// 风险识别表
        /// </summary>
        RIS = 420,

        /// <summary>
        /// 图纸订单化信息
        /// </summary>
        OIM = 430,

        /// <summary>
        /// 包装图纸
        /// </summary>
        HBK = 440,

        /// <summary>
        /// 分段SPL
        /// </summary>
        SPL = 450,

        /// <summary>
        /// FunctionHistory
        /// </summary>
        SFH = 460,

        /// <summary>
        /// TIP and TRAIN carry no description; only their numbers, 470 and 480, identify them.
        /// </summary>
        TIP = 470,

        TRAIN = 480,
        /// <summary>
        /// 功能ID联动
        /// </summary>
        CalculationODS = 490,

        /// <summary>
        /// 计划参数Excel
        /// </summary>
        CPARA = 491,

        /// <summary>
        /// 计划项配置-主配置表 From OT
        /// </summary>
        GCS_P = 492,

        /// <summary>
        /// 计划项配置-字典 From Local
        /// </summary>
        GCS_I = 493,
        /// <summary>
        /// 项目计划编制检查
        /// </summary>
        CDCheck = 494,
        /// <summary>
        /// Function与WBS映射表
        /// </summary>
        CPMap = 495,
        /// <summary>
        /// 操作指导文件变更单汇总表
        /// </summary>
        DNCR = 496,

        WPNR = 497,

        MBOM = 500,
        PBOM = 510,

        Routing = 520,

        /// <summary>
        /// Comparison Document
        /// </summary>
        A = 600,
        /// <summary>
        /// E60,E62
        /// </summary>
        E = 610,

        /// <summary>
        /// A_ARR has its own value, 620, distinct from A_ARRANGEMENT's 170, so the two are never
        /// equal as enum values.
        /// </summary>
        A_ARR = 620,

        /// <summary>
        /// 功能选项工厂开通
        /// </summary>
        FM = 700,

        /// <summary>
        /// 功能选项工厂开通XOA目标表
        /// </summary>
        FMX = 710,

        /// <summary>
        /// CostPrice
        /// </summary>
        CPrice = 730,

        /// <summary>
        /// 门梁报价单
        /// </summary>
        BEAM = 740,

        /// <summary>
        /// 焊缝表
        /// </summary>
        WSC = 601,

        /// <summary>
        /// 计划项定义表
        /// </summary>
        VTSS=115,

        /// <summary>
        /// 订单定义表开通表
        /// </summary>
        APVP=155,

        /// <summary>
        /// 功能变更列表
        /// </summary>
        ECC = 611,

        /// <summary>
        /// 归零表
        /// </summary>
        TelmerioTable=5121,
        /// <summary>
        /// Several members near the end, such as WSC 601, VTSS 115 and PMOOT 701, fall out of
        /// numeric order. No number is used twice in this enum, so casting a number back gives one
        /// member.
        /// </summary>
        PMOOT=701

    }
    /// <summary>
    /// 表格类型
    /// 1.XTable
    /// 2.YTable
    /// 3.CrossTable
    /// 4.PBOMConditionTable
    /// 5.XDTable
    /// </summary>
    public enum TableType
    {
        /// <summary>
        /// Unknown takes 0, the default for an unset field of this type, so a table with no type
        /// set reads as Unknown.
        /// </summary>
        Unknown,
        XTable,
        YTable,
        CrossTable,
        PBOMConditionTable,
        XDTable
    }
}
