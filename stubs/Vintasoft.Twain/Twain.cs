// Stand-in for the VintaSoft TWAIN library (a scanner), which no package registry here serves.
// Registration accepts its arguments and checks nothing.
namespace Vintasoft.Twain
{
    public static class TwainGlobalSettings
    {
        public static void Register(string user, string email, string key)
        {
        }
    }
}
