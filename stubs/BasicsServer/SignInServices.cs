// Stand-in for the company's sign-in servers: WCF SecurityService (the temp-token address of a brand, tokens for
// known logins) and PasswordServices (password e-mail for a known address, written to mails.txt instead of sent).
// Known users come from users.txt of the data folder; the temp-token HTTP endpoint is in WebEndpoints.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Basics.Customer.Business.PasswordSvcProxy;
using Basics.Customer.Business.SecuritySvcProxy;

namespace BasicsServer
{
    public static class Users
    {
        private static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();

        /// <summary>Whether users.txt holds the login, and with this password when one is given.</summary>
        public static bool IsKnown(string login, string password = null)
        {
            return Program.ReadRows("users.txt", 2).Any(r =>
                string.Equals(r[0].Trim(), (login ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
                && (password == null || (r.Length > 1 && r[1] == password)));
        }

        public static string NewToken(string login)
        {
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = login;
            return token;
        }

        public static string LoginOf(string token)
        {
            string login;
            return token != null && Tokens.TryGetValue(token, out login) ? login : null;
        }

        public static string TokenUrl(string brand)
        {
            return Program.BaseUrl + "/Token/" + Uri.EscapeDataString(brand ?? "");
        }
    }

    public class SecurityService : ISecurityService
    {
        public string GetToken(string brand, string login)
        {
            return Users.IsKnown(login) ? Users.NewToken(login) : null;
        }

        public string GetUrl(string brand)
        {
            return Users.TokenUrl(brand);
        }
    }

    public class PasswordServices : IPasswordServices
    {
        public bool SendPassword(string email, Dictionary<string, string> translations, string brandEmail, string brandCode, string brandName)
        {
            if (!Users.IsKnown(email))
            {
                return false;
            }
            string subject = null;
            if (translations != null) translations.TryGetValue("subject", out subject);
            Program.AppendData("mails.txt", string.Format("To: {0}; From: {1} <{2}>; Brand: {3}; Subject: {4}",
                email, brandName, brandEmail, brandCode, subject));
            return true;
        }
    }
}
