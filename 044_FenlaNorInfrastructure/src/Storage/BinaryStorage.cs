using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using FenlaNor.Infrastructure.Helper;

namespace FenlaNor.Infrastructure.Storage
{
    /// <summary>
    /// Keeps one serializable value in a cache file named after the storage,
    /// %LOCALAPPDATA%\FenlaNor\Cache\&lt;name&gt;.cache.
    /// </summary>
    public class BinaryStorage<T>
    {
        private readonly string filePath;

        public BinaryStorage(string filename)
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FenlaNor", "Cache");
            Directory.CreateDirectory(directory);
            filePath = Path.Combine(directory, filename + ".cache");
        }

        /// <summary>
        /// Returns the stored value, or defaultData (saved in its place) when there is none or it
        /// cannot be read.
        /// </summary>
        public T TryLoad(T defaultData)
        {
            if (File.Exists(filePath) && new FileInfo(filePath).Length > 0)
            {
                try
                {
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        return (T)new BinaryFormatter().Deserialize(stream);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"Load binary storage <{filePath}> failed: {e.Message}");
                }
            }
            Save(defaultData);
            return defaultData;
        }

        public void Save(T data)
        {
            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                new BinaryFormatter().Serialize(stream, data);
            }
        }
    }
}
