/*
 * Attributes that set, for each enum member, how a saved file is named and where it is placed. The
 * base holds the name format and the temporary-folder choice. The picture and PDF subclasses
 * supply the extension and the target folder, which GetFileName reads.
 */
using System;
using System.IO;

namespace PenKit.Utils
{
    /// <summary>
    /// used to provide default for enumeration FileOperateType
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    class FileAttribute : Attribute
    {
        /// <summary>
        /// When true, both subclasses put files in the system temporary path instead of their user
        /// folder.
        /// </summary>
        protected bool isTemporaryFolder;
        public virtual string Format { get; private set; }
        /// <summary>
        /// Null in the base type; only the subclasses supply an extension and a directory.
        /// </summary>
        public virtual string Extension { get; }
        public virtual string Directory { get; }

        public FileAttribute(string format, bool temporaryFolder = false)
        {
            Format = format;
            isTemporaryFolder = temporaryFolder;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    internal class PictureAttribute : FileAttribute
    {
        public override string Extension => Consts.PenKitPictureExtension;

        /// <summary>
        /// Recomputed on each read; this only builds the path, and the folder is not created here.
        /// </summary>
        public override string Directory => isTemporaryFolder ? Path.GetTempPath() :
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                Consts.PenKitPictureSubDirectory);

        public PictureAttribute(string format, bool temporaryFolder = false)
            : base(format, temporaryFolder)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    internal class PdfAttribute : FileAttribute
    {
        public override string Extension => Consts.PenKitPdfExtension;

        /// <summary>
        /// Personal is the user's documents folder, so PDFs go to a subfolder there unless the
        /// temporary folder was requested.
        /// </summary>
        public override string Directory => isTemporaryFolder ? Path.GetTempPath() :
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Consts.PenKitPdfSubDirectory);

        public PdfAttribute(string format, bool temporaryFolder = false)
            : base(format, temporaryFolder)
        {
        }
    }
}
