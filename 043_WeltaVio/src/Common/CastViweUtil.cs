/*
 * Shared constants for the cast menu: item and title ids, the parameter string sent for each
 * selectable item, and resource paths. Also provides helpers to load an image and to turn an item
 * id into its parameter.
 */
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;

namespace WeltaVio.Common
{
    public class CastViweUtil
    {
        public const string REGION_NAME = "CAST_VIEW_REGION";
        public const string DLL_NAME = "WeltaVio";
        public const string BASE_PATH = "/res/drawable/hwmdc/";

        public const string ITEM_ID_MODEL_MIRROR = "Mirror";
        public const string ITEM_ID_MODEL_EXPAND = "Expand";
        public const string ITEM_ID_MODEL_SHARE = "Share";
        public const string ITEM_ID_AUDIO_PC = "pc";
        public const string ITEM_ID_AUDIO_DEV = "oppositeDevice";

        public const string TITLE_ID_AUDIO = "AudioExchange";
        public const string TITLE_ID_MODEL = "ModelExchange";

        public const string OPT_MODE_DUP = "optModeDup";
        public const string OPT_MODE_EXTEND = "optModeExtend";
        public const string OPT_MODE_BASE = "optModeBase";

        public const string OPT_AUDIO_PC = "optAudioPC";
        public const string OPT_AUDIO_PAD = "optAudioPad";

        public static BitmapImage GetImage(string path)
        {
            Logger.Debug("image path : " + path);
            return new BitmapImage(new Uri(new StringBuilder().
                Append("pack://SiteOfOrigin:,,,").Append(path).ToString()));
        }

        private static Dictionary<string, string> ItemTypeParaMap = new Dictionary<string, string>()
        {
            { ITEM_ID_MODEL_MIRROR, OPT_MODE_DUP },
            { ITEM_ID_MODEL_EXPAND, OPT_MODE_EXTEND },
            { ITEM_ID_MODEL_SHARE, OPT_MODE_BASE },
            { ITEM_ID_AUDIO_PC, OPT_AUDIO_PC },
            { ITEM_ID_AUDIO_DEV, OPT_AUDIO_PAD },
        };

        /// <summary>
        /// A null or empty id gives an empty string, an id found in the map gives its parameter,
        /// and any other string is returned unchanged. For example, "Share" gives "optModeBase" and
        /// "Share2" gives "Share2".
        /// </summary>
        public static string GetItemPara(string switchType)
        {
            if (string.IsNullOrEmpty(switchType))
            {
                return "";
            }

            if (!ItemTypeParaMap.ContainsKey(switchType))
            {
                return switchType;
            }

            return ItemTypeParaMap[switchType];
        }
    }
}
