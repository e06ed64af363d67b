/*
 * Pairs a string name with a float value in public fields; Create simply calls the constructor.
 */
namespace Values
{
    internal class NamedValue
    {
        public string Name;
        public float Value;
        public NamedValue(string name, float value)
        {
            Name = name;
            Value = value;
        }
        public static NamedValue Create(string name, float value)
        {
            return new NamedValue(name, value);
        }
    }
}
