/*
 * Platform service the shared code calls to close the app.
 */
namespace IxvoTor
{
    public interface IAndroidMethods
    {
        void CloseApp();
    }
}
