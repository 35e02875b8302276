/*
 * Answers questions about the machine's network adapters and watches for connectivity changes.
 * Adapter lists and availability come through the injected INetworkInterface, so each query reads
 * live state and nothing is kept between calls. Local address and usage lookups find an adapter by
 * exact name, the VPN check skips adapters by name, and the IPv4 check uses the host's DNS entry
 * instead. NetworkStatusChangedMessage is published on the message bus only after
 * StartNetworkChangeDetect is called: once at start, then on each address change.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.NetworkAdapter.Native;
using Microsoft.Extensions.Logging;

namespace NorroNix.NetworkAdapter.Services.Implementations
{
    internal class LocalNetworkService : ILocalNetworkService
    {
        /// <summary>
        /// Extra interface type treated like Ppp when IsOtherVpnConnected looks for other VPN
        /// adapters.
        /// </summary>
        private const NetworkInterfaceType ProprietaryVirtualInterfaceType = (NetworkInterfaceType)53;

        /// <summary>
        /// Adapter names excluded from the other-VPN check; Contains compares them exactly and
        /// case-sensitively.
        /// </summary>
        private readonly string[] _atlasAdapterNames = new[]{"NorroNixElectra", "NorroNix IKEv2 Connection" };
        private readonly ILogger<LocalNetworkService> _logger;
        private readonly IMessageBus _messageBus;
        private readonly INetworkInterface _networkInterface;

        public LocalNetworkService(INetworkInterface networkInterface,
            ILogger<LocalNetworkService> logger,
            IMessageBus messageBus)
        {
            _networkInterface = networkInterface;
            _logger = logger;
            _messageBus = messageBus;
        }

        public LocalIpDto GetLocalIpAddress(string networkInterfaceName)
        {
            // Rejects null, empty and whitespace-only names with ArgumentException before any
            // adapter is queried.
            NetworkNameShouldNotBeNullOrEmpty(networkInterfaceName);

            NetworkInterface[] networkInterfaces = null;
            // Polls up to five times with a 2 s pause after each miss, so an absent adapter blocks
            // the caller about 10 s before null is returned, while a present one returns at the
            // first attempt that sees it.
            for (var i = 0; i < 5; i++)
            {
                networkInterfaces = _networkInterface.GetAllNetworkInterfaces();
                if(networkInterfaces?.FirstOrDefault(a => a.Name == networkInterfaceName) != null)
                {
                    break;
                }

                Thread.Sleep(2000);
            }

            // Searches the last snapshot again, which is the one that found the adapter or, after
            // five misses, the final failed one.
            var network = networkInterfaces?.FirstOrDefault(a => a.Name == networkInterfaceName);
            var unicastAddresses = network?.GetIPProperties().UnicastAddresses;

            // A missing adapter gives null; a found adapter with no address of a family leaves
            // that property null, e.g. an IPv6-only adapter gives a null Ipv4Address.
            if (unicastAddresses != null)
            {
                return new LocalIpDto
                {
                    Ipv4Address = unicastAddresses
                        .FirstOrDefault(s => s.Address.AddressFamily == AddressFamily.InterNetwork)?.Address,
                    Ipv6Address = unicastAddresses
                        .FirstOrDefault(s => s.Address.AddressFamily == AddressFamily.InterNetworkV6)?.Address
                };
            }

            return null;
        }

        public double GetNetworkUsage(string networkInterfaceName)
        {
            try
            {
                var interfaces = _networkInterface.GetAllNetworkInterfaces();
                // Unlike GetLocalIpAddress there is no retry or name check here; an unknown name
                // returns 0.0.
                var network = interfaces.FirstOrDefault(a => a.Name == networkInterfaceName);

                if (network == null)
                {
                    return 0.0;
                }

                // Sent and received counters are added, so the result is a byte total as reported
                // for the adapter, not a rate over time.
                var bytesSent = network.GetIPv4Statistics().BytesSent;
                var bytesReceived = network.GetIPv4Statistics().BytesReceived;

                var totalBytes = bytesSent + bytesReceived;

                // The helper returns megabytes rounded to one decimal, e.g.
                // 1,572,864 bytes gives 1.5.
                return BytesToRoundedMegabytes(totalBytes);

            }

            catch (Exception ex)
            {
                // Any exception is logged and turned into 0.0, the same value as for an unknown
                // adapter.
                _logger.LogError(ex, $"Failed to get interface bytes: {ex.Message}.");
                return 0.0;
            }
        }

        /// <summary>
        /// Only the first IPv4 address in the host's DNS entry decides the answer; later addresses
        /// are never examined.
        /// </summary>
        public bool IsLocalIpv4AddressValid()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());

            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return IsIpInRfc1918Range(ip.ToString());
                }
            }
            _logger.LogError("No network adapters with an IPv4 address in the system!");
            // With no IPv4 address at all, an error is logged but the method still returns true.
            return true;
        }

        /// <summary>
        /// Check If multiple VPNs connected
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the local computer is connected to another VPN network; otherwise, <see langword="false" />.
        /// </returns>
        public (bool, string) IsOtherVpnConnected()
        {
            // Without an available network no adapter is sampled and the result is (false, empty).
            if (!_networkInterface.GetIsNetworkAvailable())
            {
                return (false, string.Empty);
            }

            var adaptersToCheck = _networkInterface.GetAllNetworkInterfaces();

            foreach (var adapter in adaptersToCheck)
            {
                // This counter is read for every adapter, before the filter below, so skipped
                // adapters are queried too.
                var receivedBefore = adapter.GetIPv4Statistics().BytesReceived;

                if (!_atlasAdapterNames.Contains(adapter.Name) && adapter.OperationalStatus == OperationalStatus.Up)
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp || adapter.NetworkInterfaceType == ProprietaryVirtualInterfaceType)
                    {
                        // Blocks 200 ms for each Up Ppp or type-53 adapter, so the wait grows with
                        // their number; any rise in received bytes counts as an active VPN, e.g.
                        // 1000 then 1200 returns that adapter's description.
                        Task.Delay(200).GetAwaiter().GetResult();

                        var receivedAfter = adapter.GetIPv4Statistics().BytesReceived;
                        if (receivedBefore < receivedAfter)
                        {
                            return (true, adapter.Description);
                        }
                    }
                }
            }

            return (false, string.Empty);
        }

        public async Task StartNetworkChangeDetect()
        {
            // Publishes the current state before subscribing; each call adds another handler, so a
            // second call makes every change publish twice.
            await VerifyInternetStatus();
            NetworkChange.NetworkAddressChanged += NetworkAddressChanged;
        }

        private static void NetworkNameShouldNotBeNullOrEmpty(string networkInterfaceName)
        {
            if (string.IsNullOrWhiteSpace(networkInterfaceName))
            {
                throw new ArgumentException("Network name should not be null or empty string.",
                    nameof(networkInterfaceName));
            }
        }

        private double BytesToRoundedMegabytes(long bytes)
        {
            // Math.Round with no mode rounds midpoints to even, e.g. 2.25 gives 2.2.
            return Math.Round(DoubleExtensions.BytesToMegabytes(bytes), 1);
        }

        private bool IsIpInRfc1918Range(string ipAddress)
        {
            var numbers = ipAddress.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            switch (numbers[0])
            {
                case 10:
                case 192 when numbers[1] == 168:
                    return true;
                case 172 when numbers[1] >= 16 && numbers[1] <= 31:
                    return true;
                default:
                    return false;
            }
        }

        private void NetworkAddressChanged(object sender, EventArgs e)
        {
            // Runs the check on the thread pool without awaiting, so the handler returns at once
            // and exceptions from the check are not observed here.
            Task.Run(VerifyInternetStatus);
        }

        private async Task VerifyInternetStatus()
        {
            // The flags output is discarded; only the boolean result is used.
            var isConnected = WinApi.InternetGetConnectedState(out _, 0);
            _logger.LogInformation($"Internet Connection status changed:{(isConnected ? "Connected" : "Disconnected")}");
            // The message carries the negated state, so true means disconnected.
            await _messageBus.PublishAsync(new NetworkStatusChangedMessage(!isConnected));
        }


    }
}
