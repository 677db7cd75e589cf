// Stub: stands in for the Windows Script Host COM library (IWshRuntimeLibrary), which NuGet does
// not serve. It holds only what QuameNix.Tool.Impl calls, and writes a real shell link (.lnk) file
// whose target is given by an environment-variable data block.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string Arguments { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private const uint HasName = 0x4, HasWorkingDir = 0x10, HasArguments = 0x20, HasIconLocation = 0x40, IsUnicode = 0x80, HasExpString = 0x200;
        private readonly string _path;

        public WshShortcut(string path)
        {
            _path = path;
        }

        public string TargetPath { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";
        public int WindowStyle { get; set; } = 1;
        public string Description { get; set; } = "";
        public string IconLocation { get; set; } = "";
        public string Arguments { get; set; } = "";

        public void Save()
        {
            // "file,index" names an icon inside a file.
            string iconFile = IconLocation ?? "";
            int iconIndex = 0;
            int comma = iconFile.LastIndexOf(',');
            if (comma >= 0 && int.TryParse(iconFile.Substring(comma + 1), out iconIndex))
            {
                iconFile = iconFile.Substring(0, comma);
            }

            uint flags = IsUnicode | HasExpString;
            flags |= string.IsNullOrEmpty(Description) ? 0 : HasName;
            flags |= string.IsNullOrEmpty(WorkingDirectory) ? 0 : HasWorkingDir;
            flags |= string.IsNullOrEmpty(Arguments) ? 0 : HasArguments;
            flags |= string.IsNullOrEmpty(iconFile) ? 0 : HasIconLocation;

            using BinaryWriter w = new BinaryWriter(File.Create(_path));
            // ShellLinkHeader: size, CLSID, flags, attributes, three times, file size, icon
            // index, show command, hot key and reserved fields.
            w.Write(0x4C);
            w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            w.Write(flags);
            w.Write(0);
            w.Write(new byte[24]);
            w.Write(0);
            w.Write(iconIndex);
            w.Write(WindowStyle);
            w.Write((ushort)0);
            w.Write(new byte[10]);
            // StringData, in the order the format fixes.
            foreach (string text in new[] { Description, WorkingDirectory, Arguments, iconFile })
            {
                if (!string.IsNullOrEmpty(text))
                {
                    w.Write((ushort)text.Length);
                    w.Write(Encoding.Unicode.GetBytes(text));
                }
            }
            // EnvironmentVariableDataBlock holding the target, then the terminal block.
            w.Write(0x314);
            w.Write(0xA0000001);
            w.Write(Fixed(Encoding.ASCII.GetBytes(TargetPath ?? ""), 260));
            w.Write(Fixed(Encoding.Unicode.GetBytes(TargetPath ?? ""), 520));
            w.Write(0);
        }

        private static byte[] Fixed(byte[] text, int size)
        {
            byte[] field = new byte[size];
            Array.Copy(text, field, Math.Min(text.Length, size - 2));
            return field;
        }
    }
}
