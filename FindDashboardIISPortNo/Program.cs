/*
 * Prints the port of the first http binding of the IIS site named by the first argument, read
 * through ServerManager.
 */
using System;

namespace FindDashboardIISPortNo
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any exception, including a missing argument, is caught and ends the program with no
            // output.
            try
            {
                string strPortNo = string.Empty;
                string strSiteName = args[0];
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager())
                {
                    foreach (var site in serverManager.Sites)
                    {
                        if (site.Name == strSiteName)
                        {
                            foreach (var binding in site.Bindings)
                            {
                                //Protocal can be http,https,ftp,etc.
                                if (binding.Protocol == "http")
                                {
                                    strPortNo = binding.BindingInformation;
                                    int lastColon = strPortNo.LastIndexOf(':');
                                    // For "*:8080:" lastColon is 6 and the search from index 5
                                    // finds the colon at 1, so start is 2 and the substring of
                                    // length 4 is "8080".
                                    int start = strPortNo.LastIndexOf(':', lastColon - 1) + 1;
                                    strPortNo = strPortNo.Substring(start, lastColon - start);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Printed even when no site or http binding matched, giving an empty line.
                Console.WriteLine(strPortNo);
            }
            catch (Exception)
            {
            }
        }
    }
}
