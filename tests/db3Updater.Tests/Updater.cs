using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace db3Updater.Tests
{
    /// <summary>Runs bin/db3Updater.exe as its callers do and makes the SQLite files it works on.</summary>
    internal static class Updater
    {
        public sealed class Result
        {
            public int ExitCode;
            public string Output;
            public string Error;
        }

        public static Process Start(params string[] args)
        {
            var info = new ProcessStartInfo("mono")
            {
                Arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db3Updater.exe") + "\" "
                            + string.Join(" ", args.Select(a => "\"" + a + "\"")),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.GetEncoding(852),
                StandardErrorEncoding = Encoding.GetEncoding(852),
            };
            return Process.Start(info);
        }

        public static Result Run(params string[] args)
        {
            using (var p = Start(args))
            {
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    throw new TimeoutException("db3Updater did not end");
                }
                // an exit code is one byte on Linux: -2 comes back as 254
                int code = p.ExitCode > 127 && p.ExitCode < 256 ? p.ExitCode - 256 : p.ExitCode;
                return new Result { ExitCode = code, Output = output, Error = error.Result };
            }
        }

        public static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "db3upd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void DeleteFolder(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(f, FileAttributes.Normal);
            }
            Directory.Delete(dir, true);
        }

        public static void Exec(string file, string sql, params object[] values)
        {
            using (var conn = new SQLiteConnection("Data Source=" + file))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static object Scalar(string file, string sql, params object[] values)
        {
            using (var conn = new SQLiteConnection("Data Source=" + file + ";Read Only=true"))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    return cmd.ExecuteScalar();
                }
            }
        }

        public static List<string> Column(string file, string sql)
        {
            var result = new List<string>();
            using (var conn = new SQLiteConnection("Data Source=" + file + ";Read Only=true"))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    using (var r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            result.Add(Convert.ToString(r.GetValue(0)));
                        }
                    }
                }
            }
            return result;
        }

        public static string SchemaVersion(string file)
        {
            return (string)Scalar(file, "select value from manifest where property = 'schemaVersion'");
        }

        public static bool IsReadOnly(string file)
        {
            return (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }
    }
}
