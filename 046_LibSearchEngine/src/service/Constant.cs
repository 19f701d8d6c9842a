/*
 * Holds shared names and limits: index folder names and backslash-wrapped path fragments for the
 * file and gallery indexes, the default sub-group id, the field names written by
 * IndexService.Update, and two default buffer limits.
 */
namespace LibSearchEngine.service
{
    public static class Constant
    {
        public const string SEARCH_FILE_INDEX = "SearchFileIndex";
        public const string SEARCH_FILE_INDEX_PATH = "\\SearchFileIndex\\defaultGroup\\";

        public const string SEARCH_GALLERY_INDEX = "SearchGalleryIndex";
        public const string SEARCH_GALLERY_INDEX_PATH = "\\SearchGalleryIndex\\defaultGroup\\";

        public const string DEFAULT_SUB_GROUP_ID = "default";

        public const string SDK_SEARCH_FIELD_NAME = "name";
        public const string SDK_SEARCH_FIELD_CONTENT= "content";
        /// <summary>
        /// full_name and revfull_name hold whole lowercased names, so terms matched against them
        /// must be lowercase too.
        /// </summary>
        public const string SDK_SEARCH_FIELD_FULL_NAME = "full_name";
        public const string SDK_SEARCH_FIELD_REV_FULL_NAME = "revfull_name";

        public const int DEFAULT_MAX_RAM_BUFFER = 16;
        public const int DEFAULT_MAX_DOC_BUFFER = 50000;
    }
}
