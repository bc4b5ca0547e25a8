/*
 * Plain data holder with no logic of its own. Its settable properties gather the license state,
 * the signed-in user, the brand label, component versions with reference and edition data dates,
 * and machine identification.
 */
using System;
using Basics.Entities;

namespace Basics.Customer.Business.Models
{
    public class AboutInfo
    {
        public Guid LicenseId { get; set; }
        public LicenceType LicenseType { get; set; }
        public LicenceStatus LicenseStatus { get; set; }
        public RequestSource SourceRequest { get; set; }
        public DateTime InstallationDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Profile Profile { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string BrandLabel { get; set; }
        /// <summary>
        /// Four component versions are kept apart. Edition data and reference data each pair a date
        /// with a version.
        /// </summary>
        public Version AppVersion { get; set; }
        public Version CoreVersion { get; set; }
        public Version BusinessVersion { get; set; }
        public Version RefDataVersion { get; set; }
        public DateTime EditionDataDate { get; set; }
        public Version EditionDataVersion { get; set; }
        public DateTime RefDataDate { get; set; }
        public string MachineName { get; set; }
        public string MachineDomainName { get; set; }
        public string NetworkCardsIds { get; set; }
    }
}
