/*
 * Finds the PostgreSQL port by scanning configuration files for a line that begins with "port" and
 * returning its value as a string. ResolvePgPort first reads the other configuration file in the
 * same directory as the given path. It falls back to postgresql.conf in that directory when the
 * first file is missing or yields no value. ResolvePgPortFile does the line scan for a single
 * file.
 */
using System;
using System.IO;

namespace db3Updater {
    class PostgresConfig {

        public static string ResolvePgPort(string postgressqlconfPath) {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+ResolvePgPort|{DateTime.Now:o}|{postgressqlconfPath}");
            string result;
            // Only the directory of the given path is used, and the file name itself is ignored;
            // both candidate files are looked up in that directory.
            var dir = Path.GetDirectoryName(postgressqlconfPath);
            var cgmserverConfPath = Path.Combine(dir, @"cgmserver.conf");
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|cgmserverConfPath|{DateTime.Now:o}|{cgmserverConfPath}");
            string resultValvivex = null;
            if (File.Exists(cgmserverConfPath)) {
                resultValvivex = ResolvePgPortFile(cgmserverConfPath);
            } else {
                System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|cgmserverConfPath NOT exists|{DateTime.Now:o}|{cgmserverConfPath}");
            }

            // A null or blank value from the first file, including when that file is absent, falls
            // through to postgresql.conf, which is opened without an existence check.
            if (string.IsNullOrWhiteSpace(resultValvivex)) {
                result=ResolvePgPortFile(Path.Combine(dir, @"postgresql.conf"));
            } else {
                result = resultValvivex;

            }
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-ResolvePgPort|{DateTime.Now:o}|{postgressqlconfPath}|{result}");
            return result;
        }

        public static string ResolvePgPortFile(string postgressqlconfPath) {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|+ResolvePgPortFile|{DateTime.Now:o}|{postgressqlconfPath}");
            string result = null;
            using (StreamReader sr = new StreamReader(postgressqlconfPath)) {
                String line = sr.ReadLine();
                while (line != null) {
                    // The match is case-insensitive and anchored at the line start, so an indented
                    // line or a commented "#port" line does not match; the first matching line
                    // wins.
                    if (line.ToLower().StartsWith("port")) {
                        // Takes the text between the first '=' and any following '=', then cuts
                        // off a trailing comment: "port = 5433  # local" gives "5433".
                        result = line.Split('=')[1].Split('#')[0].Trim();
                        break;
                    }
                    line = sr.ReadLine();
                }

            }
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                $"[{ssIntf.DisplayName}]|-ResolvePgPortFile|{DateTime.Now:o}|{postgressqlconfPath}");
            // Null when no line starts with "port".
            return result;
        }

        /// <summary>
        /// Default value "1" leaves the trace switch enabled unless configuration overrides it; the
        /// switch name is the lowercased class name.
        /// </summary>
        private static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(PostgresConfig).Name.ToLowerInvariant(), "aktualizace readwrite db3 napr. b2bdb.db3, ecommunication.db3", "1");
    }
}
