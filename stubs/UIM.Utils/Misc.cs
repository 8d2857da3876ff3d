// Stand-in for the UIM.Utils licensing library and its licence server: it always refuses.
// RecoverFile reads nothing and throws FileNotFoundException for the path it is given.
using System.IO;

namespace UIM.Utils
{
    public static class Misc
    {
        public static T RecoverFile<T>(string path)
        {
            throw new FileNotFoundException("No licence here.", path);
        }
    }
}

namespace UIM.Models
{
    public class LicenseModel
    {
        public bool Valid { get; }
    }
}
