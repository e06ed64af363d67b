// Stand-in for the phone: a console program that starts the app as Android would.
namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
