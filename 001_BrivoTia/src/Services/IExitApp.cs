/*
 * Its one member, ExitApp, is called to exit the application.
 */
namespace BrivoTia.Services
{
    public interface IExitApp
    {
        void ExitApp();
    }
}
