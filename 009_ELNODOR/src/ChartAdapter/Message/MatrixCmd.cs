namespace ELNODOR.ChartAdapter.Message
{
    /// <summary>
    /// 定义分时图图表请求命令
    /// </summary>
    public enum MatrixCmd
    {
        /// <summary>
        /// 初始化请求
        /// </summary>
        INIT_SYMBOL_REQUEST = 0,

        /// <summary>
        /// 添加品种
        /// </summary>
        ADD_SYMBOL_REQUEST = 1,

        /// <summary>
        /// 删除品种
        /// </summary>
        REMOVE_SYMBOL_REQUEST = 2,

        /// <summary>
        /// 清空所有
        /// </summary>
        CLEAR_ALL_SYMBOL = 3
    }
}
