namespace Archiving
{
    // NSCoder-style archive handle taken by DeviceEnvironment(Encoder) and OnStateChanged(Encoder); nothing reads from it.
    public class Encoder
    {
    }
}
