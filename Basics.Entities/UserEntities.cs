/*
 * Data classes for the licence, the user and the user's preferences. A LicenseInfo holds a User,
 * whose Preference carries display units, profiles, proxy settings and a FinancialBlock of TCO
 * operations. Only Preference has logic: a read-only property that picks a column suffix from the
 * language tag.
 */
using System;
using System.Collections.Generic;
using Arcade.Tools;

namespace Basics.Entities
{
    // Licence, user and preference data, kept in encrypted XML files.

    public class LicenseInfo : EntityBase
    {
        /// <summary>
        /// A Guid, so an unset id is Guid.Empty rather than null. Of the dates below, only
        /// RequestDate is nullable, so it is the only one that can be absent.
        /// </summary>
        public Guid LicenseId { get; set; }
        public User UserInfo { get; set; }
        public string AppVersion { get; set; }
        public Brand Brand { get; set; }
        public LicenceType LicenseType { get; set; }
        public LicenceStatus LicenseStatus { get; set; }
        public DateTime InstallationDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime? RequestDate { get; set; }
        public RequestSource RequestSource { get; set; }
        public string ReceivingEmail { get; set; }
        public string ResponseCode { get; set; }
        public string UserName { get; set; }
        public string UserDomainName { get; set; }
        public string MachineName { get; set; }
        public string MachineDomainName { get; set; }
        public string OSVersion { get; set; }
        /// <summary>
        /// Hardware identifiers are single strings even where the names are plural, and no format
        /// is checked here.
        /// </summary>
        public string HardDiskVol { get; set; }
        public string ProcessorIds { get; set; }
        public string NetworkCardsIds { get; set; }
    }

    public class User : EntityBase
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserPwd { get; set; }
        public string UserPhone { get; set; }
        public string UserCompany { get; set; }
        public Country UserCountry { get; set; }
        public Profile Profile { get; set; }
        public Preference Preference { get; set; }
    }

    public class Preference : EntityBase
    {
        public int UserID { get; set; }
        public PriceList PriceListID { get; set; }
        public string PriceList { get; set; }
        public string IetfLanguageTag { get; set; }
        public string PackedTypeReference { get; set; }
        public UnitTemperature PrefTemperatureUnit { get; set; }
        public UnitMass PrefWeightUnit { get; set; }
        public UnitLength PrefDimensionUnit { get; set; }
        public UnitSquare PrefSquareUnit { get; set; }
        public UnitSquare PrefSquareMM2Unit { get; set; }
        public int GraphThickness { get; set; }
        public MessageLevel TraceThreshold { get; set; }
        /// <summary>
        /// Two separate references, so the current profile can differ from the original one.
        /// </summary>
        public Profile CurrentProfile { get; set; }
        public Profile OriginalProfile { get; set; }
        public FinancialBlock FinancialBlock { get; set; }
        public bool UseWebProxy { get; set; }
        public string WebProxyUrl { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassWord { get; set; }
        public bool ProxyPasswordRequired { get; set; }

        /// <summary>Suffix of the reference columns in the user's language: "L2" for French, none for English.</summary>
        public string LanguageDbCode
        {
            // Null gives an empty suffix, as does any tag not starting with lower-case "fr". For
            // example, "fr-CA" gives "L2", while "FR" and "en-GB" give empty, because this
            // StartsWith comparison is case-sensitive.
            get { return IetfLanguageTag != null && IetfLanguageTag.StartsWith("fr") ? "L2" : string.Empty; }
        }
    }

    /// <summary>Financial operations of the user's TCO analyses.</summary>
    public class FinancialBlock
    {
        /// <summary>
        /// Starts with an empty list, so operations can be added at once.
        /// </summary>
        public List<TcoOperation> Operations { get; set; } = new List<TcoOperation>();
    }
}
