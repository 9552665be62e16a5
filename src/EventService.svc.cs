/*
 * Exposes the service operations as JSON-string methods: listing the service catalogue, adding,
 * updating and deleting a service, listing users registered under a service, and registering an
 * individual. Each method that reads input turns requestData into a DataSet with
 * convertJsonStringToDataSet, reads the first row of its first table, and checks for the required
 * columns. Where a LoginId and SessionId are required, it checks the session before touching any
 * data. Database work goes through SqlHelper stored-procedure calls on connString, and rows are
 * copied column by column into dictionaries that JavaScriptSerializer turns into the returned
 * string. Failures inside each try block are raised as exceptions and caught in the same method,
 * which returns a list holding a Status of "error" and the message instead of throwing to the
 * caller.
 */
using System;
using System.Reflection;
using System.Net;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Management;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using gift2humanity;
using System.Data.SqlClient;
using System.Security.Cryptography;
using Newtonsoft.Json;
namespace wcfhumanity
{
    public partial class EventService : IEventService
    {
        /// <summary>
        /// Returns the whole service catalogue as JSON. requestData is never read, so any value,
        /// including null, gives the same result. On success the string has the shape
        /// [{"responseData":[{...one object per service...}],"Status":"success"}]. Any failure,
        /// including an empty result set, gives [{"Status":"error","StatusMsg":"..."}] instead.
        /// </summary>
        public String GetAllService(String requestData)
        {
            String jsonResult = "";
            // The same list serves both outcomes. On success it gathers one dictionary per service
            // row and is nested under responseData. In the catch it receives the error dictionary
            // and is serialized directly. A caller can therefore tell the two shapes apart by
            // whether the top-level object carries responseData.
            List<Dictionary<String, Object>> listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> resultErrObj;
            // Holds the single success envelope, so a successful reply is always a one-element
            // JSON array.
            List<Dictionary<String, Object>> mainResponse = new List<Dictionary<string, object>>();
            Dictionary<String, Object> mainResObj;
            JavaScriptSerializer Jserializer = new JavaScriptSerializer();
            try
            {
                // Get_All_Service is run with no parameters, and only its first result table is
                // read. Any further tables the procedure returns are ignored.
                DataSet requestDS = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_All_Service");
                DataTable requestDT = requestDS.Tables[0];
                // An empty catalogue is not returned as an empty list. The else branch throws "No
                // Records Found.", which the catch turns into an error response.
                if (requestDT.Rows.Count > 0)
                {
                    // These six checks run only when at least one row came back. A missing column
                    // aborts the whole call with its own message, and no partial list is returned.
                    // DataColumnCollection.Contains matches names regardless of case, while the ==
                    // tests in the row loop below are exact. A column must therefore be spelled
                    // exactly as written there, or it passes this check but is never copied.
                    if (!requestDT.Columns.Contains("ServiceId"))
                    {
                        throw new Exception("Service ID Missing");
                    }
                    if (!requestDT.Columns.Contains("ServiceName"))
                    {
                        throw new Exception("Service Name Missing");
                    }
                    if (!requestDT.Columns.Contains("ServiceNameGuj"))
                    {
                        throw new Exception("Service Name Gujarati Missing");
                    }
                    if (!requestDT.Columns.Contains("ServiceIcon"))
                    {
                        throw new Exception("ServiceIcon Missing");
                    }
                    if (!requestDT.Columns.Contains("Status"))
                    {
                        throw new Exception("Service Status Missing");
                    }
                    if (!requestDT.Columns.Contains("CreateDateTime"))
                    {
                        throw new Exception("Service CreateDateTime Missing");
                    }
                    // Each database row becomes one dictionary keyed by column name, and the
                    // dictionaries keep the row order the procedure returned.
                    foreach (DataRow requestDR in requestDT.Rows)
                    {
                        resultErrObj = new Dictionary<String, Object>();
                        // The loop walks the result's columns rather than the if-chain. Keys
                        // therefore appear in the result set's column order, and any column not
                        // named below is dropped from the output. Each name can match at most one
                        // branch, so Dictionary.Add never sees a duplicate key within a row.
                        foreach (DataColumn DC in requestDS.Tables[0].Columns)
                        {
                            // ServiceId and Status keep their database types. ServiceName,
                            // ServiceNameGuj and CreateDateTime are turned into strings and
                            // HTML-decoded, so a stored "Food &amp; Water" becomes "Food & Water",
                            // and a DBNull becomes "". ServiceIcon is prefixed with sDomainName
                            // and "Service_Icon/", so a stored "a.png" becomes sDomainName +
                            // "Service_Icon/a.png".
                            if (Convert.ToString(DC.ColumnName) == "ServiceId")
                                resultErrObj.Add(DC.ColumnName, requestDR[DC]);
                            else if (Convert.ToString(DC.ColumnName) == "ServiceName")
                                resultErrObj.Add(DC.ColumnName, WebUtility.HtmlDecode(Convert.ToString(requestDR[DC])));
                            else if (Convert.ToString(DC.ColumnName) == "ServiceIcon")
                                resultErrObj.Add(DC.ColumnName, sDomainName + "Service_Icon/" + Convert.ToString(requestDR[DC]));
                            else if (Convert.ToString(DC.ColumnName) == "ServiceNameGuj")
                                resultErrObj.Add(DC.ColumnName, WebUtility.HtmlDecode(Convert.ToString(requestDR[DC])));
                            else if (Convert.ToString(DC.ColumnName) == "CreateDateTime")
                                resultErrObj.Add(DC.ColumnName, WebUtility.HtmlDecode(Convert.ToString(requestDR[DC])));
                            else if (Convert.ToString(DC.ColumnName) == "Status")
                                resultErrObj.Add(DC.ColumnName, requestDR[DC]);
                        }
                        // The row is added only after all its columns are copied. If a conversion
                        // throws midway, that row never reaches the list.
                        listErrObj.Add(resultErrObj);

                    }
                    // The envelope puts the row list under responseData next to Status "success",
                    // which is lower-case here and in the other read methods.
                    mainResObj = new Dictionary<String, Object>();
                    mainResObj.Add("responseData", listErrObj);
                    mainResObj.Add("Status", "success");

                    mainResponse.Add(mainResObj);
                    jsonResult = Jserializer.Serialize(mainResponse);
                }
                else
                {
                    // Reached only when Get_All_Service returned zero rows.
                    throw new Exception("No Records Found.");
                }

            }
            catch (Exception ex)
            {
                // The error object is added to listErrObj. Any service dictionaries already added
                // before the failure are serialized ahead of it in the same array.
                resultErrObj = new Dictionary<String, Object>();
                resultErrObj.Add("Status", "error");
                resultErrObj.Add("StatusMsg", ex.Message.ToString());
                listErrObj.Add(resultErrObj);
                jsonResult = Jserializer.Serialize(listErrObj);
            }
            return (jsonResult.Replace(@"\u0026", "&"));
        }
        /// <summary>
        /// Lists the service catalogue with banner details, but only for a caller whose SessionId
        /// matches the one derived for its LoginId. The request must carry LoginId and SessionId
        /// columns in its first row. Success and error responses have the same shapes as
        /// GetAllService, and CreateDateTime is returned as a plain string without HTML decoding.
        /// </summary>
        public String GetAllServiceicon(String requestData)
        {
            String jsonResult = "";
            List<Dictionary<String, Object>> listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> resultErrObj;
            List<Dictionary<String, Object>> mainResponse = new List<Dictionary<string, object>>();
            Dictionary<String, Object> mainResObj;
            JavaScriptSerializer Jserializer = new JavaScriptSerializer();
            try
            {
                // The request JSON is parsed into a DataSet. A parse failure, or a missing first
                // table, ends up in the catch as an error response.
                DataSet requestDS = convertJsonStringToDataSet(requestData);
                // An empty request table is reported as "No Records Found.", the same message used
                // for an empty catalogue further down.
                if (requestDS.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDT = requestDS.Tables[0];
                    if (!requestDT.Columns.Contains("LoginId"))
                        throw new Exception("LoginId Is Missing");
                    if (!requestDT.Columns.Contains("SessionId"))
                        throw new Exception("SessionId Missing");
                 
                    // Only the first request row is read, and any extra rows are ignored.
                    // Convert.ToString maps a DBNull to "", so a null LoginId is passed on as an
                    // empty string.
                    string LoginId = Convert.ToString(requestDT.Rows[0]["LoginId"]);
                    string SessionId = Convert.ToString(requestDT.Rows[0]["SessionId"]);
                    // The call proceeds only when the supplied SessionId string equals, exactly
                    // and case-sensitively, what Helper.Generate_N_Validate_Session returns for
                    // this LoginId. Any other value falls through to "SessionId Is Invalid.".
                    if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                    {
              
                        // Service_Get is called with 0 as its single parameter value, and only the
                        // first result table is used.
                        DataSet resultDS = SqlHelper.ExecuteDataset(connString, "Service_Get", 0);
                        DataTable resultDT = resultDS.Tables[0];
                        if (resultDT.Rows.Count > 0)
                        {
                            // Contains ignores case, but the copy loop below tests for "ServiceID"
                            // exactly. A procedure returning "ServiceId" would pass this check
                            // while the ID is left out of each row.
                            if (!resultDT.Columns.Contains("ServiceID"))
                            {
                                throw new Exception("Service ID Missing");
                            }
                            if (!resultDT.Columns.Contains("ServiceName"))
                            {
                                throw new Exception("Service Name Missing");
                            }
                            if (!resultDT.Columns.Contains("ServiceNameGuj"))
                            {
                                throw new Exception("Service Name Gujarati Missing");
                            }
                            if (!resultDT.Columns.Contains("ServiceIcon"))
                            {
                                throw new Exception("Service Icon Missing");
                            }
                            if (!resultDT.Columns.Contains("BannerDetails"))
                            {
                                throw new Exception("BannerDetails is Missing");
                            }
                            if (!resultDT.Columns.Contains("Status"))
                            {
                                throw new Exception("Service Status Missing");
                            }
                            if (!resultDT.Columns.Contains("CreateDateTime"))
                            {
                                throw new Exception("Service CreateDateTime Missing");
                            }
                            // Each row becomes one dictionary, in the order Service_Get returned
                            // the rows.
                            foreach (DataRow resultDR in resultDT.Rows)
                            {
                                resultErrObj = new Dictionary<String, Object>();


                                // Keys follow the result's column order, and columns not named in
                                // the chain are left out.
                                foreach (DataColumn DC in resultDS.Tables[0].Columns)
                                {
                                    // ServiceID and Status keep their database types, and the text
                                    // columns become strings, with DBNull becoming "". In
                                    // BannerDetails, double quotes become single quotes, then "\n"
                                    // becomes "#", then "\r" is removed. For example, Line1\r\nSay
                                    // "hi" becomes Line1\r\nSay 'hi', then Line1\r#Say 'hi', and
                                    // finally Line1#Say 'hi'. The icon gets the same sDomainName +
                                    // "Service_Icon/" prefix as in GetAllService.
                                    if (Convert.ToString(DC.ColumnName) == "ServiceID")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceName")
                                        resultErrObj.Add(DC.ColumnName, Convert.ToString(resultDR[DC]));
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceNameGuj")
                                        resultErrObj.Add(DC.ColumnName, Convert.ToString(resultDR[DC]));
                                    else if (Convert.ToString(DC.ColumnName) == "BannerDetails")
                                        resultErrObj.Add(DC.ColumnName, Convert.ToString(resultDR[DC]).Replace("\"", "'").Replace("\n", "#").Replace("\r", ""));
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceIcon")
                                        resultErrObj.Add(DC.ColumnName, sDomainName + "Service_Icon/" + Convert.ToString(resultDR[DC]));
                                    else if (Convert.ToString(DC.ColumnName) == "CreateDateTime")
                                        resultErrObj.Add(DC.ColumnName, Convert.ToString(resultDR[DC]));
                                    else if (Convert.ToString(DC.ColumnName) == "Status")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);

                                }

                                // Rows accumulate in listErrObj, which is also the list the catch
                                // writes the error object into.
                                listErrObj.Add(resultErrObj);


                            }
                            // Same success envelope as GetAllService, with the row list under
                            // responseData and Status "success".
                            mainResObj = new Dictionary<String, Object>();
                            mainResObj.Add("responseData", listErrObj);
                            mainResObj.Add("Status", "success");

                            mainResponse.Add(mainResObj);
                            jsonResult = Jserializer.Serialize(mainResponse);
                        }
                        else
                        {
                            throw new Exception("No Records Found.");
                        }

                    }
                    else
                    {
                        // A session mismatch is reported before any catalogue query runs.
                        throw new Exception("SessionId Is Invalid.");
                    }
                }
                else
                {
                    // Reached when the parsed request table has no rows.
                    throw new Exception("No Records Found.");
                }
            }
            catch (Exception ex)
            {
                // Rows added before a failure inside the loop stay in listErrObj and are
                // serialized ahead of this error object.
                resultErrObj = new Dictionary<String, Object>();
                resultErrObj.Add("Status", "error");
                resultErrObj.Add("StatusMsg", ex.Message.ToString());
                listErrObj.Add(resultErrObj);
                jsonResult = Jserializer.Serialize(listErrObj);
            }
            // Restores escaped ampersands in the same way GetAllService does.
            return (jsonResult.Replace(@"\u0026", "&"));
        }
        /// <summary>
        /// Saves one service through the Service_Save procedure, using ServiceID, ServiceName and
        /// ServiceNameGuj from the first request row. It returns
        /// [{"Status":"Success","StatusMsg":"Success"}] or the usual error array. No session check
        /// is made here.
        /// </summary>
        public String AddService(String requestData)
        {
            String jsonResult = "";
            List<Dictionary<String, Object>> listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> resultErrObj;
            JavaScriptSerializer Jserializer = new JavaScriptSerializer();
            try
            {
                // The request must parse into a DataSet whose first table has at least one row.
                // Otherwise the else branch reports "Record Not Add.".
                DataSet requestDS = convertJsonStringToDataSet(requestData);
                if (requestDS.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDT = requestDS.Tables[0];
                    // All three columns must be present, even though ServiceName and
                    // ServiceNameGuj may hold empty values. Convert.ToString turns a DBNull in
                    // those columns into "".
                    if (!requestDT.Columns.Contains("ServiceID"))
                        throw new Exception("Service ID Missing");
                    if (!requestDT.Columns.Contains("ServiceName"))
                        throw new Exception("Service Name Missing");
                    if (!requestDT.Columns.Contains("ServiceNameGuj"))
                        throw new Exception("Service Name Gujarati Missing");

                    String ServiceName = Convert.ToString(requestDT.Rows[0]["ServiceName"]);
                    String ServiceNameGuj = Convert.ToString(requestDT.Rows[0]["ServiceNameGuj"]);
                    
                    // Convert.ToInt64 throws on a non-numeric string or a DBNull ServiceID. The
                    // exception message then becomes StatusMsg.
                    Int64 ServiceID = Convert.ToInt64(requestDT.Rows[0]["ServiceID"]);

                    // Names and values are listed in the same order, so each parameter name lines
                    // up with the value at the same position in myValue.
                    String[] myParameter = { "@ServiceId", "@ServiceName", "@ServiceNameGuj"};
                    Object[] myValue = { ServiceID, ServiceName, ServiceNameGuj };
                    List<SqlParameter> mySqlParameter = new List<SqlParameter>();
                    mySqlParameter = SqlHelper.Set_SQL_Parameters(myParameter, myValue);
                    // The number returned by ExecuteNonQuery is assigned here. No outcome of the
                    // save turns into an error unless the call itself throws.
                    ServiceID = SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Service_Save", mySqlParameter.ToArray());
                    resultErrObj = new Dictionary<String, Object>();
                    // The success Status here is "Success" with a capital S, while the read
                    // methods use "success". Clients comparing the string must allow for both.
                    resultErrObj.Add("Status", "Success");
                    resultErrObj.Add("StatusMsg", "Success");
                    listErrObj.Add(resultErrObj);
                    jsonResult = Jserializer.Serialize(listErrObj);
                }
                else
                {
                    // Reached when the request table is empty.
                    throw new Exception("Record Not Add.");
                }
            }
            catch (Exception ex)
            {
                // On any exception, the caller gets the error array with the exception message as
                // StatusMsg.
                resultErrObj = new Dictionary<String, Object>();
                resultErrObj.Add("Status", "error");
                resultErrObj.Add("StatusMsg", ex.Message.ToString());
                listErrObj.Add(resultErrObj);
                jsonResult = Jserializer.Serialize(listErrObj);
            }
            return jsonResult;
        }
        /// <summary>
        /// Runs the same Service_Save procedure with the same three parameters as AddService. The
        /// two methods differ only in their error message for an empty request, so whether a row is
        /// inserted or changed is decided by the procedure from ServiceId.
        /// </summary>
        public String UpdateService(String requestData)
        {
            String jsonResult = "";
            List<Dictionary<String, Object>> listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> resultErrObj;
            JavaScriptSerializer Jserializer = new JavaScriptSerializer();
            try
            {
                // Parses requestData the same way as AddService. An empty first table gives
                // "Record Not Updated.".
                DataSet requestDS = convertJsonStringToDataSet(requestData);
                if (requestDS.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDT = requestDS.Tables[0];
                    if (!requestDT.Columns.Contains("ServiceID"))
                        throw new Exception("Service ID Missing");
                    if (!requestDT.Columns.Contains("ServiceName"))
                        throw new Exception("Service Name Missing");
                    if (!requestDT.Columns.Contains("ServiceNameGuj"))
                        throw new Exception("Service Name Gujarati Missing");

                    String ServiceName = Convert.ToString(requestDT.Rows[0]["ServiceName"]);
                    String ServiceNameGuj = Convert.ToString(requestDT.Rows[0]["ServiceNameGuj"]);
               
                    // A non-numeric or null ServiceID throws here and is reported through the
                    // catch.
                    Int64 ServiceID = Convert.ToInt64(requestDT.Rows[0]["ServiceID"]);

                    String[] myParameter = { "@ServiceId", "@ServiceName", "@ServiceNameGuj" };
                    Object[] myValue = { ServiceID, ServiceName, ServiceNameGuj};
                    List<SqlParameter> mySqlParameter = new List<SqlParameter>();
                    mySqlParameter = SqlHelper.Set_SQL_Parameters(myParameter, myValue);
                    // As in AddService, the return value of the save is not checked, and success
                    // is reported whenever no exception is thrown.
                    ServiceID = SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Service_Save", mySqlParameter.ToArray());
                    resultErrObj = new Dictionary<String, Object>();
                    resultErrObj.Add("Status", "Success");
                    resultErrObj.Add("StatusMsg", "Success");
                    listErrObj.Add(resultErrObj);
                    jsonResult = Jserializer.Serialize(listErrObj);
                }
                else
                {
                    // Reached only when the parsed request has no rows.
                    throw new Exception("Record Not Updated.");
                }
            }
            catch (Exception ex)
            {
                resultErrObj = new Dictionary<String, Object>();
                resultErrObj.Add("Status", "error");
                resultErrObj.Add("StatusMsg", ex.Message.ToString());
                listErrObj.Add(resultErrObj);
                jsonResult = Jserializer.Serialize(listErrObj);
            }
            return jsonResult;
        }
        /// <summary>
        /// Deletes one service by passing ServiceID from the first request row to Service_Delete.
        /// It answers with the same Success or error array as AddService, and no session check is
        /// made.
        /// </summary>
        public String DeleteService(String requestData)
        {
            String jsonResult = "";
            List<Dictionary<String, Object>> listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> resultErrObj;
            JavaScriptSerializer Jserializer = new JavaScriptSerializer();
            try
            {
                DataSet requestDS = convertJsonStringToDataSet(requestData);
                if (requestDS.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDT = requestDS.Tables[0];
                    if (!requestDT.Columns.Contains("ServiceID"))
                        throw new Exception("Service ID Missing");

                    // ServiceID must convert to a 64-bit integer. Other request columns are
                    // ignored.
                    Int64 ServiceID = Convert.ToInt64(requestDT.Rows[0]["ServiceID"]);

                    // A single parameter name is paired with a single value.
                    String[] myParameter = { "@ServiceId" };
                    Object[] myValue = { ServiceID };
                    List<SqlParameter> mySqlParameter = new List<SqlParameter>();
                    mySqlParameter = SqlHelper.Set_SQL_Parameters(myParameter, myValue);
                    // The deletion is reported as successful whenever this call does not throw,
                    // whatever count it returns.
                    ServiceID = SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Service_Delete", mySqlParameter.ToArray());
                    resultErrObj = new Dictionary<String, Object>();
                    resultErrObj.Add("Status", "Success");
                    resultErrObj.Add("StatusMsg", "Success");
                    listErrObj.Add(resultErrObj);
                    jsonResult = Jserializer.Serialize(listErrObj);
                }
                else
                {
                    // Reached when the request table is empty.
                    throw new Exception("Record Not Delete.");
                }
            }
            catch (Exception ex)
            {
                resultErrObj = new Dictionary<String, Object>();
                resultErrObj.Add("Status", "error");
                resultErrObj.Add("StatusMsg", ex.Message.ToString());
                listErrObj.Add(resultErrObj);
                jsonResult = Jserializer.Serialize(listErrObj);
            }
            return jsonResult;
        }
        /// <summary>
        /// Returns the users registered under a given ServiceId, as seen by a logged-in caller. The
        /// request needs LoginId, SessionId, MobileNo and ServiceId. After the session check,
        /// MobileNo must match a login through SP_Get_LoginInfo_By_MobileNo before any user data is
        /// read. The success shape is [{"responseData":[...users...],"Status":"success"}].
        /// </summary>
        public String GetUserInfo_ServiceWise(String requestData)
        {
            String jsonResult = "";
            List<Dictionary<String, Object>> listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> resultErrObj;
            List<Dictionary<String, Object>> result_listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> result_resultErrObj;
            List<Dictionary<String, Object>> user_Reference_listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> user_Reference_resultErrObj;
            List<Dictionary<String, Object>> user_Family_listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> user_Family_resultErrObj;
            List<Dictionary<String, Object>> mainResponse = new List<Dictionary<string, object>>();
            Dictionary<String, Object> mainResObj;
            JavaScriptSerializer Jserializer = new JavaScriptSerializer();
            try
            {
                // Parses the request. Unlike the other methods, there is no row-count check, so an
                // empty first table makes Rows[0] below throw, and the catch reports that
                // exception's message.
                DataSet requestDS = convertJsonStringToDataSet(requestData);
                DataTable requestDT = requestDS.Tables[0];
                // All four columns must be present. The first missing one stops the call with its
                // own message.
                if (!requestDT.Columns.Contains("LoginId"))
                    throw new Exception("LoginId Is Missing");
                if (!requestDT.Columns.Contains("SessionId"))
                    throw new Exception("SessionId Missing");
                if (!requestDT.Columns.Contains("MobileNo"))
                    throw new Exception("MobileNo Missing");
                if (!requestDT.Columns.Contains("ServiceId"))
                    throw new Exception("ServiceId Missing");
                // Only the first request row is used, and DBNull values become "".
                String MobileNo = Convert.ToString(requestDT.Rows[0]["MobileNo"]);
                String LoginId = Convert.ToString(requestDT.Rows[0]["LoginId"]);
                String ServiceId = Convert.ToString(requestDT.Rows[0]["ServiceId"]);      
                String SessionId = Convert.ToString(requestDT.Rows[0]["SessionId"]);
                // Same exact, case-sensitive session comparison as GetAllServiceicon. A mismatch
                // skips every database call.
                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {
                    // Looks up a login by the supplied MobileNo. A lookup with no rows is reported
                    // as "No Records Found.".
                    DataSet loginDS = SqlHelper.ExecuteDataset(connString, "SP_Get_LoginInfo_By_MobileNo", MobileNo);
                    DataTable loginDT = loginDS.Tables[0];
                    if (loginDT.Rows.Count > 0)
                    {
                        // The user list is fetched only when the lookup result has a LoginId
                        // column. Otherwise responseData is an empty array while Status is still
                        // "success".
                        if (loginDT.Columns.Contains("LoginId"))
                        {
                            // Both LoginId and ServiceId from the request are converted with
                            // Convert.ToUInt64. An empty, non-numeric or negative value, such as
                            // "-1", throws and becomes the error message. The user query uses the
                            // caller's LoginId, not the one found by mobile number.
                            DataSet resultDS = SqlHelper.ExecuteDataset(connString, "SP_Get_AllUser_By_ServiceId", Convert.ToUInt64(LoginId), Convert.ToUInt64(ServiceId));
                            // Each user row becomes one dictionary in listErrObj, in the order the
                            // procedure returned the rows.
                            foreach (DataRow resultDR in resultDS.Tables[0].Rows)
                            {
                                resultErrObj = new Dictionary<String, Object>();
                                // Only columns named in the chain below are copied, with their
                                // database types unchanged. Because the key is the column name and
                                // each column appears once in a result, Dictionary.Add cannot
                                // collide, even where a name is tested twice.
                                foreach (DataColumn DC in resultDS.Tables[0].Columns)
                                {
                                    if (Convert.ToString(DC.ColumnName) == "RegistartionId")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "OrgName")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "OrgAddress1")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "OrgAddress2")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "OrgEstDate")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ContactPersonName")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Address1")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Address2")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "State")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "City")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Pincode")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmailId1")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmailId2")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ContactNO1")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ContactNO2")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "DateOfBirth")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Qualification")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Gender")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Age")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceTypeId")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ReferenceByName")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ReferenceByAddress")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ReferenceByContactNo")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyContactPerson")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyContactNo")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyRelationship")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyRelationship")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceTypeId")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceName")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceNameGuj")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceId")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ShareMobileNo")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ShareEmailId")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ShareOtherContactDetail")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ShareMobileNoConfirm")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ShareOtherContactDetailConfirm")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "LoginId")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "MobileNo")
                                        resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                }
                                // The user dictionary is added after all its columns are copied.
                                listErrObj.Add(resultErrObj);
                            }
                        }

                        if (loginDT.Columns.Contains("LoginId"))
                        {
                            DataSet serviceDS = SqlHelper.ExecuteDataset(connString, "SP_Get_Service_By_LoginId", Convert.ToUInt64(loginDT.Rows[0].ItemArray[0]));                     
                            foreach (DataRow resultDR in serviceDS.Tables[0].Rows)
                            {
                                result_resultErrObj = new Dictionary<String, Object>();
                                foreach (DataColumn DC in serviceDS.Tables[0].Columns)
                                {
                                    if (Convert.ToString(DC.ColumnName) == "ServiceID")
                                        result_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceName")
                                        result_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ServiceNameGuj")
                                        result_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Status")
                                        result_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                }
                                result_listErrObj.Add(result_resultErrObj);
                               
                            }
                            
                            DataSet referenceDS = SqlHelper.ExecuteDataset(connString, "SP_User_ReferenceDetails_Get", Convert.ToUInt64(loginDT.Rows[0].ItemArray[0]));                            
                            foreach (DataRow resultDR in referenceDS.Tables[0].Rows)
                            {
                                user_Reference_resultErrObj = new Dictionary<String, Object>();
                                foreach (DataColumn DC in referenceDS.Tables[0].Columns)
                                {
                                    if (Convert.ToString(DC.ColumnName) == "ReferenceByName")
                                        user_Reference_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ReferenceByAddress")
                                        user_Reference_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "ReferenceByContactNo")
                                        user_Reference_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyConatactPerson")
                                        user_Reference_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyContactNo")
                                        user_Reference_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyAddress")
                                        user_Reference_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "EmergencyRelationship")
                                        user_Reference_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                }
                                user_Reference_listErrObj.Add(user_Reference_resultErrObj);

                            }

                            DataSet familyDS = SqlHelper.ExecuteDataset(connString, "SP_User_FamilyDetails_Get", Convert.ToUInt64(loginDT.Rows[0].ItemArray[0]));
                            foreach (DataRow resultDR in familyDS.Tables[0].Rows)
                            {
                                user_Family_resultErrObj = new Dictionary<String, Object>();
                                foreach (DataColumn DC in familyDS.Tables[0].Columns)
                                {
                                    if (Convert.ToString(DC.ColumnName) == "FamilyMemName")
                                        user_Family_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                    else if (Convert.ToString(DC.ColumnName) == "Relationship")
                                        user_Family_resultErrObj.Add(DC.ColumnName, resultDR[DC]);
                                }
                                user_Family_listErrObj.Add(user_Family_resultErrObj);

                            }


                        }



                        // responseData carries the user rows collected in listErrObj.
                        mainResObj = new Dictionary<String, Object>();
                        mainResObj.Add("responseData", listErrObj);
                        mainResObj.Add("Status", "success");

                        mainResponse.Add(mainResObj);
                        jsonResult = Jserializer.Serialize(mainResponse);
                    }
                    else
                    {
                        // Reached when no login matches the supplied MobileNo.
                        throw new Exception("No Records Found.");
                    }

                }

                else
                {
                    // Reached when the SessionId does not match, before any database call is made.
                    throw new Exception("SessionId Is Invalid.");
                }
            }
            catch (Exception ex)
            {
                // Any user rows already in listErrObj stay there, so a failure after the user
                // query gives those rows followed by this error object in one array.
                resultErrObj = new Dictionary<String, Object>();

                resultErrObj.Add("Status", "error");
                resultErrObj.Add("StatusMsg", ex.Message.ToString());
                listErrObj.Add(resultErrObj);
                jsonResult = Jserializer.Serialize(listErrObj);
            }
            return (jsonResult.Replace(@"\u0026", "&"));
        }
        /// <summary>
        /// Registers an individual and creates a login for them, keyed by the first contact number.
        /// It rejects a ContactNO1 already known to SP_check_mobileno_Duplicate, saves the
        /// registration, then saves the login with an empty password. It returns the Success or
        /// error array used by AddService, and no session check is made.
        /// </summary>
        public String Add_Individual_Save(String requestData)
        {
            String jsonResult = "";
            List<Dictionary<String, Object>> listErrObj = new List<Dictionary<string, object>>();
            Dictionary<String, Object> resultErrObj;
            JavaScriptSerializer Jserializer = new JavaScriptSerializer();
            try
            {
                // The request must parse into a DataSet whose first table has at least one row.
                // Otherwise the else branch reports "Registartion Not Successfully.".
                DataSet requestDS = convertJsonStringToDataSet(requestData);
                if (requestDS.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDT = requestDS.Tables[0];
                    // All fifteen columns must be present before anything is read, though their
                    // values may be empty. The checks run in this order, and the first missing
                    // column names the error.
                    if (!requestDT.Columns.Contains("RegistartionId"))
                        throw new Exception("RegistartionId Missing");
                    if (!requestDT.Columns.Contains("ContactPersonName"))
                        throw new Exception("ContactPersonName Name Missing");
                    if (!requestDT.Columns.Contains("Address1"))
                        throw new Exception("Address1 is Missing");
                    if (!requestDT.Columns.Contains("Address2"))
                        throw new Exception("Address2 is Missing");
                    if (!requestDT.Columns.Contains("State"))
                        throw new Exception("State is Missing");
                    if (!requestDT.Columns.Contains("City"))
                        throw new Exception("City is Missing");
                    if (!requestDT.Columns.Contains("Pincode"))
                        throw new Exception("Pincode is Missing");
                    if (!requestDT.Columns.Contains("EmailId1"))
                        throw new Exception("EmailId1 is Missing");
                    if (!requestDT.Columns.Contains("EmailId2"))
                        throw new Exception("EmailId2 is Missing");
                    if (!requestDT.Columns.Contains("ContactNO1"))
                        throw new Exception("ContactNO1 is Missing");
                    if (!requestDT.Columns.Contains("ContactNO2"))
                        throw new Exception("ContactNO2 is Missing");
                    if (!requestDT.Columns.Contains("DateOfBirth"))
                        throw new Exception("DateOfBirth is Missing");
                    if (!requestDT.Columns.Contains("Qualification"))
                        throw new Exception("Qualification is Missing");
                    if (!requestDT.Columns.Contains("Gender"))
                        throw new Exception("Gender is Missing");
                    if (!requestDT.Columns.Contains("Age"))
                        throw new Exception("Age is Missing");

                    // RegistartionId must convert to a 64-bit integer, or the call fails here.
                    // Every other field is read as a string, with DBNull becoming "".
                    Int64 RegistartionId = Convert.ToInt64(requestDT.Rows[0]["RegistartionId"]);
                    String ContactPersonName = Convert.ToString(requestDT.Rows[0]["ContactPersonName"]);
                    String Address1 = Convert.ToString(requestDT.Rows[0]["Address1"]);
                    String Address2 = Convert.ToString(requestDT.Rows[0]["Address2"]);
                    String State = Convert.ToString(requestDT.Rows[0]["State"]);
                    String City = Convert.ToString(requestDT.Rows[0]["City"]);
                    String Pincode = Convert.ToString(requestDT.Rows[0]["Pincode"]);
                    String EmailId1 = Convert.ToString(requestDT.Rows[0]["EmailId1"]);
                    String EmailId2 = Convert.ToString(requestDT.Rows[0]["EmailId2"]);
                    String ContactNO1 = Convert.ToString(requestDT.Rows[0]["ContactNO1"]);
                    String ContactNO2 = Convert.ToString(requestDT.Rows[0]["ContactNO2"]);
                    // DateOfBirth and Age are passed on as the strings received, with no parsing
                    // or range check in this method.
                    String DateOfBirth = Convert.ToString(requestDT.Rows[0]["DateOfBirth"]);
                    String Qualification = Convert.ToString(requestDT.Rows[0]["Qualification"]);
                    String Gender = Convert.ToString(requestDT.Rows[0]["Gender"]);
                    String Age = Convert.ToString(requestDT.Rows[0]["Age"]);

                    // The service type is fixed at 1 for every registration saved by this method.
                    // It is not read from the request.
                    Int64 ServiceTypeId = 1;


                    // The duplicate check is keyed only on ContactNO1. ContactNO2 is not checked.
                    String[] myParameter_mobile = { "@ContactNO1" };
                    Object[] myValue_mobile = { ContactNO1 };
                    List<SqlParameter> mySqlParameter_mobile = new List<SqlParameter>();
                    mySqlParameter_mobile = SqlHelper.Set_SQL_Parameters(myParameter_mobile, myValue_mobile);

                    // Convert.ToInt64 on a null scalar gives 0, so a procedure returning no row
                    // counts as "not a duplicate". A DBNull scalar or a non-numeric scalar would
                    // throw instead.
                    Int64 SameOrg = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "SP_check_mobileno_Duplicate", mySqlParameter_mobile.ToArray()));
                    // Any positive result rejects the request before a registration is written.
                    // For example, a result of 1 gives "Mobile Number Already Registered.".
                    if (SameOrg > 0)
                    {
                        throw new Exception("Mobile Number Already Registered.");
                    }


                    // The sixteen names must stay in the same order as the sixteen values in
                    // myValue, so that each name lines up with the value at its position.
                    String[] myParameter = { "@RegistartionId",
                    "@ContactPersonName", "@Address1", "@Address2", "@State", "@City","@Pincode",
                    "@EmailId1","@EmailId2", "@ContactNO1","@ContactNO2", "@DateOfBirth","@Qualification",
                    "@Gender","@Age","@ServiceTypeId"};

                    // ServiceTypeId is last in both arrays, matching the "@ServiceTypeId" name.
                    Object[] myValue = { RegistartionId,
                    ContactPersonName,Address1,Address2,State,City,Pincode,
                    EmailId1,EmailId2,ContactNO1,ContactNO2,DateOfBirth,Qualification,Gender,Age,ServiceTypeId};

                    List<SqlParameter> mySqlParameter = new List<SqlParameter>();
                    mySqlParameter = SqlHelper.Set_SQL_Parameters(myParameter, myValue);
                    // The scalar from Registration_Individual_Save is taken as the saved
                    // registration id. Null converts to 0, and that is then treated as a failed
                    // save.
                    Int64 SavedRegistartionId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Registration_Individual_Save", mySqlParameter.ToArray()));


                    // A zero or negative id means the registration is treated as not saved, and no
                    // login is created.
                    if (SavedRegistartionId > 0)
                    {
                        // LoginId_Out and the empty Password are passed as plain values in the
                        // Login_Save argument list.
                        Int64 LoginId_Out = 0;
                        String Password = "";

                        // Values are passed by position: 0, the saved registration id, ContactNO1
                        // as the login name, an empty password, and 0. The scalar result is taken
                        // as the new LoginId.
                        Int64 LoginId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "Login_Save", LoginId_Out, SavedRegistartionId, ContactNO1, Password, 0));
                        // A LoginId of 0 or less is reported as a failed registration.
                        // Registration_Individual_Save has already been called by this point.
                        if (LoginId <= 0)
                            throw new Exception("Registartion Not Successfully.");
                    }
                    else
                    {
                        // Reached when the registration save returned 0 or less.
                        throw new Exception("Registartion Not Successfully.");
                    }

                    // Success is reported only after both the registration id and the login id
                    // came back positive.
                    resultErrObj = new Dictionary<String, Object>();
                    resultErrObj.Add("Status", "Success");
                    resultErrObj.Add("StatusMsg", "Success");
                    listErrObj.Add(resultErrObj);
                    jsonResult = Jserializer.Serialize(listErrObj);
                }
                else
                {
                    // Reached when the request table is empty.
                    throw new Exception("Registartion Not Successfully.");
                }


            }
            catch (Exception ex)
            {
                // Duplicate numbers, missing columns, bad conversions and database errors all end
                // here, with the exception message as StatusMsg.
                resultErrObj = new Dictionary<String, Object>();
                resultErrObj.Add("Status", "error");
                resultErrObj.Add("StatusMsg", ex.Message.ToString());
                listErrObj.Add(resultErrObj);
                jsonResult = Jserializer.Serialize(listErrObj);
            }


            return jsonResult;
        }
    }
}
