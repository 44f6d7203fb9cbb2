/*
 * Checks whether the web service can be reached and calls a SOAP 1.2 web service that returns a
 * single string. IsInternet first asks the platform whether it has Internet access, then confirms
 * it with a blocking GET through CheckInternetConnection. The probe goes to
 * ConnectionClass.strURL, or to a fixed fallback address when that is empty. GetJson runs
 * IsInternet before every call. It then posts an escaped envelope carrying the input, the database
 * name taken from ConnectionClass.sDb and a fixed version number. It returns the text of the first
 * getStudentDataResult element, or a string error code.
 */
using System;
using System.Text;

namespace IxvoTor
{
    class ClassSQL
    {
        /// <summary>
        /// Returns true only when both the platform status is Internet and the probe succeeds. The
        /// probe is synchronous, so the caller is blocked until a response arrives or the 10-second
        /// timeout passes.
        /// </summary>
        public static bool IsInternet()
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                string url = ConnectionClass.strURL;
                // An empty base URL means no institute has been chosen yet, or it was cleared on
                // logout, so a fixed address is probed instead.
                if (url == "")
                {
                    url = "https://google.com";
                }
                if (CheckInternetConnection(url))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Any response that GetResponse returns counts as reachable. A WebException gives false;
        /// HttpWebRequest also raises it for HTTP error statuses such as 404 or 500, as well as for
        /// DNS failures and timeouts. Exceptions of other types, such as a malformed URL, are not
        /// caught here and reach the caller.
        /// </summary>
        public static bool CheckInternetConnection(string CheckUrl)
        {

            try
            {
                var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(CheckUrl);

                request.Timeout = 10000; // Timeout after 10 seconds
                request.Method = "GET";
                // The body is never read; closing the response releases the connection.
                request.GetResponse().Close();

                return true;
            }
            catch (System.Net.WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Result codes: "-1" means the IsInternet check failed, "-2" means the server answered
        /// with a non-success status, and "-3" means any exception was thrown. Any other value is
        /// the service's own result text.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetJson(string strInput)
        {

            try
            {
                if (IsInternet())
                {
                    int intVersion = 15;

                    string db = "MobileAppDatabase";
                    string DBs = "MobileAppDatabase";
                    // An empty sDb selects the default database name; any other value is sent as
                    // it stands.
                    if (ConnectionClass.sDb.Equals(""))
                    {
                        DBs = db;
                    }
                    else
                    {
                        DBs = ConnectionClass.sDb;
                    }

                    var soapUrl = new Uri("https://ws.contoso.example/AndroidService.asmx");

                    using var client = new System.Net.Http.HttpClient();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("text/xml"));
                    client.DefaultRequestHeaders.Add("SOAPAction", "http://ws.contoso.example/getStudentData");


                    // SecurityElement.Escape turns <, >, &, " and ' into XML entities, so the
                    // input cannot change the envelope's structure. For example, "a<b" is sent as
                    // "a&lt;b".
                    string stringEnvelope = @"<soap12:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap12=""http://www.w3.org/2003/05/soap-envelope""><soap12:Body><getStudentData xmlns = ""http://ws.contoso.example/"" ><strInput>" + System.Security.SecurityElement.Escape(strInput) + "</strInput><strDb>" + System.Security.SecurityElement.Escape(DBs) + "</strDb><intVersion>" + intVersion.ToString() + "</intVersion></getStudentData></soap12:Body></soap12:Envelope>";
                    using var response = await client.PostAsync(soapUrl, new System.Net.Http.StringContent(stringEnvelope, System.Text.Encoding.UTF8, "text/xml"));
                    string responseBody = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        var doc = new System.Xml.XmlDocument();
                        // With no resolver, LoadXml does not fetch external DTDs or entities
                        // referenced by the response.
                        doc.XmlResolver = null;
                        doc.LoadXml(responseBody);
                        // Only the first matching element is used. If none exists, the indexer
                        // yields null, and reading InnerText throws; the catch below turns that
                        // into "-3".
                        return doc.GetElementsByTagName("getStudentDataResult")[0].InnerText;
                    }
                    else
                    {
                        return "-2";
                    }
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {
                // This covers transport failures from PostAsync, malformed XML and the missing
                // result element alike.
                return "-3";
            }
        }
    }
}
