/*
 * Holds the contact, login and country details collected to activate a user. Each setter stores
 * the value and calls EntityBase's NotifyPropertyChanged with the property's name, so listeners
 * can react to edits.
 */
using System.ComponentModel.DataAnnotations;
using Basics.Core.Language;
using Basics.Entities;

namespace Basics.Customer.Business.Models
{
    public class ActivationInfos : EntityBase
    {
        #region properties
        private string _email;
        public string Email
        {
            get { return _email; }
            // Strings compare by value here, so assigning an equal string raises no notification;
            // every property in this class follows the same pattern.
            set { if (_email != value) { _email = value; NotifyPropertyChanged("Email"); } }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { if (_password != value) { _password = value; NotifyPropertyChanged("Password"); } }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { if (_firstName != value) { _firstName = value; NotifyPropertyChanged("FirstName"); } }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set { if (_lastName != value) { _lastName = value; NotifyPropertyChanged("LastName"); } }
        }

        private string _userPhone;
        public string UserPhone
        {
            get { return _userPhone; }
            set { if (_userPhone != value) { _userPhone = value; NotifyPropertyChanged("UserPhone"); } }
        }

        private Country _userCountry;
        public Country UserCountry
        {
            get { return _userCountry; }
            // If Country has no != overload this is a reference comparison, so an equal but
            // distinct instance still notifies.
            set { if (_userCountry != value) { _userCountry = value; NotifyPropertyChanged("UserCountry"); } }
        }
        #endregion
    }
}
