// Stand-in for the Xbox 360 devkit's COM library (XDevkit): consoles are not reached; each named
// console reports as running the program it was last rebooted into.
using System.Collections.Generic;

namespace XDevkit
{
    public enum XboxRebootFlags
    {
        Title = 0,
        Wait = 1,
        Cold = 2,
        Warm = 4,
        Stop = 8
    }

    public struct XBOX_PROCESS_INFO
    {
        public uint ProcessId;
        public string ProgramName;
    }

    public interface IXboxConsole
    {
        XBOX_PROCESS_INFO RunningProcessInfo { get; }

        void Reboot(string name, string mediaDirectory, string cmdLine, XboxRebootFlags flags);
    }

    public interface IXboxManager
    {
        IXboxConsole OpenConsole(string xboxName);

        string TranslateError(int hresult);
    }

    public class XboxManager : IXboxManager
    {
        private static readonly Dictionary<string, string> running = new Dictionary<string, string>();

        public IXboxConsole OpenConsole(string xboxName)
        {
            return new XboxConsole(xboxName);
        }

        public string TranslateError(int hresult)
        {
            return string.Format("XDevkit error 0x{0:X8}", hresult);
        }

        private class XboxConsole : IXboxConsole
        {
            private readonly string name;

            public XboxConsole(string name)
            {
                this.name = name;
            }

            public XBOX_PROCESS_INFO RunningProcessInfo
            {
                get
                {
                    lock (running)
                    {
                        string program;
                        running.TryGetValue(name, out program);
                        return new XBOX_PROCESS_INFO { ProgramName = program ?? string.Empty };
                    }
                }
            }

            public void Reboot(string programName, string mediaDirectory, string cmdLine, XboxRebootFlags flags)
            {
                lock (running)
                {
                    running[name] = programName;
                }
            }
        }
    }
}
