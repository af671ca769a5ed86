using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class ProcessEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Process FindByExePath(string exePath)
        {
            var processes = Process.GetProcesses();
            foreach(var p in processes)
            {
                // Reading Modules of another process can throw for access or bitness reasons; such a
                // process is skipped and the search goes on.
                ProcessModuleCollection modules;
                try
                {
                    modules = p.Modules;
                }
                catch (Exception)
                {
                    continue;
                }

                foreach(ProcessModule m in modules)
                {
                    // Full paths are compared ignoring case, and any loaded module counts, not
                    // just the main executable.
                    if(string.Compare(m.FileName, exePath, StringComparison.OrdinalIgnoreCase) != 0)
                        continue;

                    return p;
                }
            }

            return null;
        }
    }
}
