/*
 * Contract for a platform service that dials a given phone number.
 */
namespace SelteFen.CustomDependency
{
    public interface IDialer
    {
        void Dial(string number);
    }
}
