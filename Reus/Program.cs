using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Steamworks;

namespace Reus
{
    static class Program
    {
        private readonly static Int32 minimumLogMinutes = 2;

        [DllImport("user32.dll")]
        private static extern Boolean SetProcessDPIAware();

        [STAThread]
        static void Main(string[] args)
        {
#if !__MACOS__
            if (OperatingSystem.IsWindows() && Environment.OSVersion.Version.Major >= 6)
            {
                SetProcessDPIAware();
            }
#endif
            AppDomain.CurrentDomain.UnhandledException+=WriteReport;

            if (!Steam.Initialize())
            {
                Console.Error.WriteLine("Steam Error: The steam version of the game cannot run without Steam being active. If Steam is started, try restarting steam. Then try restarting your computer.");
                return;
            }

            if (Steam.GetUserAccountID() == 0)
            {
                Console.Error.WriteLine("Steam Error: You must be logged in to Steam to play Reus. Please login and restart the game.");
                return;
            }

            if (Debugger.IsAttached)
            {
                ActualMain();
            }
            else
            {
                Thread.CurrentThread.Name = "Main";
                ActualMain();

                Steam.Shutdown();
            }
        }

        private static void WriteReport(Object sender, UnhandledExceptionEventArgs e)
        {
            var reportTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");

            var reportName = "errorReport " + reportTimeStamp + " ({0}).txt";

            var i = 1;
            while (File.Exists(String.Format(reportName, i))) i++;

            reportName = String.Format(reportName, i);

            using (var report = File.CreateText(reportName))
            {
                var error = e.ExceptionObject.ToString();
                var threadName = Thread.CurrentThread.Name;

                if (String.IsNullOrEmpty(threadName)) threadName = "Unnamed";
                report.WriteLine("Version: {0}\r\nThread: {1}\n", typeof(Program).Assembly.GetName().Version, threadName);
                report.WriteLine(error);
                report.WriteLine("");

                var trace = new StackTrace(true);
                for (var j = 1; j < trace.FrameCount; j++)
                {
                    var frame = trace.GetFrame(j);
                    report.WriteLine("0x{0:x4} {1}->{2}.{3}", frame.GetILOffset(), frame.GetMethod().Module, frame.GetMethod().DeclaringType.FullName, frame.GetMethod().Name);
                }
            }

            if (!Debugger.IsAttached)
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        private static void ActualMain()
        {
            using (var application = new Application())
            {
                application.Run();
            }
        }
    }


}
