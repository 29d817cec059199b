/*
 * Updates an application in place by ending its running instances, downloading a fixed list of
 * files from a base URL into the current directory, and starting the application again. Each file
 * is saved with a .tmp suffix first and replaces the existing copy only after its download
 * completes, so a failed download leaves the old file untouched. A failure on one file waits for a
 * key press and then continues with the next file.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace AlvaLin
{
    class Program
    {
        static void Main(string[] args)
        {
            // The running instances are ended first so the executable and DLLs are not held open
            // while they are deleted and replaced.
            var processes = Process.GetProcessesByName("BeldeBex.Win");
            foreach (var process in processes)
            {
                process.Kill();
            }
            Console.WriteLine(@"
                    ____   ____.__        __ __________               ______________________________ 
                    \   \ /   /|__| _____/  |\______   \____   __ __  \_   _____|______   \______   \
                     \   Y   / |  |/ __ \   __\       _|__  \ |  |  \  |    __)_ |       _/|     ___/
                      \     /  |  \  ___/|  | |    |   \/ __ \|  |  /  |        \|    |   \|    |    
                       \___/   |__|\___  >__| |____|_  (____  /____/  /_______  /|____|_  /|____|    
                                       \/            \/     \/                \/        \/           
            ");
            Thread.Sleep(1000);
            var url = "https://raw.githubusercontent.com/example-owner/app-releases/master/";
            // The base URL is joined to each file name by plain concatenation, so an override must
            // end with a slash, e.g. ".../master/" + "Model.xafml".
            if (args.Length > 0) url = args[0];
            Console.WriteLine("Bat dau thuc hien tai file tu: " + url);
            Console.WriteLine("-------------------------------");

            var fileNames = new string[] { "MySql.Data.dll", "Telegram.Bot.dll", "MELNERAUtilities.dll", "BeldeBex.Win.exe", "BeldeBex.Module.dll", "BeldeBex.Module.Win.dll", "Model.xafml", "ModelAssembly.dll", "ModulesVersionInfo" };
            foreach (var file in fileNames)
            {
                var appPath = Environment.CurrentDirectory;
                var dest = appPath + string.Format(@"\{0}", file);
                var urlDow = url + file;
                try
                {
                    Console.WriteLine("Bat dau tai file " + file);
                    Uri uri = new Uri(urlDow);

                    ServicePointManager.Expect100Continue = true;
                    // This assignment replaces the process-wide protocol set rather than adding
                    // TLS 1.2 to it, and it must happen before the request is made.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    WebClient Client = new WebClient();
                    Client.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/46.0.2490.33 Safari/537.36");

                    Client.DownloadFile(uri, dest + ".tmp");
                    if(File.Exists(dest))
                    {
                        File.Delete(dest);
                    }
                    File.Move(dest + ".tmp", dest);
                    Console.WriteLine("Hoan thanh tai file: " + file);
                    Console.WriteLine("-------------------------------");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Phat sinh loi: " + ex);
                    Console.WriteLine(ex);
                    // The program blocks here until a key is pressed, which keeps the error on
                    // screen.
                    Console.ReadKey();
                }
            }
            Thread.Sleep(3000);
            // The name is relative, so the launch relies on the current directory still being the
            // one the files were written to.
            Process.Start("BeldeBex.Win.exe");
        }
    }
}
