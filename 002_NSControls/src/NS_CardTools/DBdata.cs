/*
 * Plain data holder with public fields and no behaviour; nothing shown here fills or reads them.
 */
using System;
using System.Windows.Media.Imaging;

namespace NS_CardTools
{
    public class DBdata
    {
        public DateTime CreatedTime;
        public string className;
        public string jsonValue;
        public BitmapImage[] bitmapSources;
        public object obj;
        public string userid;
        public string KeyWord;
    }
}
