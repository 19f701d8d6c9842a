/*
 * Builds one PNG report from an XML list of items, where each item becomes a heading plus a grid
 * of labelled icons on a tall white canvas. GetItems parses the XML into Item and ItemImage
 * objects. Main splits them by whether they have a subtitle and draws them in a fixed order. The
 * Add helpers draw text and icon grids while advancing a shared vertical cursor passed by ref.
 * Main then crops the canvas to the height that cursor reached, saves it into the output directory
 * and writes the saved path to the console.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Xml;

namespace ExportAppReport
{
   /// <summary>
   /// One icon entry of an item: AppName is drawn as the label under the icon, and ImageName is the
   /// file looked up in the item's image directory.
   /// </summary>
   public class ItemImage
    {
        private string appName = "";

        public string AppName
        {
            get
            {
                return appName;
            }

            set
            {
                appName = value;
            }
        }


        private string imageName = "";

        public string ImageName
        {
            get
            {
            return imageName;
            }

            set
            {
               imageName = value;
            }
        }





    }


    /// <summary>
    /// One report section read from an Item element; Title, Subtitle and IsHMH decide where Main
    /// draws it, and ImageDirName names the folder its icon files come from.
    /// </summary>
    public class Item
    {
        private string title = "";

        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
            }
        }

        private string subtitle = "";

        public string Subtitle
        {
            get
            {
                return subtitle;
            }

            set
            {
                subtitle = value;
            }
        }

        private string imageDirName = "";

        public string ImageDirName
        {
            get
            {
              return imageDirName;
            }

            set
            {
               imageDirName = value;
            }
        }

        private bool isHMH;

        public bool IsHMH
        {
            get
            {
                return isHMH;
            }

            set
            {
                isHMH = value;
            }
        }

        /// <summary>
        /// Stays null until assigned; GetItems always assigns a list, possibly empty.
        /// </summary>
        private List<ItemImage> itemImages;

        public List<ItemImage> ItemImages
        {
            get
            {
                return itemImages;
            }

            set
            {
                itemImages = value;
            }
        }
    }



    class Program
    {
        private const int IMAGE_COLUMN_NUM = 4;//一行图片数量
        private const int WIDTH = 1000;//图片宽度
        /// <summary>
        /// Relative path with Windows separators, placed between the base directory from the second
        /// argument and each item's ImageDirName.
        /// </summary>
        private const String imagePath = "res\\drawable\\doctor\\HarmonyEcology\\";
        
        /// <summary>
        /// Reads the Item children of the root Items element. A load failure, or a missing Title,
        /// ImageDirName or IsHMH attribute, throws into the catch, which returns the items
        /// collected so far, so one bad element ends the list there.
        /// </summary>
        private static List<Item> GetItems(String xmlfile)
        {
            List<Item> items = new List<Item>();
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(xmlfile);
                XmlNodeList nodeList = xmlDoc.SelectNodes("Items/Item");
                foreach (XmlNode node in nodeList)
                {
                    Item item = new Item();
                    item.Title = node.Attributes["Title"].Value;
                    // Subtitle is optional and becomes an empty string, never null, which the Trim
                    // comparisons in Main rely on.
                    item.Subtitle = node.Attributes["Subtitle"]==null?"":node.Attributes["Subtitle"].Value;
                    item.ImageDirName = node.Attributes["ImageDirName"].Value;
                    // Only the exact text 1 counts as true.
                    item.IsHMH = node.Attributes["IsHMH"].Value=="1";
                    item.ItemImages = new List<ItemImage>();
                    // Images come from the children of the item's first child node, whatever that
                    // wrapper is named; an item without one gets an empty list.
                    if (node.ChildNodes.Count > 0 && node.ChildNodes[0].ChildNodes.Count > 0)
                    {
                        foreach (XmlNode cnode in node.ChildNodes[0].ChildNodes)
                        {
                            ItemImage itemImage = new ItemImage();
                            itemImage.AppName = cnode.Attributes["AppName"].Value;
                            itemImage.ImageName = cnode.Attributes["ImageName"].Value;
                            item.ItemImages.Add(itemImage);
                        }
                    }
                    items.Add(item);
                }
                return items;
            }
            catch (Exception exp)
            {
                String expString = exp.Message;
                return items;
            }
        }

        /// <summary>
        /// Each Add helper takes the cursor y by ref, adds its top gap, draws at that y, then adds
        /// the measured text height so the next call starts below it.
        /// </summary>
        private static void  AddTitle(Graphics g,string title,ref int y)
        {
            Font fontTitile = new Font("仿宋", 20, FontStyle.Bold);
            SizeF titleSizeF = g.MeasureString(title, fontTitile);
            // For a title 300 pixels wide, the x position below is (1000 - 300) / 2 = 350.
            y = y + 10;
            // Centers the title on the image width.
            g.DrawString(title, fontTitile, Brushes.Black, new Point((int)(WIDTH - titleSizeF.Width) / 2, y));
            y = y + (int)titleSizeF.Height;
        }

        private static void AddTime(Graphics g, string time, ref int y)
        {
            Font fontTime = new Font("仿宋", 12, FontStyle.Bold);
            SizeF titleSizeF = g.MeasureString(time, fontTime);
            y = y + 5;
            // Right-aligns the text so it ends 50 pixels before the right edge: 200 pixels of text
            // starts at x = 750.
            g.DrawString(time, fontTime, Brushes.Black, new Point(WIDTH - (int)titleSizeF.Width - 50, y));
            y = y + (int)titleSizeF.Height;
        }

        /// <summary>
        /// Draws left-aligned text at x = left after moving down yMove pixels; Main uses 16 point
        /// for group headings and 13 point for section titles.
        /// </summary>
        private static void AddText(Graphics g, string text, float fontSize, ref int y, int yMove,int left)
        {
            Font fontTitile = new Font("仿宋", fontSize, FontStyle.Bold);
            SizeF titleSizeF = g.MeasureString(text, fontTitile);
            y = y + yMove;
            g.DrawString(text, fontTitile, Brushes.Black, new Point(left, y));
            y = y + (int)titleSizeF.Height;
        }

        /// <summary>
        /// images and imageNames are parallel lists, where entry i is an icon file and the label
        /// under it. Icons are 32 by 32 in four columns 240 pixels apart from x = 105, with rows
        /// 100 pixels apart.
        /// </summary>
        private static void AddTable(Graphics g,  ref int y, List<String> images, List<string> imageNames,String imageDirName,string currentDir)
        {
            
            for (int i = 0; i < images.Count; i++)
            {
                // Example: i = 5 gives column 1 and row 1, so x = 345 and yy = y + 110.
                int x = 105 + (i % IMAGE_COLUMN_NUM) * 240;
                int yy = y+ 10 + (i / IMAGE_COLUMN_NUM) * 100;
                string imageFile =currentDir+ "\\" + imagePath + imageDirName + "\\" + images[i];
                if (File.Exists(imageFile)) //如果图片不存在，就画默认图片
                {
                    g.DrawImage(Image.FromFile(imageFile), x, yy, 32, 32);
                }
                else
                {
                   // The fallback OK.png is loaded from the same item directory.
                   g.DrawImage(Image.FromFile(currentDir + "\\" + imagePath + imageDirName + "\\" +"OK.png"), x, yy, 32, 32);   
                }

              
                string imageNameString = imageNames[i];
                Font fontImageName = new Font("仿宋", 12);
                SizeF sizef = g.MeasureString(imageNameString, fontImageName);
                // Centers the label on the icon's middle (x + 16), 50 pixels below the icon's top.
                g.DrawString(imageNameString, fontImageName, Brushes.Black, new Point(x + 16 - (int)sizef.Width / 2, yy + 50));

            }
            // Advances by whole rows: 5 icons give (4 / 4 + 1) * 100 = 200 pixels, and an empty
            // list still adds 100 because -1 / 4 truncates to 0.
            y = y + ((images.Count-1) / IMAGE_COLUMN_NUM + 1) * 100;
        }


        /// <summary>
        /// True only when the attribute value equals Directory exactly and the directory exists.
        /// </summary>
        public static bool IsExistedDirectory(string dir)
        {
            FileInfo fileInfo = new FileInfo(dir);
            return (fileInfo.Attributes == FileAttributes.Directory && Directory.Exists(dir));
        }

        //递归创建目录
        public static void RecursionCreateDir(string dir)
        {
            //判断文件夹是否存在
            if (IsExistedDirectory(dir))
            {
                return;
            }
            //递归父目录
            string parentDir = new DirectoryInfo(dir).Parent.FullName;
            // Walks up to the first existing ancestor, then creates each level on the way back.
            // For a\b\c where only a exists, the call for c recurses to b, which creates b, and
            // then c is created.
            if (Directory.Exists(parentDir))
            {
                Directory.CreateDirectory(dir);
                return;
            }
            RecursionCreateDir(parentDir);
            Directory.CreateDirectory(dir);
        }


      
        /// <summary>
        /// Arguments are the XML item file, the base directory that image paths are built under,
        /// and the output directory; the PNG name carries the current time to the second.
        /// </summary>
        static void Main(string[] args)
        {
            int imageLen = 0;
            DateTime dt = DateTime.Now;
            String imageOut = args[2] +"\\"+"HarmonyApp_"+dt.ToString("yyyy_MM_dd_HH_mm_ss")+".png";
            try
            {
          
                // The canvas is fixed at 50000 pixels tall; imageLen counts how much of it is
                // used, starting at 0.
                using (Bitmap image = new Bitmap(WIDTH,50000))
                {
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        g.Clear(Color.White);
                        List<Item> items = GetItems(args[0]);
                        // Items are drawn in three groups: the first subtitle-less item if its
                        // IsHMH is set, then all subtitled items, then the remaining subtitle-less
                        // items.
                        List<Item> itemsNoSubtitle = items.Where(p => p.Subtitle.Trim()== "").ToList(); //无Subitite
                        List<Item> itemsSubtitle = items.Where(p => p.Subtitle.Trim() != "").ToList(); //有Subitite
                        bool isHMH = false;
                        if (itemsNoSubtitle.Count>0&&itemsNoSubtitle[0].IsHMH)
                        {
                            isHMH = true;
                            AddText(g, itemsNoSubtitle[0].Title, 16, ref imageLen, 30,30);
                            AddTable(g,  ref imageLen, itemsNoSubtitle[0].ItemImages.Select(p => p.ImageName).ToList(), itemsNoSubtitle[0].ItemImages.Select(q=>q.AppName).ToList(), itemsNoSubtitle[0].ImageDirName, args[1]);
                        }

                        if (itemsSubtitle.Count > 0)  //第二层标题
                        {
                            // Only the first subtitled item's Title is drawn, once, as the heading
                            // for the whole group; each member contributes its Subtitle instead.
                            AddText(g, itemsSubtitle[0].Title, 16, ref imageLen, 30, 30);
                            foreach (Item Item in itemsSubtitle)
                            {
                                AddText(g, Item.Subtitle, 13, ref imageLen, 10, 30);
                                AddTable(g, ref imageLen, Item.ItemImages.Select(p => p.ImageName).ToList(), Item.ItemImages.Select(q => q.AppName).ToList(), Item.ImageDirName, args[1]);
                            }
                        }

                        // Starts at index 1 when the first subtitle-less item was already drawn
                        // above, so it is not drawn twice.
                        if (itemsNoSubtitle.Count > (isHMH?1:0))  //第二层标题
                        {
                            for (int i= (isHMH ? 1 : 0);i< itemsNoSubtitle.Count;i++)
                            {

                                AddText(g, itemsNoSubtitle[i].Title, 13, ref imageLen, 10, 30);
                                AddTable(g, ref imageLen, itemsNoSubtitle[i].ItemImages.Select(p => p.ImageName).ToList(), itemsNoSubtitle[i].ItemImages.Select(q => q.AppName).ToList(), itemsNoSubtitle[i].ImageDirName, args[1]);
                            }
                        }
                    }

                    // Crops the canvas to the height actually drawn before saving.
                    Rectangle rectangle = new Rectangle(0, 0, WIDTH, imageLen);
                    Bitmap image1 = image.Clone(rectangle, image.PixelFormat);
                    image1.Save(imageOut,ImageFormat.Png);
                    // The saved path is the only console output; the catch writes nothing, so a
                    // failure leaves the console empty.
                    Console.Write(imageOut);
                }
            }
            catch (Exception exp)
            {
                String expString = exp.Message;
            }
        }
    }
}
