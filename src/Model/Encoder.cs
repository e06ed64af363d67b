namespace hBs1EDt0JNp1gZIgUf
{
    /// <summary>NSCoder-style archive handle taken by DeviceEnvironment(Encoder) and OnStateChanged(Encoder); nothing reads from it.</summary>
    public class Encoder
    {
    }
}
