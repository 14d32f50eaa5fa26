/*
 * Declares Ribbon, a plain Control subclass with only an empty constructor.
 */
namespace SelreVel.Ribbon {
    using System.Windows.Controls;

    public class Ribbon : Control {
        public Ribbon( ) {
        }
    }
}
