/*
 * Holds one result waiting for pickup: an id, its XML payload and a creation time, set to the
 * local time at construction, which the monitor uses for expiry.
 */
using System;
using System.Runtime.InteropServices;
using valvivex.interaction.Tools;

namespace valvivex.interaction
{
    [Guid("DC868F0B-2C43-4D02-868D-DC83DDAF1F43")]
    [ComVisible(false)]
    public class PickupMessage
    {
        public string UUID { get; set; }
        public DateTime Timestamp { get; set; }
        public Xml Data { get; set; }

        public PickupMessage()
        {
            Timestamp = DateTime.Now;
        }
    }
}
