namespace Com.Common
{
    /// <summary>
    /// Opc项数据
    /// </summary>
    public class OpcItemData
    {
        /// <summary>
        /// plc项索引
        /// </summary>
        public int PlcIndex { get; set; }

        /// <summary>
        /// Opc项名
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public int[] Data { get; set; }
    }
}
