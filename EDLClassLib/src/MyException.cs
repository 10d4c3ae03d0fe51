/*
 * Carries an error message in its own Text property. It also shows error boxes that add the
 * program's version and build timestamp.
 */
using System;
using System.Windows;

namespace EDLClassLib
{

public class MyException : Exception
{
  private string text;

  public MyException(string str)
  {
    text = str;
  }

  public string Text
  {
    get { return text; }
  }

  public static void ExceptionMsg(string msg)
  {
    string timeStamp = null;
    // The timestamp is worked out from the build and revision numbers of the entry assembly's
    // version.
    Version verStamp = MyUtils.GetProductVersion(out timeStamp);

    string str = "\nError\n\n" + msg +
        "\n\nVersion\t= " + verStamp +
        "\nBuilt\t= " + timeStamp + "\n";

    MessageBox.Show(str,
                    MyUtils.GetProductName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
  }
}
}
