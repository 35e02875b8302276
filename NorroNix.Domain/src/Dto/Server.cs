/*
 * Describes one server entry and gives it value equality over most of its fields. Equals returns
 * false at the first mismatch. It compares Id first, then GroupId with CountryIsoCode, then
 * LocationId with Name, then Type, Continent and IsAvailable, and finally CityName. CountryName
 * and ConnectionServerType are not part of the comparison. GetHashCode uses Id alone, which stays
 * consistent with Equals because equal servers always share an Id.
 */
using System;
using NorroNix.Domain.Enums;
using NorroNix.Enums;

namespace NorroNix.Domain.Dto
{
    public class Server
    {
        public string Continent { get; set; }

        public string CountryName { get; set; }

        public string CountryIsoCode { get; set; }

        public bool IsAvailable { get; set; }

        public int GroupId { get; set; }

        public int Id { get; set; }

        public int LocationId { get; set; }

        public string Name { get; set; }

        public string CityName { get; set; }

        public GroupType Type { get; set; }

        public CustomConnectionServerType ConnectionServerType { get; set; }

        public override bool Equals(object obj)
        {
            // The as cast yields null both for a null argument and for a non-Server object, so
            // both cases return false. An instance of a subclass still passes the cast.
            var other = obj as Server;

            if (other == null)
            {
                return false;
            }

            var isFirstCheckSuccessful = Id.Equals(other.Id);

            if (!isFirstCheckSuccessful)
            {
                return false;
            }

            // String fields are compared with ==, which is ordinal and case-sensitive. For
            // example, "us" and "US" are unequal, and two null codes are equal.
            var isSecondCheckSuccessful = GroupId.Equals(other.GroupId) && CountryIsoCode == other.CountryIsoCode;

            if (!isSecondCheckSuccessful)
            {
                return false;
            }

            var isThirdCheckSuccessful = LocationId.Equals(other.LocationId) && Name == other.Name;

            if (!isThirdCheckSuccessful)
            {
                return false;
            }

            var isFourthCheckSuccessful = Type.Equals(other.Type) && Continent == other.Continent && IsAvailable == other.IsAvailable;

            if (!isFourthCheckSuccessful)
            {
                return false;
            }

            return CityName == other.CityName;
        }
        
        /// <summary>
        /// Two servers with the same Id but different names get the same hash. Equals then tells
        /// them apart when they sit in a dictionary or hash set.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
