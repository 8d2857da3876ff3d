// Stand-in for GH_IO.Serialization (Grasshopper's archive interfaces).
// Simplification: only the interfaces; values are plain named strings, no archive class is provided.
namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetString(string itemName, string itemValue);
    }

    public interface GH_IReader
    {
        string GetString(string itemName);
    }

    public interface GH_ISerializable
    {
        bool Write(GH_IWriter writer);

        bool Read(GH_IReader reader);
    }
}
