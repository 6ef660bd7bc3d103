/*
 * Parses one colon-separated service status record into name, service error, state and start
 * error, in that position order, and exposes the two error fields as nullable integers.
 */
using System;

namespace raldezo.Startup
{
    internal class ServiceStatusRecordWrapper
    {
        public readonly string ServiceError;
        public readonly string ServiceName;
        public readonly string ServiceState;
        public readonly string StartError;

        public ServiceStatusRecordWrapper(string itemRec)
        {
            // Fields missing from a short record stay null, and any fields after the fourth are
            // ignored. For example, "Svc:0:Stopped" leaves StartError null.
            string[] splitted = itemRec.Split(':');
            if (splitted.Length > 0)
            {
                this.ServiceName = splitted[0];
                if (splitted.Length > 1)
                {
                    this.ServiceError = splitted[1];
                    if (splitted.Length > 2)
                    {
                        this.ServiceState = splitted[2];
                        if (splitted.Length > 3)
                        {
                            this.StartError = splitted[3];
                        }
                    }
                }
            }
        }

        public int? ServiceErrorInt
        {
            get
            {
                int? ret = null;
                // int.TryParse fails on null or non-numeric text, so a missing or unparsable field
                // yields null rather than 0. ShouldGiveUp counts null as not ready.
                if (int.TryParse(this.ServiceError, out var i))
                {
                    ret = i;
                }
                return ret;
            }
        }

        public int? StartErrorInt
        {
            get
            {
                int? ret = null;
                if (int.TryParse(this.StartError, out var i))
                {
                    ret = i;
                }
                return ret;
            }
        }
    }
}
