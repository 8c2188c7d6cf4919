/*
 * Maps a file name to an integer resource id by stripping its directory and extension, then
 * reading the public field of that name on the given type through reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace beltenix.Droid.Helpers.TabbedPage
{
    internal static class ResourceManagerEx
    {
        internal static int IdFromTitle(string fileName, System.Type type)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            return GetId(type, name);
        }

        private static int GetId(System.Type type, string fieldName)
        {
            FieldInfo field = type.GetFields().FirstOrDefault(p => p.Name == fieldName);
            if (field != null)
                return (int)field.GetValue(type);
            // Zero signals that no field matched the name.
            return 0;
        }
    }
}
