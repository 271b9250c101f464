/*
 * One active IPv4 adapter as listed by NetworkUtils, with its non-loopback IPv4 addresses.
 */
using System.Collections.Generic;

namespace Lleap.Common.Logger.Utils.Models
{
    public class NetworkInfo
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public IList<string> IpAddresses { get; set; }
    }
}
