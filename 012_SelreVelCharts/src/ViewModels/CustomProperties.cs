/*
 * Holds two flags, UserDefault and AckResponse. The constructor sets both false, which is also
 * their default value.
 */
namespace SelreVel.Charts.ViewModels
{
    public class CustomProperties
    {
        public bool UserDefault;
        public bool AckResponse;

        public CustomProperties()
        {
            UserDefault = false;
            AckResponse = false;
        }
    }
}
