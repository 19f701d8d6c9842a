/*
 * Builds an unused file path for a FileOperateType. GetPictureFileName and GetPdfFileName choose
 * the attribute type. GetFileName starts from a timestamp name in the default pictures or
 * documents subfolder, and replaces the folder, name and extension with those from a matching
 * attribute on the enum member if one exists. GenerateFileName then creates the folder if needed
 * and picks a name that does not yet exist.
 */
using System;
using System.IO;
using PenUtils;

namespace PenKit.Utils
{
    static class FileOperationTypeEx
    {
        private static string GenerateFileName(string directory, string name, string extension)
        {
            // Creating the folder first means the File.Exists checks and the caller's save work
            // even on a first run.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string ret = Path.Combine(directory, $"{name}.{extension}");
            if (!File.Exists(ret))
            {
                return ret;
            }
            // Numbered names are tried in order: if shot.jpg and shot-1.jpg exist, shot-2.jpg is
            // returned. An empty string means every number was taken.
            for (int i = 1; i < int.MaxValue; i++)
            {
                ret = Path.Combine(directory, $"{name}-{i}.{extension}");
                if (!File.Exists(ret))
                {
                    return ret;
                }
            }
            return string.Empty;
        }

        private static string GetFileName<T>(this FileOperateType type) where T : FileAttribute
        {
            try
            {
                bool picture = typeof(T) == typeof(PictureAttribute);
                string directory = Path.Combine(
                    Environment.GetFolderPath(picture ? Environment.SpecialFolder.MyPictures : Environment.SpecialFolder.MyDocuments),
                    picture ? Consts.PenKitPictureSubDirectory : Consts.PenKitPdfSubDirectory);
                string format = DateTime.Now.ToString("yyyyMMddHHmmss") ?? "";
                string extension = picture ? Consts.PenKitPictureExtension : Consts.PenKitPdfExtension;
                var attribute = type.GetAttribute<T>();
                if (attribute != null)
                {
                    directory = attribute.Directory;
                    // The attribute's Format is a composite format string that receives the
                    // current time as argument zero.
                    format = string.Format(attribute.Format, DateTime.Now);
                    extension = attribute.Extension;
                }
                return GenerateFileName(directory, format, extension);
            }
            catch (Exception ex)
            {
                // Any failure, such as a folder that cannot be created or a bad format string, is
                // logged and an empty path is returned.
                Logger.LoggerError($"{ex.GetType().Name} thrown while generating file name for {type}," +
                    $" exception message:\n{ex.Message}");
                return string.Empty;
            }
        }

        public static string GetPictureFileName(this FileOperateType type)
        {
            return GetFileName<PictureAttribute>(type);
        }

        public static string GetPdfFileName(this FileOperateType type)
        {
            return GetFileName<PdfAttribute>(type);
        }
    }
}
