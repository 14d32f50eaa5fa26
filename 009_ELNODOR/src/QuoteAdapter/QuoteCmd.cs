namespace ELNODOR.QuoteAdapter
{
    /// <summary>
    /// 定义请求报价的命令
    /// </summary>
    public enum QuoteCmd
    {
        /// <summary>
        /// 初始化报价信息
        /// </summary>
        INIT_WATCH_SYMBOL = 0,

        /// <summary>
        /// 添加自选品种
        /// </summary>
        ADD_WATCH_SYMBOL = 1,

        /// <summary>
        /// 删除自选品种
        /// </summary>
        REMOVE_WATCH_SYMBOL = 2,

        /// <summary>
        /// 清空所有
        /// </summary>
        CLEAR_ALL_WATCH_SYMBOL = 3
    }
}
