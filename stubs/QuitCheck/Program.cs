// Stand-in for the vendor's QuitCheck.exe plug-in, which the program starts from its Plugin
// folder when it exits: "QuitCheck.exe 1 <pid> <milliseconds>". It waits up to the given time
// for that process to end and ends it otherwise.
using System;
using System.Diagnostics;

namespace RENSATRA.QQAssistant.Stubs
{
    static class QuitCheck
    {
        static void Main(string[] args)
        {
            try
            {
                Process process = Process.GetProcessById(int.Parse(args[1]));
                if (!process.WaitForExit(int.Parse(args[2])))
                {
                    process.Kill();
                }
            }
            catch (ArgumentException)
            {
                // The process has already ended.
            }
        }
    }
}
