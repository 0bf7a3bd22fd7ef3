/*
 * Runs a one-shot uninstall from a single entry point. After a Yes answer it removes the shortcut,
 * the Start-menu folder and the registry entry, each in its own try block so that one failure does
 * not stop the rest. It then starts a separate shell that waits and deletes the folder this
 * executable runs from. The wait lets this process exit first, because Windows will not delete a
 * running executable's file.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace MelleRa
{
    static class UninstallerProgram
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            // Button2 makes No the default, so pressing Enter cancels, and RightAlign with
            // RtlReading lays out the right-to-left text.
            DialogResult result = MessageBox.Show(
                "هل أنت متأكد من إلغاء تثبيت تطبيق الأستاذ من جهازك؟\n(بياناتك السحابية ستظل محفوظة بأمان على حسابك)",
                "إلغاء تثبيت تطبيق الأستاذ",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2,
                MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);

            // Any answer other than Yes exits before anything is removed.
            if (result != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // Get installation folder (the folder where Uninstall.exe is located)
                string installFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');

                // 1. Delete Desktop Shortcut
                try
                {
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    string shortcutPath = Path.Combine(desktopPath, "تطبيق الأستاذ.lnk");
                    // A missing shortcut is skipped rather than treated as an error.
                    if (File.Exists(shortcutPath))
                    {
                        File.Delete(shortcutPath);
                    }
                }
                catch { }

                // 2. Delete Start Menu Folder & Shortcut
                try
                {
                    string startMenuPath = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
                    string melleRaFolder = Path.Combine(startMenuPath, "Programs", "MelleRa");
                    if (Directory.Exists(melleRaFolder))
                    {
                        Directory.Delete(melleRaFolder, true);
                    }
                }
                catch { }

                // 3. Delete Registry Keys (Windows Uninstall Registry)
                try
                {
                    // Passing false means a missing key raises no error, so a second run is
                    // harmless.
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\MelleRa", false);
                }
                catch { }

                // Success is shown even if the steps above failed, since their errors are
                // swallowed.
                MessageBox.Show(
                    "تم إلغاء تثبيت تطبيق الأستاذ بنجاح.",
                    "تطبيق الأستاذ",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);

                // 4. Schedule deletion of the entire install folder
                ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", 
                    "/C timeout /t 2 /nobreak >nul & rmdir /s /q \"" + installFolder + "\"");
                // The two-second wait covers this process's exit, and the quotes keep paths with
                // spaces intact.
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                // Windows will not remove a folder that is a process's working directory, so the
                // shell starts from the temp folder rather than inherit this process's.
                psi.WorkingDirectory = Path.GetTempPath();
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Only errors outside the inner blocks, such as a failure to start cmd.exe, reach
                // this dialog.
                MessageBox.Show(
                    "حدث خطأ أثناء إلغاء التثبيت:\n" + ex.Message,
                    "تطبيق الأستاذ",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }
}
