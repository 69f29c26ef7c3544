using System;
using System.Net;
using System.Net.NetworkInformation;

namespace CallaNia
{
   /// <summary>
   /// Tells whether the computer can reach the internet, so the cart offers Send only when the
   /// order mail can go out.
   /// </summary>
   public static class clsInternet
   {
      /// <summary>
      /// True when a network interface is up and the cart's mail server name resolves.
      /// </summary>
      public static bool ConnectionExists()
      {
         if (!NetworkInterface.GetIsNetworkAvailable())
         {
            return false;
         }
         try
         {
            return Dns.GetHostAddresses("smtp.gmail.com").Length > 0;
         }
         catch
         {
            return false;
         }
      }
   }
}
