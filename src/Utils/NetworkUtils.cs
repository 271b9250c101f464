/*
 * Lists the machine's usable IPv4 network adapters for log headers. Each interface that is up and
 * supports IPv4 is inspected, and its unicast IPv4 addresses other than loopback are collected.
 * Only interfaces left with at least one address become a NetworkInfo. A failure reading one
 * interface goes to debug output, and the loop goes on with the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using Lleap.Common.Logger.Utils.Models;

namespace Lleap.Common.Logger.Utils
{
    public static class NetworkUtils
    {
        public static List<NetworkInfo> GetNetworkInformation()
        {
            List<NetworkInfo> networksInformation = new List<NetworkInfo>();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterface in interfaces)
            {
                // Down or IPv6-only adapters are skipped before any property query.
                if (networkInterface.OperationalStatus != OperationalStatus.Up ||
                    !networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                {
                    continue;
                }

                try
                {
                    IPInterfaceProperties properties = networkInterface.GetIPProperties();
                    if (properties == null)
                    {
                        continue;
                    }

                    IPv4InterfaceProperties iPv4Properties = properties.GetIPv4Properties();
                    if (iPv4Properties == null)
                    {
                        continue;
                    }


                    List<string> ips = new List<string>();
                    foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                    {
                        if (address.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork ||
                            IPAddress.IsLoopback(address.Address))
                        {
                            continue;
                        }

                        ips.Add(address.Address.ToString());
                    }

                    if (ips.Count > 0)
                    {
                        // Type is the runtime class name of the NetworkInterface object, not the
                        // adapter's interface type.
                        string type = networkInterface.GetType().Name;
                        string name = networkInterface.Name;
                        string description = networkInterface.Description;
                        NetworkInfo networkInfo = new NetworkInfo
                            { Type = type, Name = name, Description = description, IpAddresses = ips };
                        networksInformation.Add(networkInfo);
                    }
                }
                catch (NetworkInformationException e)
                {
                    Debug.WriteLine(e.Message, e);
                }
            }

            return networksInformation;
        }
    }
}
