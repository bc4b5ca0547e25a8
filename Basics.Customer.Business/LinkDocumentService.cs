/*
 * Builds the document link table for a cell data sheet. The constructor reads a URL template and a
 * semicolon list of document-type suffixes from parameters, with built-in defaults. It loads link
 * JSON for the cell range through getLinkDocuments and keeps links whose DocumentType ends with a
 * listed suffix. AddDocAndPnDReports then appends report links from a second API. Both requests
 * store raw JSON in the process-wide MemoryCache.Default and log failures instead of throwing.
 * GenerateLinkDocuments turns LinkDocuments into a DataTable with a datasheet row, rows per type
 * and title, and one URL column per language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using Arcade.Wpf;
using Basics.Entities;
using System.IO;
using Newtonsoft.Json;
using System.Data;
using System.Runtime.Caching;
using Arcade.Tools;
using log4net;

namespace Basics.Customer.Business
{
    public class LinkDocumentService : BaseServices
    {
        #region private members
        /// <summary>
        /// Set only in the constructor; GenerateLinkDocuments reads it.
        /// </summary>
        private List<LinkDocument> LinkDocuments;
        private CellDataSheet _cellDataSheet;
        private readonly ILog _log = LogManager.GetLogger(typeof(SystemServices));
        /// <summary>
        /// Stays empty unless a web call ran, which getLinkDocuments treats as no links.
        /// </summary>
        private string jsonReturn = string.Empty;
        /// <summary>
        /// Starts as a template with {0} and {1}; getLinkDocuments overwrites it with the formatted
        /// URL, which the error log then shows.
        /// </summary>
        private string _url = string.Empty;
        private string filtredDocs = string.Empty;
        /// <summary>
        /// Empty, so title rows hold the bare title and are found by that text alone.
        /// </summary>
        private string indent = "";
        /// <summary>
        /// Shared by all instances in the process; entries set through the indexer have no expiry,
        /// so a range's JSON is reused by later instances.
        /// </summary>
        private System.Runtime.Caching.ObjectCache _currentCache = MemoryCache.Default;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cellDataSheet">Cell data sheet</param>
        /// <param name="brand">Gallavia brand</param>
        /// <param name="brandInfo">Specific brand provider</param>
        /// <param name="refDataContext">Reference data</param>
        public LinkDocumentService(CellDataSheet cellDataSheet, Brand brand, BrandInfo brandInfo, RefDataContext refDataContext)
            : base(brand, brandInfo, refDataContext)
        {
            // The code is built from the upper-cased brand code, e.g. "abc" looks up
            // LINK_DOC_URL_ABC.
            var param = refDataContext.LstParameters.FirstOrDefault(p => p.ParCode == "LINK_DOC_URL_" + brandInfo.BrandCode.ToUpper());
            if (param != null)
            {
                _url = param.ParValue;
            }
            // An empty parameter value falls back to the default just like a missing parameter.
            if (string.IsNullOrEmpty(_url))
            {
                // The default expects the brand code as {0} and the range link as {1}.
                _url = "https://webgateway.docs.example/basics?brand={0}&productrange={1}";
            }

            var paramFilter = refDataContext.LstParameters.FirstOrDefault(p => p.ParCode == "LINK_DOC_FILTER");
            if (paramFilter != null)
            {
                filtredDocs = paramFilter.ParValue;
            }
            if (string.IsNullOrEmpty(filtredDocs))
            {
                // Default list of four suffixes.
                filtredDocs = "Battery_Information_Sheet_BIS;Product_brochure;Product_I_O_sheet;Product_Technical_Manual";
            }


            _cellDataSheet = cellDataSheet;
            LinkDocuments = new List<LinkDocument>();
            //****** documents paths
            LinkDocuments = getLinkDocuments();

            List<string> lstFilter = filtredDocs.Split(';').ToList();

            // Suffix match: "Docs/Product_brochure" passes with entry "Product_brochure"; an empty
            // entry, e.g. from a trailing ';', matches every type since EndsWith("") is true.
            LinkDocuments = LinkDocuments.Where(c => lstFilter.Any(f => c.DocumentType.EndsWith(f))).ToList();

            // Report links are added after filtering, so the suffix list does not apply to them.
            AddDocAndPnDReports(refDataContext, brand, cellDataSheet);
        }


        /// <summary>
        /// Calls API that provides document reports and P&D information and adds them to the document links.
        /// </summary>
        /// <param name="refDataContext"></param>
        /// <param name="brand"></param>
        /// <param name="cellDataSheet"></param>
        private void AddDocAndPnDReports(RefDataContext refDataContext, Brand brand, CellDataSheet cellDataSheet)
        {
            try
            {
                // Key joins range code and part number, separate from the range-only key used by
                // getLinkDocuments.
                string _urlCache = _cellDataSheet.CellRange.RangeCode + _cellDataSheet.Element.EquippedElementPartNumber;

                Parameter parameter = refDataContext.LstParameters.FirstOrDefault(p => p.ParCode == "API_DOC_REPORT_URL");
                string link = parameter?.ParValue;

                if (string.IsNullOrEmpty(link))
                {
                    link = "http://localhost:5289/api/doc-reports/basics?brand={0}&cellDesignation={1}&cellPn={2}";
                }

                // Fills {0} with the upper-cased brand name, {1} with the cell designation and {2}
                // with the cell part number.
                link = string.Format(link, brand.ToString().ToUpper(), cellDataSheet.Element.EquippedElementDesignation, cellDataSheet.Element.EquippedElementPartNumber);

                var urlapi = new Uri(link);

                // https is no more supported on IIS. DocAndPnD API is under IIS but the link used is supposed to be httpS. I added that line to be able to get the data anyway.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // HTTP/1.0 without keep-alive; GetResponse throws on error statuses, which the
                // catch below logs.
                var apiRequest = (HttpWebRequest)WebRequest.Create(urlapi);
                apiRequest.KeepAlive = false;
                apiRequest.ProtocolVersion = HttpVersion.Version10;

                using (HttpWebResponse response = (HttpWebResponse)apiRequest.GetResponse())
                {
                    Stream receiveStream = response.GetResponseStream();
                    StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8);

                    // Get images path from API
                    string reportsAndDoc = readStream.ReadToEnd();

                    // To avoid break workflow when the specified link is not accessible.
                    if (string.IsNullOrEmpty(reportsAndDoc) || reportsAndDoc.StartsWith("<!DOCTYPE html>"))
                    {
                        // An empty body or an HTML page counts as no reports and adds nothing.
                        return;
                    }

                    // Only the first response for this key is stored; an existing entry is not
                    // replaced.
                    if (_currentCache[_urlCache] == null)
                    {
                        _currentCache[_urlCache] = reportsAndDoc;
                    }

                    // The body must be a JSON array of LinkDocument objects, like the main link
                    // service.
                    List<LinkDocument> LinkDocumentsDocReport = JsonConvert.DeserializeObject<List<LinkDocument>>(reportsAndDoc);

                    LinkDocuments.AddRange(LinkDocumentsDocReport);
                }
            }
            catch (Exception ex)
            {
                // Logging instead of rethrowing lets the constructor finish with the filtered
                // links alone.
                _log.Error("Failed to get Doc and P&D reports", ex);
            }
        }

        public bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        #endregion

        #region private methods
        /// <summary>
        /// get GALLAVIA WEB Site Links composed by webservice GETAPI
        /// Liste des liens en fonction du domaine et de la Brand
        /// </summary>
        /// <returns></returns>
        private List<LinkDocument> getLinkDocuments()
        {
            try
            {
                List<LinkDocument> listLink = null;

                // The key is the range code alone.
                string urlCache = _cellDataSheet.CellRange.RangeCode;
                _log.Debug("Start : Appel du webService GALLAVIA");

                // On a miss, the web call runs only when the range has a RangeCodeLink; otherwise
                // nothing is fetched and an empty list follows.
                if (_currentCache[urlCache] == null)
                {
                    if (!string.IsNullOrEmpty(_cellDataSheet.CellRange.RangeCodeLink))
                    {

                        // A template containing brand={0} after its start gets brand code and
                        // range link; any other gets the range link as {0} only.
                        if (this._url.IndexOf("brand={0}") > 0)
                        {
                            this._url = string.Format(_url, _brandInfo.BrandCode, _cellDataSheet.CellRange.RangeCodeLink);
                        }
                        else
                        {
                            this._url = string.Format(this._url, _cellDataSheet.CellRange.RangeCodeLink);
                        }
                        var url = new Uri(this._url);
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        var request = (HttpWebRequest)WebRequest.Create(url);
                        request.KeepAlive = false;
                        request.ProtocolVersion = HttpVersion.Version10;

                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        {

                            Stream receiveStream = response.GetResponseStream();
                            StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8);
                            jsonReturn = readStream.ReadToEnd();
                        }

                    }
                    _log.Debug("End   : Appel du webService GALLAVIA");
                    // To avoid break workflow when the specified link is not accessible.
                    if (string.IsNullOrEmpty(jsonReturn) || jsonReturn.StartsWith("<!DOCTYPE html>"))
                    {
                        // Nothing is cached for an empty or HTML response, so the next instance
                        // tries again.
                        return new List<LinkDocument>();
                    }

                    // On complete le cache si information non disponible
                    if (_currentCache[urlCache] == null)
                    {
                        // Raw JSON is cached so later instances for the same range skip the web
                        // call and take the else branch.
                        _currentCache[urlCache] = jsonReturn;
                    }

                    listLink = JsonConvert.DeserializeObject<List<LinkDocument>>(jsonReturn);
                }
                else
                {
                    listLink = JsonConvert.DeserializeObject<List<LinkDocument>>(_currentCache[urlCache].ToString());
                }

                if (listLink != null)
                {
                    foreach (var itemLink in listLink)
                    {
                        // Untitled links take the second '/'-separated part of DocumentType, e.g.
                        // "Manuals/Guide" gives "Guide", or the whole type when there is no '/'.
                        if (string.IsNullOrEmpty(itemLink.Title))
                        {
                            if (itemLink.DocumentType.IndexOf("/") != -1)
                            {
                                itemLink.Title = itemLink.DocumentType.Split('/')[1];
                            }
                            else
                            {
                                itemLink.Title = itemLink.DocumentType;
                            }
                        }

                    }
                }
                return listLink;
            }
            catch (System.Exception ex)
            {
                // Any failure is logged with the current URL and turns into an empty list, so the
                // constructor still continues.
                string msgError = "ERROR   : getLinkDocuments";
                try
                {
                    msgError += " (" + _url + ")";
                }
                catch (Exception)
                {
                }

                _log.Error(msgError, ex);
                return new List<LinkDocument>();
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Columns are Document, View, SparePartsVisible, SpareParts and IsTitle, then the language
        /// names in alphabetical order.
        /// </summary>
        public DataTable GenerateLinkDocuments(User user)
        {
            DataTable result = new DataTable();

            var docsEnDropDown = new List<string>();

            // A null language passes into the list but gets no column below.
            List<string> listLanguage = LinkDocuments.Select(link => link.Language).Distinct().ToList();

            // On ajoute les langue encore non présent
            foreach (string language in listLanguage)
            {
                if (!docsEnDropDown.Contains(language) && listLanguage != null)
                    docsEnDropDown.Add(language);
            }

            // English and French always get columns because the datasheet row fills them.
            if (!docsEnDropDown.Contains("English"))
                docsEnDropDown.Add("English");
            if (!docsEnDropDown.Contains("French"))
                docsEnDropDown.Add("French");

            // On trie ensuite alphabétiquement
            docsEnDropDown = docsEnDropDown.OrderBy(c => c).ToList();

            // On ajoute manuellement le langage Datasheet pour lui donner le premier rang
            docsEnDropDown.Insert(0, "Document");
            docsEnDropDown.Insert(1, "View");
            docsEnDropDown.Insert(2, "SparePartsVisible");
            docsEnDropDown.Insert(3, "SpareParts");


            docsEnDropDown.Insert(4, "IsTitle");

            // On génère la datatable contenant les colonnes
            foreach (var strAdd in docsEnDropDown)
            {
                // Null names are skipped; IsTitle is the only Boolean column, all others are
                // strings.
                if (strAdd != null) 
                    if (strAdd != "IsTitle")
                        result.Columns.Add(strAdd, typeof(System.String));
                    else
                        result.Columns.Add(strAdd, typeof(System.Boolean));

            }

            // On commence par ajouter la ligne spécifique datasheet
            DataRow row = result.NewRow();

            // The datasheet row comes first and holds fixed marker texts in the English and French
            // columns instead of URLs.
            row["Document"] = "Cell Data sheet";
            // SparePartsVisible gets 1 or 0 stored as text since the column is a string column;
            // the SpareParts false below likewise becomes "False".
            if (user.Profile.GallaviaProfile)
            {
                row["SparePartsVisible"] = 1;
            }
            else
            {
                row["SparePartsVisible"] = 0;
            }
            row["View"] = global::Arcade.Wpf.i18n.TranslationManager.Instance.Translate("View");
            row["SpareParts"] = false; 
            row["English"] = "EnglishDatasheet";
            row["French"] = "FrenchDatasheet";
            row["IsTitle"] = false;

            result.Rows.Add(row);

            //Document type
            List<string> listDocumentType = LinkDocuments.Select(link => link.DocumentType).Distinct().ToList();
            listDocumentType.Sort();

            foreach (string docType in listDocumentType)
            {
               

                // Quotes are doubled to escape them in the filter; LIKE without wildcards acts as
                // an equality test, case-insensitive by default in a DataTable.
                DataRow[] docTypeRows = result.Select("Document like '" + docType.Replace("'", "''") + "'");
                if (docTypeRows == null || docTypeRows.Length == 0)
                {
                    row = result.NewRow();
                    row["Document"] = docType;
                    row["View"] = global::Arcade.Wpf.i18n.TranslationManager.Instance.Translate("View"); 
                    row["SparePartsVisible"] = 0;
                   
                    row["IsTitle"] = false;
                   
                    result.Rows.Add(row);
                }
                else
                {
                    row = docTypeRows[0];
                }
                // Distinct titles of this type, sorted, each becoming a title row under the type
                // row.
                List<string> listDocumentTypeTitle = LinkDocuments.Where(c => c.DocumentType == docType).Select(link => link.Title).Distinct().ToList();
                listDocumentTypeTitle.Sort();

                foreach (string docTypeTitle in listDocumentTypeTitle)
                {
                    // Rows are matched by Document text only, so a title shared by two types maps
                    // to one row that collects both types' links.
                    DataRow[] titleRows = result.Select("Document like '" + indent + docTypeTitle.Replace("'", "''") + "'");
                    if (titleRows == null || titleRows.Length == 0)
                    {
                        row = result.NewRow();
                        row["Document"] = indent + docTypeTitle;
                        row["View"] = global::Arcade.Wpf.i18n.TranslationManager.Instance.Translate("View"); 
                        row["SparePartsVisible"] = 0;
                        row["IsTitle"] = true;
                        result.Rows.Add(row);
                    }
                    else
                    {
                        row = titleRows[0];
                    }

                    // Each link writes its own language column; for two links with the same
                    // language the later one's URL stays.
                    List<LinkDocument> linkDocumentLanguage = LinkDocuments.Where(c => c.DocumentType == docType && (c.Title == docTypeTitle) ).ToList();

                    foreach (LinkDocument linkDocLanguage in linkDocumentLanguage)
                    {
                        // Links without a language have no column to fill.
                        if (linkDocLanguage.Language != null)
                        {

                            row.BeginEdit();
                            try
                            {
                             
                                var url = new Uri(linkDocLanguage.URL);
                                // The URL is normalised by Uri and each %20 in it becomes %2B.
                                row[linkDocLanguage.Language] = System.Text.RegularExpressions.Regex.Replace(url.AbsoluteUri, "%20", "%2B");
                            }
                            catch (Exception ex)
                            {
                                // A URL that Uri cannot parse, or a language with no column, is
                                // logged and that link skipped.
                                _log.Error("ERROR   : getLinkDocuments - Language or URL incrorrect  ", ex);
                            }
                            row.EndEdit();
                        }

                    }

                }

            }

            // Final pass translates Document texts of non-title rows; title rows keep their text.
            foreach (DataRow myRow in result.Rows)
            {
                myRow.BeginEdit();

                // On traduit le nom si ce n'est pas un titre
                string newName = "";
                string resName = "";
                if (myRow["IsTitle"].Equals(false))
                {
                    
                        // For "Manuals/Guide" only "Guide" is translated; names without '/' are
                        // translated whole, including "Cell Data sheet".
                        if (((string)myRow["Document"]).IndexOf("/") > -1)
                        {
                            resName = ((string)myRow["Document"]).Split('/')[1];
                        }
                        else
                        {
                            resName = ((string)myRow["Document"]);
                        }
                        myRow["Document"] = (string)global::Arcade.Wpf.i18n.TranslationManager.Instance.Translate(resName);
                }
                myRow.EndEdit();
            }

            return result;
        }
        #endregion
    }
}
