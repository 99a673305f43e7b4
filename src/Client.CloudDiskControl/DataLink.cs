/*
 * Hands out one shared CalviniaDataLink instance through the static Server property, setting its
 * serverLink field to the fixed value held here on every read.
 */
using Calvinia.Contracts.Class;
using System;

namespace Client.CloudDiskControl
{
    public class DataLink
    {
        private static string serverLink = "ServerLink";
        private static string dataLinkName = "SYS";
        private static CalviniaDataLink dl_ = new CalviniaDataLink();
        public static CalviniaDataLink Server
        {
            get
            {
                try
                {
                    // Reassigned on each access, so any value another caller wrote into serverLink
                    // is overwritten before the instance is returned.
                    dl_.serverLink = DataLink.serverLink;
                    return dl_;
                }
                catch (Exception e)
                {
                    throw (e);
                }
            }
        }
    }
}
