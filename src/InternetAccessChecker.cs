/*
 * Returns true when opening a read stream to a fixed web address succeeds, and false on any
 * exception.
 */
using System.Net;

public static class InternetAccessChecker
{
  public static bool CheckForInternetConnection()
  {
    try
    {
      using (var client = new WebClient())
      {
        using (client.OpenRead("http://www.google.com"))
        {
          return true;
        }
      }
    }
    catch (System.Exception)
    {
      return false;
    }
  }
}
