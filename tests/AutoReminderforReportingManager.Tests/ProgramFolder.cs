using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

namespace AutoReminderforReportingManager.Tests
{
    /// <summary>
    /// The built program copied to a folder of its own, with only one job on and a SmartOffice.mdb made from
    /// SmartOffice.sql and the test's rows, run from that folder as its user runs it.
    /// </summary>
    public sealed class ProgramFolder : IDisposable
    {
        // "secret", encrypted as SMTPPassword is stored (TripleDES-ECB, key PLACEHOLDER_KEY1), made with openssl.
        public const string EncryptedPassword = "isR2nI6EKSk=";

        /// <summary>
        /// A new folder per instance keeps tests that xUnit runs in parallel from sharing one
        /// database or log.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "AutoReminder-" + Guid.NewGuid().ToString("N"));

        public ProgramFolder(string job, string rows)
        {
            // Single throws unless the test assembly carries exactly one ProgramOutput metadata
            // entry.
            string output = Path.GetFullPath(typeof(ProgramFolder).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ProgramOutput").Value);
            // Directories first, because File.Copy does not create a missing target folder.
            foreach (string dir in Directory.GetDirectories(output, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(Folder, Path.GetRelativePath(output, dir)));
            }
            // Not the database or the logs that a run by hand left there.
            foreach (string file in Directory.GetFiles(output, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".mdb") && !f.EndsWith("Log.txt")))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetRelativePath(output, file)));
            }

            string config = Path.Combine(Folder, "AutoReminderforReportingManager.dll.config");
            XDocument xml = XDocument.Load(config);
            foreach (XElement add in xml.Root.Element("appSettings").Elements("add"))
            {
                // Every other add, job or not, becomes "false", so job must match an appSettings
                // key exactly or nothing runs.
                add.SetAttributeValue("value", add.Attribute("key").Value == job ? "true" : "false");
            }
            xml.Save(config);

            // This call creates SmartOffice.mdb as a SQLite file, which the program's ReadWrite
            // connection needs; rows must follow the schema's column order.
            Scalar(File.ReadAllText(Path.Combine(Folder, "SmartOffice.sql")) + rows);
        }

        // A free port that the program's Convert.ToInt16(Port) takes: at most 32767.
        public static int FreePort()
        {
            // A random start spreads tests started at once; a port in use throws SocketException
            // and the next one is tried.
            for (int port = new Random().Next(10000, 30000); ; port++)
            {
                try
                {
                    TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        public string Log(string name)
        {
            return File.ReadAllText(Path.Combine(Folder, name));
        }

        public object Scalar(string sql)
        {
            // Without pooling the file handle is released on Dispose, so the program can open it
            // and the folder can be deleted.
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(Folder, "SmartOffice.mdb") + ";Pooling=False"))
            {
                db.Open();
                return new SqliteCommand(sql, db).ExecuteScalar();
            }
        }

        public void Run()
        {
            using (Process program = Process.Start(new ProcessStartInfo("dotnet", "AutoReminderforReportingManager.dll") { WorkingDirectory = Folder, RedirectStandardError = true }))
            {
                // Read before WaitForExit: a full stderr pipe would block the program and the wait
                // would never end.
                string errors = program.StandardError.ReadToEnd();
                program.WaitForExit();
                Assert.True(program.ExitCode == 0, errors);
            }
        }

        public void Dispose()
        {
            // Recursive, taking the copied program, database and logs with it.
            Directory.Delete(Folder, true);
        }
    }
}
