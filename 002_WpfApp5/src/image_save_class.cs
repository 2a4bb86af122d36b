/*
 * Loads a PDF with PdfiumViewer and renders each page at 300 dpi. Each page is saved as a JPEG at
 * jpg_path with quality 100. The work happens only when no file exists at jpg_path. Load, render
 * and save errors are caught and shown in the main window's text box through its dispatcher.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;

namespace WpfApp5
{
    public class image_save_class
    {
        public static void image_save(string path, string imgName, string jpg_path, string page_st, MainWindow _Form1)
        {

            //上書き確認
            if (File.Exists(jpg_path))
            {
                // An existing file is noted only on the console, not in the text box.
                Console.WriteLine(jpg_path + "重複をスルーします。");
            }


            // 存在していない場合のみ
            if (!File.Exists(jpg_path))
            {

                try
                {
                    //PDFドキュメント読み込みクラスのインスタンス作成
                    using (PdfiumViewer.PdfDocument pdfDoc = PdfiumViewer.PdfDocument.Load(path))
                    {
                        // Pages are zero-based, so a three-page document renders pages 0, 1 and 2.
                        for (int page = 0; page < pdfDoc.PageCount; page++)
                        {
                            //解像度設定
                            int resolution = 300;

                            //イメージ生成
                            using (System.Drawing.Image image = pdfDoc.Render(page, resolution, resolution, PdfiumViewer.PdfRenderFlags.CorrectFromDpi))
                            {
                                //jpeg用の画像コーデック情報取得
                                System.Drawing.Imaging.ImageCodecInfo jpgCodec = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);

                                //品質パラメータ設定
                                System.Drawing.Imaging.EncoderParameters encParams = new System.Drawing.Imaging.EncoderParameters(1);
                                // Quality is a long value on a scale of 0 to 100, and 100 asks for
                                // the least compression.
                                encParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);

                                //保存
                                image.Save(jpg_path, jpgCodec, encParams);

                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are reported rather than rethrown, so the caller continues.
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), ex.Message, 2);
                }

            }

        }
    }
}
