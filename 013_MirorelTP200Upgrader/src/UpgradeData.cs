/*
 * Holds one upgrade entry's display and version data, draws its progress bar image, and compares
 * version strings as numbers.
 */
using System;

using System.Drawing;

using Mirorel.Enterprise;

using System.Drawing.Drawing2D;

namespace Mirorel.TP200.Upgrader
{
    public class UpgradeData : Disposable
    {
        public string DisplayName { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string CurrentVersion { get; set; }
        public string NewVersion { get; set; }
        public DateTime PublishTime { get; set; }
        public bool Enabled { get; set; }
        public bool Selected { get; set; }
        public int Progress { get; set; }// 0 ~ 100
        public string Status { get; set; }
        public string Folder { get; set; }
        public object Original { get; set; }

        private Image innerImage;
        private LinearGradientBrush innerBrush;


        /// <summary>
        /// The bitmap and brush are created once and reused. Each read clears the same image and
        /// redraws a bar Progress pixels wide, so with Progress from 0 to 100 the bar ends at most
        /// at x 102 inside the 104-pixel bitmap. Callers get the same instance every time.
        /// </summary>
        public Image ProgressImage 
        { 
            get
            {
                if (innerImage == null)
                {
                    innerImage = new Bitmap(104, 30);

                    innerBrush = new LinearGradientBrush(new Point(30, 2), new Point(30, 30), Color.Orange, Color.Red);
                }

                //创建对应图像画笔

                Graphics g = Graphics.FromImage(innerImage);

                g.Clear(Color.White);

                //第一个参数是填充的图形对应的画刷，第二个、三个构成填充的坐标

                //第四个、第五个参数构成坐标点决定的矩形大小

                g.FillRectangle(innerBrush, 2, 2, Progress, 26);

                g.Dispose();


                return innerImage;   
            }
       
         }




        protected override void DisposeNonManagedResource()
        {   
            
          
        }

        protected override void DisposeManagedResource()
        {
            // The brush is created together with the image, so checking the image covers both.
            if (innerImage != null)
            {
                innerImage.Dispose();
                innerImage = null;
                innerBrush.Dispose();
                innerBrush = null;
            }
        }

        /// <summary>
        /// Returns whether ver1 is greater than ver2 as numbers. An empty or unparsable ver1 gives
        /// false; otherwise an empty or unparsable ver2 gives true. "1.05" against "1.5" compares
        /// 1.05 to 1.5 and gives false. Parsing uses the current culture.
        /// </summary>
        public static bool IsVersionGT(string ver1, string ver2)
        {
            if (string.IsNullOrEmpty(ver1)) return false;
            if (string.IsNullOrEmpty(ver2)) return true;
            float num1;
            if (!float.TryParse(ver1, out num1)) return false;
            float num2;
            if (!float.TryParse(ver2, out num2)) return true;

            return num1 > num2;
        }
    }
}
