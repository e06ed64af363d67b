namespace BinaryPlist
{
    // Binary plist writer handle passed to ObjectItem.ToBinary (plist-cil's BinaryPropertyListWriter).
    // Nothing in the program writes binary plists: it writes XML (ObjectItem.ToXmlPropertyList), and
    // reads binary ones through DataSerializer, so the handle carries no state.
    public class BinaryOutput
    {
    }
}
