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
        string connString = System.Web.Configuration.WebConfigurationManager.ConnectionStrings["connString"].ConnectionString;
        string sDomainName = "https://donations.example/";
        string sDomainName1 = "https://api.donations.example/";
        public string Get_Volunteer_Coordinator(string requestData)
        {
            string strJSON = "";
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row1;

            List<Dictionary<string, object>> rows2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row2;
            JavaScriptSerializer serializer1 = new JavaScriptSerializer();


            try
            {
                DataSet dt_param_data = convertJsonStringToDataSet(@requestData);

                DataTable dt_data2 = dt_param_data.Tables[0];

                if (!dt_data2.Columns.Contains("LoginId")) throw new Exception("LoginId Is Missing");
                if (!dt_data2.Columns.Contains("SessionId")) throw new Exception("SessionId Missing");
                if (!dt_data2.Columns.Contains("ServiceId")) throw new Exception("ServiceId Missing");

                string LoginId = Convert.ToString(dt_data2.Rows[0]["LoginId"]);
                string SessionId = Convert.ToString(dt_data2.Rows[0]["SessionId"]);
                string ServiceId = Convert.ToString(dt_data2.Rows[0]["ServiceId"]);

                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {

                    DataSet ds = SqlHelper.ExecuteDataset(connString, "SP_Get_Volunteer_Coordinator_Details_Get", Convert.ToInt64(LoginId), Convert.ToInt64(ServiceId));
                    DataTable dt_data = ds.Tables[0];

                    if (dt_data.Rows.Count > 0)
                    {
                        foreach (DataRow Row in dt_data.Rows)
                        {
                            row1 = new Dictionary<string, object>();
                            foreach (DataColumn col in dt_data.Columns)
                            {
                                if (Convert.ToString(col.ColumnName) == "LoginId") row1.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "ServiceId") row1.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "IsVolunteer") row1.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "IsCoordinator") row1.Add(col.ColumnName, (Row[col]));
                            }
                            rows1.Add(row1);
                        }
                        row2 = new Dictionary<string, object>();
                        row2.Add("responseData", rows1);

                        row2.Add("Status", "success");
                        rows2.Add(row2);
                        strJSON = serializer1.Serialize(rows2);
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
                row1 = new Dictionary<string, object>();
                row1.Add("Status", "error");
                row1.Add("StatusMsg", ex.Message.ToString());
                rows1.Add(row1);
                strJSON = serializer1.Serialize(rows1);
            }
            return strJSON.Replace(@"\u0026", "&");
        }
        public string GetVideoServiceWise(string requestData)
        {
            string strJSON = "";
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row1;
            List<Dictionary<string, object>> rows2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row2;
            JavaScriptSerializer serializer1 = new JavaScriptSerializer();

            try
            {
                DataSet dt_param_data = convertJsonStringToDataSet(@requestData);

                DataTable dt_data2 = dt_param_data.Tables[0];

                if (!dt_data2.Columns.Contains("LoginId")) throw new Exception("LoginId Is Missing");
                if (!dt_data2.Columns.Contains("SessionId")) throw new Exception("SessionId Missing");
                if (!dt_data2.Columns.Contains("ServiceId")) throw new Exception("ServiceId Missing");

                string ServiceId = Convert.ToString(dt_data2.Rows[0]["ServiceId"]);
                string LoginId = Convert.ToString(dt_data2.Rows[0]["LoginId"]);
                string SessionId = Convert.ToString(dt_data2.Rows[0]["SessionId"]);

                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {
                    DataSet DSData = SqlHelper.ExecuteDataset(connString, "SP_Video_Get_By_ServiceId", Convert.ToInt64(ServiceId));
                    DataTable dtData = DSData.Tables[0];
                    if (dtData.Rows.Count > 0)
                    {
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
                            row1 = new Dictionary<string, object>();
                            foreach (DataColumn col in DSData.Tables[0].Columns)
                            {
                                if (Convert.ToString(col.ColumnName) == "VideoId")
                                    row1.Add(col.ColumnName, (Row[col]));
                                else if (Convert.ToString(col.ColumnName) == "videolink")
                                    row1.Add(col.ColumnName, (Convert.ToString(Row[col])));
                                else if (Convert.ToString(col.ColumnName) == "CreatedDateTime")
                                    row1.Add(col.ColumnName, (Convert.ToString(Row[col])));
                                else if (Convert.ToString(col.ColumnName) == "Status")
                                    row1.Add(col.ColumnName, (Row[col]));
                            }
                            rows1.Add(row1);
                        }
                        row2 = new Dictionary<string, object>();
                        row2.Add("responseData", rows1);

                        row2.Add("Status", "success");
                        rows2.Add(row2);
                        strJSON = serializer1.Serialize(rows2);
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
                row1 = new Dictionary<string, object>();
                row1.Add("Status", "error");
                row1.Add("StatusMsg", ex.Message.ToString());
                rows1.Add(row1);
                strJSON = serializer1.Serialize(rows1);
            }
            return strJSON.Replace(@"\u0026", "&");
        }
        protected static DataSet convertJsonStringToDataSet(string jsonString)
        {
            XmlDocument xd = new XmlDocument();
            jsonString = "{ \"rootNode\": {" + jsonString.Trim().TrimStart('{').TrimEnd('}') + "} }";
            xd = JsonConvert.DeserializeXmlNode(jsonString);
            DataSet ds = new DataSet();
            ds.ReadXml(new XmlNodeReader(xd));
            return ds;
        }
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
