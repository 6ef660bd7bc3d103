/*
 * Parses one colon-separated service record, reading the fields by position: 0 is the name, 1 is
 * Win32Error, 2 is Status, 3 is StartWin32Error. For example, "svc:0:Running:5" gives name "svc",
 * Win32Error 0, Status "Running" and StartWin32Error 5.
 */
using System;

namespace raldezo.Warmup2
{
    public class ServiceStatus : IServiceStatus
    {
        private readonly string entry;

        public ServiceStatus(string record)
        {
            entry = record;
        }

        public string ServiceName => GetEntryPiece(0);

        public int StartWin32Error => Convert.ToInt32(GetEntryPiece(3));

        public string Status => GetEntryPiece(2);

        public int Win32Error => Convert.ToInt32(GetEntryPiece(1));

        /// <summary>
        /// The record is split again on every call. An index past the end yields null, which
        /// Convert.ToInt32 turns into 0 for the numeric properties.
        /// </summary>
        private string GetEntryPiece(int index)
        {
            string result;
            var pieces = entry.Split(':');
            if (index < pieces.Length)
                result = pieces[index];
            else
                result = null;
            return result;
        }
    }
}
