/*
 * Resizes uploaded images with System.Drawing. The static constructor looks up the JPEG encoder
 * once, and GetPicThumbnail uses it to save at a chosen quality, falling back to the source format
 * when none exists. GetPicThumbnail fits an image inside a width-and-height box through
 * GetZoomSize and returns a new stream. UploadImage instead scales each file by a factor tied to
 * its byte size and returns the results, re-encoded as PNG in memory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.AspNetCore.Http;

namespace CrossCountryApplet.Data.Help
{
    public class UploadHelp
    {
        /// <summary>
        /// Set once by the static constructor; null when no encoder's description is exactly JPEG.
        /// </summary>
        public static readonly ImageCodecInfo JpegCodecInfo;
        static UploadHelp()
        {
            JpegCodecInfo = GetJpegCodecInfo();
        }
        /// <summary>
        /// Throws on an empty list. Each file is read fully into memory and scaled by 1 MiB divided
        /// by its byte length, rounded to two decimals and capped at 1, then drawn onto a new
        /// bitmap. Returns one PNG stream a file, in order; the caller owns and disposes them.
        /// </summary>
        public List<Stream> UploadImage(List<IFormFile> files)
        {
            List<Stream> images = new List<Stream>();
            if (files.Count == 0)
            {
                throw new Exception("没有选择文件！");
            }

            foreach (var file in files)
            {
                double scale = (1024.0 * 1024) / file.Length;
                scale = Math.Round(scale, 2);
                // Example: a 4 MiB file gives 0.25, so 4000x3000 becomes 1000x750, a sixteenth of
                // the pixels. A 700 KB file gives about 1.46, which is capped to 1.0 and keeps its
                // size. From 200 MiB up the factor rounds to 0, and the zero-size Bitmap is
                // rejected.
                scale = Math.Min(scale, 1.0);

                byte[] imgByte = new byte[file.Length];
                using (Stream upload = file.OpenReadStream())
                {
                    upload.ReadExactly(imgByte, 0, Convert.ToInt32(file.Length));
                }
                using MemoryStream stream = new MemoryStream(imgByte);
                using Image img = Image.FromStream(stream);
                var Width = Convert.ToInt32(img.Width * scale);  //上传图片的宽度
                var Height = Convert.ToInt32(img.Height * scale);  //上传图片的高度
                                                                         // 创建位图，宽高为结果的宽高
                using Bitmap bmp = new Bitmap(Width, Height);
                // 创建画布
                using Graphics gp = Graphics.FromImage(bmp);

                // 以下两句代码，用来降低读取图片时，锯齿状内容影响画质。
                gp.InterpolationMode = InterpolationMode.High;
                gp.SmoothingMode = SmoothingMode.HighQuality;

                // 清除画布
                gp.Clear(Color.Transparent);
                // 压缩图片
                gp.DrawImage(img, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                MemoryStream pngStream;
                using (MemoryStream ms = new MemoryStream())
                {
                    // PNG keeps the transparent background from the Clear call. The bytes are
                    // copied out before the using block disposes ms.
                    bmp.Save(ms, ImageFormat.Png);

                    byte[] bmpBytes = new byte[ms.Length];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(bmpBytes, 0, Convert.ToInt32(ms.Length));
                    pngStream = new MemoryStream(bmpBytes);
                }
                images.Add(pngStream);
            }
            return images;
        }
        /// <summary>
        /// 把imageArr解码成MemoryStream
        /// </summary>
        /// <param name="imgByte">图片数组</param>
        /// <param name="dHeight">图片高度</param>
        /// <param name="dWidth">图片宽度</param>
        /// <param name="flag">压缩质量1-100</param>
        public static Stream GetPicThumbnail(byte[] imgByte, int dHeight, int dWidth, int flag)
        {
            // The source stream must stay open while iSource is in use, so iSource is disposed in
            // the finally below before this using closes the stream.
            using (var stream = new MemoryStream(imgByte))
            {
                var iSource = Image.FromStream(stream);
                // Captured before saving so that the fallback can reuse the source format.
                ImageFormat tFormat = iSource.RawFormat;
                // Width is passed before height to match GetZoomSize, even though this method
                // takes height first.
                Size size = GetZoomSize(new System.Drawing.Size(iSource.Width, iSource.Height), dWidth, dHeight);
                Bitmap bitmap = new Bitmap(size.Width, size.Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(iSource, new Rectangle(0, 0, size.Width, size.Height), 0, 0,
                        iSource.Width, iSource.Height, GraphicsUnit.Pixel);
                }

                MemoryStream ms = new MemoryStream();

                try
                {
                    //以下代码为保存图片时，设置压缩质量
                    if (JpegCodecInfo != null)
                    {
                        // The quality flag goes to the JPEG encoder, so the output is JPEG
                        // whatever the input format was.
                        bitmap.Save(ms, JpegCodecInfo, GetEncoderParameters(flag));
                    }
                    else
                    {
                        bitmap.Save(ms, tFormat);
                    }
                    // Rewound so the caller can read from the start; the caller owns the returned
                    // stream and must dispose it.
                    ms.Position = 0;
                }
                catch
                {
                    // Any save failure is swallowed and null is returned, so callers must check
                    // for null.
                    ms.Dispose();
                    ms = null;
                }
                finally
                {
                    iSource.Dispose();
                    bitmap.Dispose();
                }
                return ms;
            }
        }
        /// <summary>
        /// 按模版比例最大范围的压缩图片
        /// </summary>
        /// <param name="sSize">原始图片大小</param>
        /// <param name="dHeight">指定高度</param>
        /// <param name="dWidth">指定宽度</param>
        private static Size GetZoomSize(Size sSize, int dWidth, int dHeight)
        {
            int towidth = sSize.Width;
            int toheight = sSize.Height;

            // Only ever shrinks: an image already inside the box keeps its size. Cross-multiplying
            // compares aspect ratios without division. For 4000x3000 into 800x800, 3,200,000 >
            // 2,400,000, so the width becomes 800 and the height 800*3000/4000 = 600. Integer
            // division truncates, so uneven ratios can lose a pixel.
            if (sSize.Height > dHeight || sSize.Width > dWidth)
            {
                if ((sSize.Width * dHeight) > (sSize.Height * dWidth))
                {
                    towidth = dWidth;
                    toheight = (dWidth * sSize.Height) / sSize.Width;
                }
                else
                {
                    toheight = dHeight;
                    towidth = sSize.Width * dHeight / sSize.Height;
                }
            }
            return new Size(towidth, toheight);
        }
        /// <summary>
        /// 获取Jpeg图片压缩信息
        /// </summary>
        private static ImageCodecInfo GetJpegCodecInfo()
        {
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            ImageCodecInfo jpegCodecInfo = null;
            for (int i = 0; i < info.Length; i++)
            {
                // Exact, case-sensitive match on the description; the first match wins.
                if (info[i].FormatDescription.Equals("JPEG"))
                {
                    jpegCodecInfo = info[i];
                    break;
                }
            }

            return jpegCodecInfo;
        }

        /// <summary>
        /// 设置压缩的比例1-100
        /// </summary>
        private static EncoderParameters GetEncoderParameters(int flag)
        {
            // The parameterless EncoderParameters has one slot, and index 0 receives the quality
            // value.
            EncoderParameters eps = new EncoderParameters();
            long[] qy = new long[1];
            qy[0] = flag;
            EncoderParameter eParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
            eps.Param[0] = eParam;
            return eps;
        }

    }
}
