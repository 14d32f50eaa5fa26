/*
 * Declares an empty class whose constructor does nothing and which has no other members.
 */
using CefSharp;

namespace velritix
{
    public class DisplayHandler
    {

        public DisplayHandler()
        {

        }
    }
}
