using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EDLClassLib
{
  /// <summary>
  /// Picture files: their names, saving (whole, or split into colour and grey alpha) and reading a
  /// pixel back.
  /// </summary>
  public static class MyImageFile
  {
    public const string FileExt = ".png";

    /// <summary>
    /// The colour picture's name: fileName itself, or with "_2" before the extension for the
    /// second picture of the same capture.
    /// </summary>
    public static string MakeBitmapFileName(string fileName, bool second)
    {
      return second ? AddSuffix(fileName, "_2") : fileName;
    }

    /// <summary>
    /// The grey alpha picture's name, beside the colour picture of the same pair.
    /// </summary>
    public static string MakeAlphaBitmapFileName(string fileName, bool second)
    {
      return AddSuffix(MakeBitmapFileName(fileName, second), "_a");
    }

    /// <summary>
    /// The picture of one mip level of a texture.
    /// </summary>
    public static string MakeTextureBitmapFileName(string fileName, int mip)
    {
      return Path.ChangeExtension(fileName, null) + "_mip" + mip + FileExt;
    }

    public static void Save(string fileName, BitmapSource bitmap)
    {
      PngBitmapEncoder encoder = new PngBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(bitmap));
      using (FileStream stream = new FileStream(fileName, FileMode.Create))
      {
        encoder.Save(stream);
      }
    }

    /// <summary>
    /// Saves the colour channels to MakeBitmapFileName and the alpha channel, as a grey picture,
    /// to MakeAlphaBitmapFileName.
    /// </summary>
    public static void SaveSplit(string fileName, BitmapSource bitmap, bool second)
    {
      FormatConvertedBitmap bgra = new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0);
      int width = bgra.PixelWidth;
      int height = bgra.PixelHeight;
      byte[] pixels = new byte[width * height * 4];
      bgra.CopyPixels(pixels, width * 4, 0);
      byte[] alpha = new byte[width * height];
      for (int i = 0; i < alpha.Length; i++)
      {
        alpha[i] = pixels[4 * i + 3];
      }
      BitmapSource colour = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgr32, null, pixels, width * 4);
      BitmapSource grey = BitmapSource.Create(width, height, 96, 96, PixelFormats.Gray8, null, alpha, width);
      Save(MakeBitmapFileName(fileName, second), colour);
      Save(MakeAlphaBitmapFileName(fileName, second), grey);
    }

    /// <summary>
    /// The colour of the pixel at pos (in pixels) of bitmap.
    /// </summary>
    public static Color PickColor(BitmapSource bitmap, Point pos)
    {
      FormatConvertedBitmap bgra = new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0);
      byte[] pixel = new byte[4];
      bgra.CopyPixels(new Int32Rect((int)pos.X, (int)pos.Y, 1, 1), pixel, 4, 0);
      return Color.FromArgb(pixel[3], pixel[2], pixel[1], pixel[0]);
    }

    private static string AddSuffix(string fileName, string suffix)
    {
      return Path.ChangeExtension(fileName, null) + suffix + Path.GetExtension(fileName);
    }
  }
}
