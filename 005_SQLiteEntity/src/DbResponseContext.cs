/*
 * Pairs a file path with a TSSRequestMessage; both are settable.
 */
namespace SQLiteEntity
{
    public class DbResponseContext
    {
        public string FilePath { get; set; }
        public TSSRequestMessage TssRequest { get; set; }
    }
}
