/*
 * Runs the built Uninstall.exe as a user would, from an install folder in a fresh temporary folder
 * that holds HOME, under mono, its dialogs answered with xdotool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace MelleRa
{
    public class UninstallerProgramTests : IDisposable
    {
        // Mono keeps the key as a folder under ~/.mono/registry and takes the Start menu from the
        // working directory.
        const string Key = "home/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/uninstall/mellera";
        const string Shortcut = "home/Desktop/تطبيق الأستاذ.lnk";
        const string StartMenuFolder = "Programs/MelleRa";

        static readonly string Source = Path.Combine(AppContext.BaseDirectory, "../../../..");
        readonly string root = Directory.CreateTempSubdirectory().FullName;
        Process program;

        void Start(string installFolder, bool withItems, bool withStubs)
        {
            Directory.CreateDirectory(Path.Combine(root, "home/Desktop"));
            if (withItems)
            {
                File.WriteAllText(Path.Combine(root, Shortcut), "");
                Directory.CreateDirectory(Path.Combine(root, StartMenuFolder));
                Directory.CreateDirectory(Path.Combine(root, Key));
            }
            string exe = Path.Combine(Directory.CreateDirectory(Path.Combine(root, installFolder)).FullName, "Uninstall.exe");
            File.Copy(Path.Combine(Source, "src/bin/Debug/net48/Uninstall.exe"), exe);

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\"");
            // The Start menu is taken from the working directory; without the items the program
            // starts from its own folder, as a double-click does.
            psi.WorkingDirectory = withItems ? root : Path.GetDirectoryName(exe);
            psi.Environment["HOME"] = Path.Combine(root, "home");
            if (withStubs)
            {
                psi.Environment["PATH"] = Path.Combine(Source, "stubs") + ":" + psi.Environment["PATH"];
            }
            program = Process.Start(psi);
        }

        static string Xdotool(string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo("xdotool", arguments);
            psi.RedirectStandardOutput = true;
            Process xdotool = Process.Start(psi);
            Assert.True(xdotool.WaitForExit(30000), "no window for: xdotool " + arguments);
            return xdotool.StandardOutput.ReadToEnd();
        }

        // Clicks the button once its dialog shows, then waits for that dialog to go, so that the
        // next search finds the next dialog.
        static void Click(string button)
        {
            string search = " --onlyvisible --name ^" + button + "$";
            string window = Xdotool("search --sync" + search).Split('\n')[0];
            Xdotool("mousemove --window " + window + " 5 5 click 1");
            for (int i = 0; i < 300 && Array.IndexOf(Xdotool("search" + search).Split('\n'), window) >= 0; i++)
            {
                Thread.Sleep(100);
            }
        }

        bool Stands(string path)
        {
            return Path.Exists(Path.Combine(root, path));
        }

        [Fact]
        public void NoRemovesNothing()
        {
            Start("inst", true, false);
            Xdotool("search --sync --onlyvisible --name ^No$");
            Xdotool("key Return");

            Assert.True(program.WaitForExit(30000));
            Assert.True(Stands(Shortcut) && Stands(StartMenuFolder) && Stands(Key) && Stands("inst"));
        }

        [Fact]
        public void YesRemovesTheItemsAndShowsTheErrorWithoutCmd()
        {
            Start("inst", true, false);
            Click("Yes");
            Click("OK");
            Click("OK");

            Assert.True(program.WaitForExit(30000));
            Assert.False(Stands(Shortcut) || Stands(StartMenuFolder) || Stands(Key));
            Assert.True(Stands("inst"));
        }

        [Fact]
        public void YesWithCmdDeletesTheInstallFolder()
        {
            Start("my app", false, true);
            Click("Yes");
            Click("OK");

            Assert.True(program.WaitForExit(30000));
            Thread.Sleep(5000);
            Assert.False(Stands("my app"));
        }

        public void Dispose()
        {
            // A test that fails leaves its dialog open: close it before the next test looks.
            if (!program.HasExited)
            {
                program.Kill();
            }
            Directory.Delete(root, true);
        }
    }
}
