/*
 * One menu entry: an ID, a display label and the command type of the menu it belongs to.
 */
namespace SelreVel.Charts
{
    public class MenuItem
    {
        public string ID { get; set; }
        public string Label { get; set; }
        public StudyCommandTypes CommandType { get; set; }
    }
}
