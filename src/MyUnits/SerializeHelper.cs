using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;

namespace MyUnits
{
    /// <summary>
    /// Keeps one object per file in isolated storage, the key being the file name. The data
    /// contract serializer honours [IgnoreDataMember] and runs no constructors on load, so
    /// defaults filled in by a constructor (the expense categories) are not added twice.
    /// </summary>
    public class SerializeHelper<T> where T : class
    {
        /// <summary>
        /// Returns null when nothing is stored under the key.
        /// </summary>
        public static T loadElement(string key)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(key))
                    return null;
                using (IsolatedStorageFileStream stream = store.OpenFile(key, FileMode.Open, FileAccess.Read))
                {
                    return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
                }
            }
        }

        public static void saveElement(T element, string key)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = store.OpenFile(key, FileMode.Create))
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, element);
            }
        }
    }
}
