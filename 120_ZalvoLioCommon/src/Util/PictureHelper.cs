using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 图片处理
    /// </summary>
    public static class PictureHelper
    {
        /// <summary>
        /// 压缩图片: the picture in the file, scaled down to fit inside width x height with its
        /// proportions kept (a picture already inside the box keeps its size). The caller owns
        /// the returned bitmap; the file is not locked afterwards.
        /// </summary>
        public static Bitmap Compress(string fileName, int width, int height)
        {
            if (width <= 0) throw new ArgumentOutOfRangeException("width");
            if (height <= 0) throw new ArgumentOutOfRangeException("height");
            using (Image source = Image.FromFile(fileName))
            {
                double scale = Math.Min(1d, Math.Min((double)width / source.Width, (double)height / source.Height));
                int newWidth = Math.Max(1, (int)Math.Round(source.Width * scale));
                int newHeight = Math.Max(1, (int)Math.Round(source.Height * scale));
                Bitmap result = new Bitmap(newWidth, newHeight);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.DrawImage(source, 0, 0, newWidth, newHeight);
                }
                return result;
            }
        }

        /// <summary>
        /// 生成水印: writes the text onto the picture in the file, at its lower right corner, and
        /// saves the result to saveFileName, or over the file itself when saveFileName is null.
        /// </summary>
        public static void BuildWatermark(string fileName, string saveFileName, string text)
        {
            Bitmap result;
            using (Image source = Image.FromFile(fileName))
            {
                result = new Bitmap(source);
            }
            using (result)
            {
                using (Graphics g = Graphics.FromImage(result))
                using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(8f, result.Width / 40f), GraphicsUnit.Pixel))
                using (Brush brush = new SolidBrush(Color.FromArgb(160, Color.White)))
                {
                    SizeF size = g.MeasureString(text, font);
                    g.DrawString(text, font, brush, Math.Max(0f, result.Width - size.Width - 10f), Math.Max(0f, result.Height - size.Height - 10f));
                }
                result.Save(saveFileName ?? fileName);
            }
        }
    }
}
