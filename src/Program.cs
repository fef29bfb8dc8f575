/*
 * Runs one installer helper command, chosen by the first argument, and prints its result on
 * standard output. Main lowercases the command and checks it against closeddm, sha256, getlanguage
 * and checkfreespace in turn. Each branch reads an optional second argument and passes any path
 * through Validator.SecurityPathFilter before using it. It then prints a plain token: a hash,
 * "null", a language code, "pass" or "fail". Getlanguage maps the user's first preferred Windows
 * language to a short code, and GetChecksum hashes a file with SHA-256. killProcess asks running
 * DDM processes to quit through a given executable, then ends any still left after one second.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace InstallerHelper
{
    static class Program
    {
        public static string RootAppPath = @"C:\ProgramData\Northwind Display Manager";
        static string user = Environment.UserName;
        static string userDirPath = Path.Combine(RootAppPath, user);
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments nothing is printed and the helper returns at once.
            if (args.Length == 0)
            {
                return;
            }

            // Commands match regardless of case, and the checks below are separate ifs, so an
            // unrecognized command prints nothing.
            string input = args[0].ToLower();

            if (input == "closeddm")
            {
                string ddmPath = "";
                if (args.Length > 1)
                {
                    // A non-empty path makes killProcess launch that executable to request the
                    // exit; an empty one makes it kill DDM directly.
                    ddmPath = args[1] ?? "";

                }
                killProcess(ddmPath);
            }
            if (input == "sha256")
            {
                string inputfile = "";
                if (args.Length > 1)
                {

                    inputfile = args[1];
                }
                if (!inputfile.Equals(""))
                {
                    var filePath = Validator.SecurityPathFilter(inputfile);
                    if (File.Exists(filePath))
                    {
                        // Prints the hash as 64 uppercase hex digits.
                        Console.WriteLine(GetChecksum(filePath));
                    }
                    else { Console.WriteLine("null"); }

                }
                else
                {

                    // With no path given, the relative name resolves against the current working
                    // directory.
                    if (File.Exists("DDM.exe"))
                    {
                        Console.WriteLine(GetChecksum("DDM.exe"));
                    }
                    else { Console.WriteLine("null"); }

                }
            }

            if (input == "getlanguage")
            {
                string lan = "";
                // A failed lookup is retried once with the same arguments. Whatever lan then holds
                // is printed: "en" if the failure came after the default was set, or an empty line
                // if it came earlier.
                if (!Getlanguage(args, ref lan))
                {
                    Getlanguage(args, ref lan);
                }
                Console.WriteLine(lan);
            }

            if (input == "checkfreespace")
            {
                string tmpDirPath = "";
                if (args.Length > 1)
                {
                    tmpDirPath = args[1];
                }
                long free = 0;
                if (!tmpDirPath.Equals(""))
                {
                    String strWorkPath = Validator.SecurityPathFilter(tmpDirPath);
                    FileInfo workPathInfo = new FileInfo(strWorkPath);
                    var strRoot = Path.GetPathRoot(workPathInfo.FullName);
                    foreach (DriveInfo d in DriveInfo.GetDrives())
                    {
                        // Takes the ready drive whose name occurs in the target's root, for
                        // example root "C:\" matches drive "C:\". If no drive matches, free stays
                        // 0 and the result is "fail".
                        if (d.IsReady == true && strRoot.ToLower().Contains(d.Name.ToLower()))
                        {
                            free = d.AvailableFreeSpace;
                        }
                    }
                    // Integer division turns bytes into MiB. Exactly 200 MiB (209,715,200 bytes)
                    // gives 200 and fails, so at least 201 MiB is needed to pass.
                    long freespaceinmb = free / 1048576;

                    if (freespaceinmb > 200)
                    {
                        Console.WriteLine("pass");
                    }
                    else
                    {
                        Console.WriteLine("fail");
                    }
                }
                else
                {

                    Console.WriteLine("fail");
                }
            }

            Application.Exit();
        }
        public static bool Getlanguage(string[] args, ref string lan)
        {
            string filename = "lan.txt";

            try
            {
                List<string> preferedUserLanguages = Windows.System.UserProfile.GlobalizationPreferences.Languages.ToList();
                if (args.Length > 1)
                {
                    filename = args[1] + @"\" + filename;
                }
                // The default is set before indexing, so an empty language list throws at [0], is
                // caught, and returns false with lan still "en".
                lan = "en";
                string lanCode = preferedUserLanguages[0].ToLower();

                // The first substring match wins, in this order, and a code containing none of
                // these fragments keeps "en". For example, "de-DE" becomes "de-de" and yields
                // "de".
                if (lanCode.Contains("en"))
                {
                    lan = "en";
                }
                else if (lanCode.Contains("de"))
                {
                    lan = "de";
                }
                else if (lanCode.Contains("es"))
                {
                    lan = "es";
                }
                else if (lanCode.Contains("fr"))
                {
                    lan = "fr";
                }
                else if (lanCode.Contains("ja"))
                {
                    lan = "ja";
                }
                else if (lanCode.Contains("pt"))
                {
                    lan = "pt";
                }
                else if (lanCode.Contains("ru"))
                {
                    lan = "ru";
                }
                else if (lanCode.Contains("zh-hant"))
                {
                    lan = "zh-hant";
                }
                else if (lanCode.Contains("zh"))
                {
                    lan = "zh";
                }
                else if (lanCode.Contains("it"))
                {
                    lan = "it";
                }
                else if (lanCode.Contains("ko"))
                {
                    lan = "ko";
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string GetChecksum(string file)
        {
            var filePath = Validator.SecurityPathFilter(file);
            if (File.Exists(filePath))
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    using (var sha = new SHA256Managed())
                    {
                        // BitConverter gives dash-separated byte pairs. Removing the dashes leaves
                        // 64 hex characters for the 32-byte hash.
                        return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
                    }
                }
            }
            // Returns null when the filtered path names no existing file.
            return null;
        }

        public static void killProcess(string ddmpath)
        {
            var ddm_path = Validator.SecurityPathFilter(ddmpath);

            // Process names omit ".exe", so this finds every running DDM.exe.
            var processes = Process.GetProcessesByName("DDM");
            foreach (Process p in processes)
            {
                if (p.ProcessName == "DDM")
                {
                    // When a path is given, the executable is started once per running DDM
                    // instance with the exit switch, instead of killing that instance.
                    if (ddm_path.Length > 0)
                    {
                        Process p2 = new Process();
                        p2.StartInfo.FileName = ddm_path;
                        p2.StartInfo.Arguments = "/uninstallexitddm";
                        p2.Start(); 

                    }
                    else
                    {
                        // A process that exits, or is already exiting, after it is listed can't be
                        // killed, and needs no more.
                        try { p.Kill(); }
                        catch (InvalidOperationException) { }
                        catch (Win32Exception) { }
                    }
                }
            }
            // Gives the requested exits one second to finish; any DDM still running after that is
            // ended by force.
            Thread.Sleep(1000);
            foreach (Process p in Process.GetProcessesByName("DDM"))
            {
                if (p.ProcessName == "DDM")
                {
                    try { p.Kill(); }
                    catch (InvalidOperationException) { }
                    catch (Win32Exception) { }
                }
            }
        }
    }
}
