/*
 * Configures AutoMapper to convert between the RasEntry structure and RasEntryDto in both
 * directions. Each address field holds raw bytes in the structure and a System.Net.IPAddress in
 * the DTO, so each one is mapped explicitly, and the phone number is renamed between
 * LocalPhoneNumber and PhoneNumber. Members not configured here are left to AutoMapper's matching
 * by name.
 */
using AutoMapper;
using System.Net;
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Infrastructure
{
    /// <summary>
    /// As an AutoMapper profile, the maps declared in its constructor take effect once the profile
    /// is added to a mapper configuration.
    /// </summary>
    internal class RasAutoMapperProfile : Profile
    {
        public RasAutoMapperProfile()
        {
            CreateMap<RasEntry, RasEntryDto>()
                .ForMember(d => d.IpAddress, m => m.MapFrom(s => new IPAddress(s.IpAddress.Address)))
                .ForMember(d => d.DnsAddress, m => m.MapFrom(s => new IPAddress(s.DnsAddress.Address)))
                .ForMember(d => d.DnsAddressAlternative, m => m.MapFrom(s => new IPAddress(s.DnsAddressAlternative.Address)))
                .ForMember(d => d.WinsAddress, m => m.MapFrom(s => new IPAddress(s.WinsAddress.Address)))
                .ForMember(d => d.WinsAddressAlternative, m => m.MapFrom(s => new IPAddress(s.WinsAddressAlternative.Address)))
                .ForMember(d => d.Ipv6AddressDns, m => m.MapFrom(s => new IPAddress(s.Ipv6AddressDns.Address)))
                .ForMember(d => d.Ipv6AddressDnsAlt, m => m.MapFrom(s => new IPAddress(s.Ipv6AddressDnsAlt.Address)))
                .ForMember(d => d.Ipv6Address, m => m.MapFrom(s => new IPAddress(s.Ipv6Address.Address)))
                .ForMember(d => d.PhoneNumber, m => m.MapFrom(s => s.LocalPhoneNumber));

            // DTO to structure: a null IPAddress becomes an empty, default-constructed address
            // object rather than null. Otherwise GetAddressBytes supplies four bytes for IPv4 or
            // sixteen for IPv6, and the three IPv6 fields target RasIpv6Address instead of
            // RasIpAddress.
            CreateMap<RasEntryDto, RasEntry>()
                .ForMember(d => d.IpAddress, m => m.MapFrom(s => s.IpAddress != null
                    ? new RasIpAddress() { Address = s.IpAddress.GetAddressBytes() }
                    : new RasIpAddress()))
               .ForMember(d => d.DnsAddress, m => m.MapFrom(s => s.DnsAddress != null
                   ? new RasIpAddress() { Address = s.DnsAddress.GetAddressBytes() }
                   : new RasIpAddress()))
               .ForMember(d => d.DnsAddressAlternative, m => m.MapFrom(s => s.DnsAddressAlternative != null
                   ? new RasIpAddress() { Address = s.DnsAddressAlternative.GetAddressBytes() }
                   : new RasIpAddress()))
               .ForMember(d => d.WinsAddress, m => m.MapFrom(s => s.WinsAddress != null
                   ? new RasIpAddress() { Address = s.WinsAddress.GetAddressBytes() }
                   : new RasIpAddress()))
               .ForMember(d => d.WinsAddressAlternative, m => m.MapFrom(s => s.WinsAddressAlternative != null
                   ? new RasIpAddress() { Address = s.WinsAddressAlternative.GetAddressBytes() }
                   : new RasIpAddress()))
               .ForMember(d => d.Ipv6AddressDns, m => m.MapFrom(s => s.Ipv6AddressDns != null
                   ? new RasIpv6Address() { Address = s.Ipv6AddressDns.GetAddressBytes() }
                   : new RasIpv6Address()))
               .ForMember(d => d.Ipv6AddressDnsAlt, m => m.MapFrom(s => s.Ipv6AddressDnsAlt != null
                   ? new RasIpv6Address() { Address = s.Ipv6AddressDnsAlt.GetAddressBytes() }
                   : new RasIpv6Address()))
               .ForMember(d => d.Ipv6Address, m => m.MapFrom(s => s.Ipv6Address != null
                   ? new RasIpv6Address() { Address = s.Ipv6Address.GetAddressBytes() }
                   : new RasIpv6Address()))
               .ForMember(d => d.LocalPhoneNumber, m => m.MapFrom(s => s.PhoneNumber));
        }
    }
}
