/*
 * For versions before 3.5.7, replaces the text inside each OilTypeReference element using
 * OldOilTypeReferenceMapper, keeping it when the mapper returns null; other XML is returned as is.
 */
using System;
using System.Text.RegularExpressions;
using Basics.Entities;
using log4net;
using log4net.Repository.Hierarchy;

namespace Basics.Customer.Business
{
    public static class FormatVersionService
    {
        public static string ProcessXml(string xmlString, Version version)
        {

            if (version < Version.Parse("3.5.7"))
            {
                // Lookarounds keep the tags themselves.
                const string pattern = @"(?<=<OilTypeReference>)(.*?)(?=<\/OilTypeReference>)";
                var result = Regex.Replace(xmlString, pattern, m => OldOilTypeReferenceMapper.Get(m.Value) ?? m.Value);
                return result;
            }
            return xmlString;

        }
    }
}
