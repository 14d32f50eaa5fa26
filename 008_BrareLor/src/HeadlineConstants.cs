/*
 * Headline flags as separate bits, plus a struct of seven bools that are all false by default.
 */
namespace BrareLor
{
    public enum HeadlineReturnFlag : int
    {
        /// <summary>
        /// Values can combine: 0x0004 | 0x0010 = 0x0014 marks a response as both first and last.
        /// </summary>
        FLAG_TOTAL_EXACT = 0x0001,
        FLAG_FIRST_RESPONSE = 0x0004,
        FLAG_MID_RESPONSE = 0x0008,
        FLAG_LAST_RESPONSE = 0x0010,
        FLAG_END_OF_SEARCH = 0x0020,
        FLAG_UPDATE_MESSAGE = 0x0040,
        FLAG_DELETE_MESSAGE = 0x0080,
        FLAG_MODIFY_MESSAGE = 0x0100
    }

    public struct HeadlineFlag
    {
        public bool isFirst;
        public bool isLast;
        public bool isEnd;
        public bool isTotalExact;
        public bool isUpdate;
        public bool isModify;
        public bool isDelete;
    }

}
