using System.Net.NetworkInformation;

namespace NorroNix.NetworkAdapter.Services
{
    /// <summary>
    /// Pass-through to the static NetworkInterface members, kept thin so it holds no logic worth
    /// testing.
    /// </summary>
    internal class NetworkInterfaceWrapper : INetworkInterface
    {
        /// <summary>
        ///     Returns an array of <see cref="T:System.Net.NetworkInformation.NetworkInterface" /> objects that
        ///     correspond to the network interfaces installed on the local computer.
        /// </summary>
        /// <returns>
        ///     An array of type <see cref="T:System.Net.NetworkInformation.NetworkInterface" />.
        /// </returns>
        /// <exception cref="T:System.Net.NetworkInformation.NetworkInformationException">An error occurs while resolving the network interface.</exception>
        public NetworkInterface[] GetAllNetworkInterfaces()
        {
            // Each call takes a fresh snapshot; adapters appearing later are not reflected in an
            // earlier array.
            return NetworkInterface.GetAllNetworkInterfaces();
        }

        /// <summary>
        ///     Gets a value that indicates whether the local computer is connected to a network that has routable
        ///     connections.
        /// </summary>
        /// <returns>
        ///     <see langword="true" /> if the local computer is connected to a network; otherwise, <see langword="false" />.
        /// </returns>
        public bool GetIsNetworkAvailable()
        {
            // Reports any interface that is up, not proof of internet reach.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
