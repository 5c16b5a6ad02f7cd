/*
 * Draws the text in the "t" query value as a PNG QR code. An empty t, or a width or height above
 * 2000, gets status 400; a missing or non-numeric w or h defaults to 200. MultiFormatWriter
 * encodes the text at error correction level M into a bit matrix, and BarcodeWriter renders that
 * matrix as an image, which is saved into a memory stream and copied to the response.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using ZXing;
using ZXing.Common;
using ZXing.QrCode.Internal;

namespace ZalvoLio.Web.Handlers
{
    public class QrCodeHandler : IHttpHandler
    {
        private const int MaxSize = 2000;
        public void ProcessRequest(HttpContext context)
        {
            MultiFormatWriter write = new MultiFormatWriter();
            string text = context.Request["t"];

            if (string.IsNullOrEmpty(text))
            {
                context.Response.StatusCode = 400;
                return; ;
            }

            // ASP.NET has already decoded query values once, so this decodes a second time; e.g. a
            // sent "a%252B" arrives as "a%2B" and becomes "a+".
            text = HttpContext.Current.Server.UrlDecode(text);

            int w;
            if (!int.TryParse(context.Request["w"], out w))
            {
                w = 200;
            }

            int h;
            if (!int.TryParse(context.Request["h"], out h))
            {
                h = 200;
            }

            // Caps each side at MaxSize pixels.
            if (w > MaxSize || h > MaxSize)
            {
                context.Response.StatusCode = 400;
                return;
            }

            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.M);
            BitMatrix bitMatrix = write.encode(text, BarcodeFormat.QR_CODE, w, h,hints);

            using (var ms = new MemoryStream())
            {
                BarcodeWriter writer = new BarcodeWriter();
                writer.Write(bitMatrix).Save(ms,ImageFormat.Png);

                context.Response.ContentType = "image/png";
                // GetBuffer returns the stream's whole underlying array, which can be longer than
                // the image, so the write is bounded by ms.Length.
                context.Response.OutputStream.Write(ms.GetBuffer(), 0, (int)ms.Length); ;
            }
        }

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }
}
