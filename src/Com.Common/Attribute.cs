using System;

namespace Com.Common
{
    /// <summary>
    /// 数据库字段特性
    /// </summary>
    public class DbFiledAttribute : System.Attribute
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        public string FiledName { get; set; }

        /// <summary>
        /// 查询条件类型
        /// </summary>
        public WhereTypeEm WhereType { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int WhereIndex { get; set; }
    }

    /// <summary>
    /// 异步特性
    /// </summary>
    public class HandlesAsynchronouslyAttribute : System.Attribute
    {
    }

    /// <summary>
    /// plc字段特性
    /// </summary>
    public class PlcFiledAttribute : System.Attribute
    {

    }

    /// <summary>
    /// xml字段特性
    /// </summary>
    public class XmlFiledAttribute : System.Attribute
    {

    }

    /// <summary>
    /// xml字段特性
    /// </summary>
    public class XmlListFiledAttribute : System.Attribute
    {

    }

    /// <summary>
    /// xml字段特性
    /// </summary>
    public class XmlObjFiledAttribute : System.Attribute
    {

    }

    /// <summary>
    /// plc字段对应控制状态特性
    /// </summary>
    public class PlcStatusFiledAttribute : System.Attribute
    {

    }
}
