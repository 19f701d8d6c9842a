using System;
using System.IO;

namespace PenKit.Utils
{
    /// <summary>
    /// For file name attribute
    /// </summary>
    internal class FileNameAttribute : Attribute
    {
        #region attribute

        /// <summary>
        /// The name of the file
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The extension of the file
        /// </summary>
        public string Extension { get; private set; }

        /// <summary>
        /// The directory where the file is located
        /// </summary>
        public string Directory { get; private set; }

        #endregion

        #region constructor

        /// <summary>
        /// Construct a FileName instance, specifically use empty string if the extension is not used
        /// </summary>
        public FileNameAttribute(string name, string extension, string directory)
        {
            // An empty extension means no extension; Directory is stored as given.
            Name = name;
            Extension = extension;
            Directory = directory;
        }

        /// <summary>
        /// Used to default to the temp directory
        /// </summary>
        public FileNameAttribute(string name, string extension) : this(name, extension, Path.GetTempPath())
        {

        }

        /// <summary>
        /// Used when you want to specify the directory using the <see cref="Environment.SpecialFolder"/> enum
        /// </summary>
        public FileNameAttribute(string name, string extension, Environment.SpecialFolder specialFolder) : this(name, extension, Environment.GetFolderPath(specialFolder))
        {

        }

        /// <summary>
        /// Used when you want to specify a sub-directory
        /// </summary>
        public FileNameAttribute(string name, string extension, Environment.SpecialFolder specialFolder, string subDirectory) : this(name, extension, Path.Combine(Environment.GetFolderPath(specialFolder), subDirectory))
        {

        }

        #endregion
    }
}
