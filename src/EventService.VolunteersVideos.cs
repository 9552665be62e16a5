/*
 * Serves two session-checked lookups that take and return JSON strings: volunteer and coordinator
 * flags for a login in a service, and the videos of a service. Each method turns the request into
 * a DataSet with convertJsonStringToDataSet and reads LoginId, SessionId and ServiceId from the
 * first row. It checks SessionId against the token Helper.Generate_N_Validate_Session rebuilds,
 * calls a stored procedure through SqlHelper, and serializes selected columns with
 * JavaScriptSerializer. Each failure is thrown and caught inside the same method, so the caller
 * receives either a success wrapper or an error entry.
 */
using gift2humanity;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Xml;
using System.Data;
using System.Configuration;
using Newtonsoft.Json;
using System.Net.Mail;
using System.Web.UI.WebControls;

namespace wcfhumanity
{
    public partial class EventService : IEventService
    {
        /// <summary>
        /// Read from the connString entry of web.config when an EventService instance is built;
        /// both stored procedure calls in this file use it.
        /// </summary>
        string connString = System.Web.Configuration.WebConfigurationManager.ConnectionStrings["connString"].ConnectionString;
        string sDomainName = "https://donations.example/";
        string sApiDomainName = "https://api.donations.example/";
        /// <summary>
        /// On success the JSON is an array with one object holding responseData (the rows) and
        /// Status "success". On any failure it is an array holding a Status "error" object with
        /// StatusMsg, so callers must check Status before reading responseData.
        /// </summary>
        public string Get_Volunteer_Coordinator(string requestData)
        {
            string strJSON = "";
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;
            JavaScriptSerializer serializer = new JavaScriptSerializer();


            try
            {
                DataSet dt_param_data = convertJsonStringToDataSet(requestData);

                DataTable dt_param = dt_param_data.Tables[0];

                // Only the presence of each column is checked; values come from the first row
                // alone, so any further rows in the request are ignored.
                if (!dt_param.Columns.Contains("LoginId")) throw new Exception("LoginId Is Missing");
                if (!dt_param.Columns.Contains("SessionId")) throw new Exception("SessionId Missing");
                if (!dt_param.Columns.Contains("ServiceId")) throw new Exception("ServiceId Missing");

                string LoginId = Convert.ToString(dt_param.Rows[0]["LoginId"]);
                string SessionId = Convert.ToString(dt_param.Rows[0]["SessionId"]);
                string ServiceId = Convert.ToString(dt_param.Rows[0]["ServiceId"]);

                // A mismatch, including a null token when the login has no stored stamp, ends in
                // the "SessionId Is Invalid." error.
                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {

                    // Convert.ToInt64 throws FormatException for a non-numeric id such as "abc",
                    // and the catch returns that message as StatusMsg.
                    DataSet ds = SqlHelper.ExecuteDataset(connString, "SP_Get_Volunteer_Coordinator_Details_Get", Convert.ToInt64(LoginId), Convert.ToInt64(ServiceId));
                    DataTable dt_data = ds.Tables[0];

                    if (dt_data.Rows.Count > 0)
                    {
                        foreach (DataRow Row in dt_data.Rows)
                        {
                            row = new Dictionary<string, object>();
                            // Only LoginId, ServiceId, IsVolunteer and IsCoordinator are copied,
                            // with their raw values; other returned columns are dropped, and a
                            // column the procedure does not return is simply absent from the row.
                            foreach (DataColumn col in dt_data.Columns)
                            {
                                if (Convert.ToString(col.ColumnName) == "LoginId") row.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "ServiceId") row.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "IsVolunteer") row.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "IsCoordinator") row.Add(col.ColumnName, (Row[col]));
                            }
                            rows.Add(row);
                        }
                        responsedata = new Dictionary<string, object>();
                        responsedata.Add("responseData", rows);

                        responsedata.Add("Status", "success");
                        responseDatalist.Add(responsedata);
                        strJSON = serializer.Serialize(responseDatalist);
                    }
                    else
                    {                        
                        // An empty result is reported as an error, not as success with an empty
                        // responseData list.
                        throw new Exception("No Records Found.");
                    }
                }
                else
                {
                    throw new Exception("SessionId Is Invalid.");
                }
            }
            catch (Exception ex)
            {
                // The error shape has no responseData wrapper: it is a bare array holding the
                // Status and StatusMsg object.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strJSON = serializer.Serialize(rows);
            }
            return strJSON.Replace(@"\u0026", "&");
        }
        /// <summary>
        /// Uses the same request fields, session check and response shapes as
        /// Get_Volunteer_Coordinator; LoginId serves only the session check and is not passed to
        /// the procedure.
        /// </summary>
        public string GetVideoServiceWise(string requestData)
        {
            string strJSON = "";
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dt_param_data = convertJsonStringToDataSet(requestData);

                DataTable dt_param = dt_param_data.Tables[0];

                if (!dt_param.Columns.Contains("LoginId")) throw new Exception("LoginId Is Missing");
                if (!dt_param.Columns.Contains("SessionId")) throw new Exception("SessionId Missing");
                if (!dt_param.Columns.Contains("ServiceId")) throw new Exception("ServiceId Missing");

                string ServiceId = Convert.ToString(dt_param.Rows[0]["ServiceId"]);
                string LoginId = Convert.ToString(dt_param.Rows[0]["LoginId"]);
                string SessionId = Convert.ToString(dt_param.Rows[0]["SessionId"]);

                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {
                    DataSet DSData = SqlHelper.ExecuteDataset(connString, "SP_Video_Get_By_ServiceId", Convert.ToInt64(ServiceId));
                    DataTable dtData = DSData.Tables[0];
                    if (dtData.Rows.Count > 0)
                    {
                        // The four columns are demanded only once rows exist; if one is missing,
                        // the whole call becomes an error instead of sending partial rows.
                        if (!DSData.Tables[0].Columns.Contains("VideoId"))
                        {
                            throw new Exception("VideoId Missing");
                        }
                        if (!DSData.Tables[0].Columns.Contains("videolink"))
                        {
                            throw new Exception("videolink Missing");
                        }
                        if (!DSData.Tables[0].Columns.Contains("Status"))
                        {
                            throw new Exception("Video Status Missing");
                        }
                        if (!DSData.Tables[0].Columns.Contains("CreatedDateTime"))
                        {
                            throw new Exception("Video CreatedDateTime Missing");
                        }
                        foreach (DataRow Row in dtData.Rows)
                        {
                            row = new Dictionary<string, object>();
                            // videolink and CreatedDateTime are converted to text, so the date
                            // goes out in the server culture's string form rather than the
                            // serializer's date encoding; VideoId and Status keep their raw
                            // values.
                            foreach (DataColumn col in DSData.Tables[0].Columns)
                            {
                                if (Convert.ToString(col.ColumnName) == "VideoId")
                                    row.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "videolink")
                                    row.Add(col.ColumnName, (Convert.ToString(Row[col])));
                                else if (Convert.ToString(col.ColumnName) == "CreatedDateTime")
                                    row.Add(col.ColumnName, (Convert.ToString(Row[col])));
                                else if (Convert.ToString(col.ColumnName) == "Status")
                                    row.Add(col.ColumnName, (Row[col]));
                            }
                            rows.Add(row);
                        }
                        responsedata = new Dictionary<string, object>();
                        responsedata.Add("responseData", rows);

                        responsedata.Add("Status", "success");
                        responseDatalist.Add(responsedata);
                        strJSON = serializer.Serialize(responseDatalist);
                    }
                    else
                    {
                        throw new Exception("No Records Found.");
                    }
                }
                else
                {
                    throw new Exception("SessionId Is Invalid.");
                }
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strJSON = serializer.Serialize(rows);
            }
            return strJSON.Replace(@"\u0026", "&");
        }
        /// <summary>
        /// Trims braces from both ends of the JSON object and nests its body under a rootNode key,
        /// so Json.NET gets a single root element for the XML it builds. DataSet.ReadXml then
        /// infers a table from that XML. For {"LoginId":"5","SessionId":"x","ServiceId":"2"} the
        /// result is a table with columns LoginId, SessionId and ServiceId and one row.
        /// </summary>
        protected static DataSet convertJsonStringToDataSet(string jsonString)
        {
            XmlDocument xd = new XmlDocument();
            jsonString = "{ \"rootNode\": {" + jsonString.Trim().TrimStart('{').TrimEnd('}') + "} }";
            xd = JsonConvert.DeserializeXmlNode(jsonString);
            DataSet ds = new DataSet();
            ds.ReadXml(new XmlNodeReader(xd));
            return ds;
        }
        /// <summary>
        /// A GUID without hyphens has 32 hex digits, so length must be 1 to 32;
        /// GetRandomPasswordUsingGUID(8) yields 8 hex characters and 33 throws ArgumentException.
        /// </summary>
        public static string GetRandomPasswordUsingGUID(int length)
        {
            // Get the GUID
            string guidResult = System.Guid.NewGuid().ToString();

            // Remove the hyphens
            guidResult = guidResult.Replace("-", string.Empty);

            // Make sure length is valid
            if (length <= 0 || length > guidResult.Length)
                throw new ArgumentException("Length must be between 1 and " + guidResult.Length);

            // Return the first length characters
            return guidResult.Substring(0, length);
        }
    }
}
