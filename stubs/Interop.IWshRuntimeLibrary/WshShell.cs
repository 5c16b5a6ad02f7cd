// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary), which no registry serves
// and which needs Windows (wshom.ocx). Written from the project's callers: only the members they
// call. A Windows shortcut (.lnk) cannot be made on this machine: the shortcut object takes its
// settings, and saving it fails.
using System;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>A shortcut object for the .lnk file at pathLink (nothing is written until Save).</summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string Description { get; set; }
        public string WorkingDirectory { get; set; }
        public int WindowStyle { get; set; }

        public void Save()
        {
            throw new PlatformNotSupportedException("Windows shortcuts (.lnk) cannot be created on this machine: " + FullName);
        }
    }
}
