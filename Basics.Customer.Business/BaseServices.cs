using System;
using Basics.Entities;

namespace Basics.Customer.Business
{
    // Base class of the business services
    public class BaseServices : IDisposable
    {
        #region Fields
        // Current brand
        protected readonly Brand _brand; 
        // Current branmd informations
        protected BrandInfo _brandInfo;
        // Data of the reference power_data_T
        protected readonly RefDataContext _refDataContext;

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="brand"></param>
        /// <param name="brandInfo"></param>
        public BaseServices(Brand brand, BrandInfo brandInfo)
        {
            _brand = brand;
            _brandInfo = brandInfo;
        }

        /// <summary>
        /// Constructor with base services
        /// </summary>
        /// <param name="brand">Gallavia brand</param>
        /// <param name="brandInfo">Specific brand informations</param>
        /// <param name="refDataContext">Reference data</param>
        public BaseServices(Brand brand, BrandInfo brandInfo, RefDataContext refDataContext)
            : this(brand, brandInfo)
        {
            _refDataContext = refDataContext;
        }

        #endregion

        /// <summary>
        /// Get the current version of BASics
        /// </summary>
        /// <returns>Current version of BASics</returns>
        public Version GetAppVersion()
        {
            Version appVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            return appVersion;
        }

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {

        }
    }
}
