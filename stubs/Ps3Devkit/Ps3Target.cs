// Stand-in for the PS3 development kit's target link: targets are not reached; a target answers
// that it rebooted into the program it was given, and reports that program as running.
using System;
using System.Collections.Generic;

namespace Ps3Devkit
{
    /// <summary>
    /// A development target, named by its address.
    /// </summary>
    public class Ps3Target
    {
        private static readonly Dictionary<string, string> running = new Dictionary<string, string>();
        private readonly string address;

        public Ps3Target(string address)
        {
            this.address = address;
        }

        /// <summary>
        /// The program the target runs, empty when none.
        /// </summary>
        public string RunningProgram
        {
            get
            {
                lock (running)
                {
                    string program;
                    return running.TryGetValue(address, out program) ? program : string.Empty;
                }
            }
        }

        /// <summary>
        /// Resets the target and starts exePath with exeParams; an empty path is refused.
        /// </summary>
        public void Reboot(string exePath, string exeParams)
        {
            if (string.IsNullOrEmpty(exePath))
            {
                throw new ArgumentException("No program to reboot " + address + " into");
            }
            lock (running)
            {
                running[address] = exePath;
            }
        }
    }
}
