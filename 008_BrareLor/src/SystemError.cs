/*
 * Carries one error message as free text, with the inherited session fields.
 */
namespace BrareLor
{
    public class SystemError : BaseAspenMessage
    {
        public string ErrorMessage;
    }
}
