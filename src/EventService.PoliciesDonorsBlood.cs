/*
 * Exposes request handlers for a user's contact-sharing policy, blood donor registration and
 * listing, blood requests, and volunteer or coordinator sign-up. Each public method takes a JSON
 * string, turns it into a DataSet with convertJsonStringToDataSet, reads only the first row of the
 * first table, and checks that the needed columns exist. It then compares the supplied SessionId
 * with Helper.Generate_N_Validate_Session(LoginId) before it calls a stored procedure through
 * SqlHelper on connString. Every failure inside a method is caught and returned as a serialized
 * error object, so callers get a JSON string back rather than an exception.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Data;
using System.Data.SqlClient;

using gift2humanity;

namespace wcfhumanity
{
    public partial class EventService : IEventService
    {
        #region Get_User_Policy_Setting
        /// <summary>
        /// Returns the sharing-policy flags stored for a mobile number. The request must carry
        /// LoginId, SessionId and MobileNo, the session must match, and the mobile number must
        /// belong to that LoginId. On success the shape is
        /// [{"responseData":[rows],"Status":"success"}]. Each row holds only the seven policy
        /// columns, in the order the procedure returns them. Any exception, including a row that is
        /// not found, comes back as [{"Status":"error","StatusMsg":message}].
        /// </summary>
        public string GetUserPolicySetting(string requestData)
        {
            string Result = "";
            // TableRows is used on both paths. On success it is nested inside responseList, and in
            // the catch block it is serialized directly. This is why the success and error JSON
            // have different top-level contents.
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            List<Dictionary<string, object>> responseList = new List<Dictionary<string, object>>();
            Dictionary<string, object> responseData;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                // Only Tables[0] and its Rows[0] are read after this call. If the request yields a
                // table with no rows, the Rows[0] reads below throw IndexOutOfRangeException,
                // which the catch turns into an error response.
                DataSet dsData = convertJsonStringToDataSet(requestData);


                DataTable dtLogin = dsData.Tables[0];

                // The three column checks run before any value is read. The first missing column
                // in this order (LoginId, then SessionId, then MobileNo) is the one named in the
                // error message.
                if (!dtLogin.Columns.Contains("LoginId"))
                    throw new Exception("LoginId Is Missing");

                if (!dtLogin.Columns.Contains("SessionId"))
                    throw new Exception("SessionId Missing");

                if (!dtLogin.Columns.Contains("MobileNo"))
                    throw new Exception("MobileNo Missing");

                string MobileNo = Convert.ToString(dtLogin.Rows[0]["MobileNo"]);

                string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);

                // This is the session gate. The request passes only when the supplied SessionId
                // string equals exactly what Helper.Generate_N_Validate_Session returns for this
                // LoginId. Any other value skips to the "SessionId Is Invalid." error in the else
                // branch.
                if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                {
                    // After the session matches, the mobile number must map back to the same
                    // LoginId. Convert.ToString turns a null result into an empty string, so a
                    // mobile number with no owner fails this check for any non-empty LoginId. The
                    // error text is the same as for a bad session.
                    if (Convert.ToString(SqlHelper.ExecuteScalar(connString, "SP_Get_LoginId_By_MobileNo", MobileNo)) != userId) throw new Exception("SessionId Is Invalid.");
                    DataSet dsResult = SqlHelper.ExecuteDataset(connString, "SP_User_Policy_Get", MobileNo);


                    DataTable dtOut = dsResult.Tables[0];

                    // An empty result is reported as an error ("No Records Found.") and never as a
                    // success with an empty responseData list.
                    if (dtOut.Rows.Count > 0)
                    {
                        // Nine columns must be present before any row is copied. CreatedDateTime
                        // and UpdateDateTime are among them, but the copy loop below does not put
                        // either of them into the output.
                        if (!dtOut.Columns.Contains("MobileNo"))
                        {
                            throw new Exception("MobileNo Missing");
                        }

                        if (!dtOut.Columns.Contains("ShareMobileNo"))
                        {
                            throw new Exception("ShareMobileNo Missing");
                        }

                        if (!dtOut.Columns.Contains("ShareEmailId"))
                        {
                            throw new Exception("ShareEmailId Missing");
                        }

                        if (!dtOut.Columns.Contains("ShareOtherContactDetail"))
                        {
                            throw new Exception("ShareOtherContactDetail Missing");
                        }

                        if (!dtOut.Columns.Contains("ShareMobileNoConfirm"))
                        {
                            throw new Exception("ShareMobileNoConfirm Missing");
                        }

                        if (!dtOut.Columns.Contains("ShareEmailIdConfirm"))
                        {
                            throw new Exception("ShareEmailIdConfirm Missing");
                        }

                        if (!dtOut.Columns.Contains("ShareOtherContactDetailConfirm"))
                        {
                            throw new Exception("ShareOtherContactDetailConfirm Missing");
                        }

                        if (!dtOut.Columns.Contains("CreatedDateTime"))
                        {
                            throw new Exception("CreatedDateTime Missing");
                        }

                        if (!dtOut.Columns.Contains("UpdateDateTime"))
                        {
                            throw new Exception("UpdateDateTime Missing");
                        }

                        foreach (DataRow dr in dtOut.Rows)
                        {
                            Row = new Dictionary<string, object>();

                            // The column loop keeps a column only when its name is one of the
                            // seven listed, so any other column is dropped. Keys are added in the
                            // result set's column order, and each value is the raw cell, not a
                            // string.
                            foreach (DataColumn col in dsResult.Tables[0].Columns)
                            {

                                if (Convert.ToString(col.ColumnName) == "MobileNo")
                                    Row.Add(col.ColumnName, dr[col]);

                                else if (Convert.ToString(col.ColumnName) == "ShareMobileNo")
                                    Row.Add(col.ColumnName, dr[col]);

                                else if (Convert.ToString(col.ColumnName) == "ShareEmailId")
                                    Row.Add(col.ColumnName, dr[col]);

                                else if (Convert.ToString(col.ColumnName) == "ShareOtherContactDetail")
                                    Row.Add(col.ColumnName, dr[col]);

                                else if (Convert.ToString(col.ColumnName) == "ShareMobileNoConfirm")
                                    Row.Add(col.ColumnName, dr[col]);

                                else if (Convert.ToString(col.ColumnName) == "ShareEmailIdConfirm")
                                    Row.Add(col.ColumnName, dr[col]);

                                else if (Convert.ToString(col.ColumnName) == "ShareOtherContactDetailConfirm")
                                    Row.Add(col.ColumnName, dr[col]);

                            }

                            TableRows.Add(Row);

                        }
                        // The success envelope is a one-element list. Its "responseData" holds
                        // every row dictionary, and "Status" is lower-case "success".
                        responseData = new Dictionary<string, object>();
                        responseData.Add("responseData", TableRows);
                        responseData.Add("Status", "success");
                        responseList.Add(responseData);

                        Result = serializer.Serialize(responseList);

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
                // The error envelope holds only Status "error" and the exception message. No
                // responseData key is present, so clients must check Status before they read data.
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result.Replace(@"\u0026", "&"); ;
        }

        #endregion
        #region Edit_User_Policy_Setting
        /// <summary>
        /// Saves the six contact-sharing flags for a mobile number. It follows the same checks as
        /// GetUserPolicySetting: the columns must exist, the session must match, and the mobile
        /// number must belong to LoginId. On success it returns
        /// [{"Status":"Success","StatusMsg":"Success"}] with a capital S, and on any exception it
        /// returns the usual error list. The result is returned without the ampersand restore used
        /// by the read methods.
        /// </summary>
        public string EditUserPolicySetting(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);

                // A first table with zero rows is rejected here with "User Policy Not Updated."
                // before any column is checked.
                if (dsData.Tables[0].Rows.Count > 0)
                {

                    DataTable dtLogin = dsData.Tables[0];

                    // The columns are checked in this order: the mobile number and the six flags
                    // first, then LoginId and SessionId. A request missing several columns reports
                    // only the first one in this sequence.
                    if (!dtLogin.Columns.Contains("MobileNo"))
                        throw new Exception("MobileNo ID Missing");

                    if (!dtLogin.Columns.Contains("ShareMobileNo"))
                        throw new Exception("ShareMobileNo Missing");

                    if (!dtLogin.Columns.Contains("ShareEmailId"))
                        throw new Exception("ShareEmailId is Missing");

                    if (!dtLogin.Columns.Contains("ShareOtherContactDetail"))
                        throw new Exception("ShareOtherContactDetail is Missing");

                    if (!dtLogin.Columns.Contains("ShareMobileNoConfirm"))
                        throw new Exception("ShareMobileNoConfirm is Missing");

                    if (!dtLogin.Columns.Contains("ShareEmailIdConfirm"))
                        throw new Exception("ShareEmailIdConfirm is Missing");

                    if (!dtLogin.Columns.Contains("ShareOtherContactDetailConfirm"))
                        throw new Exception("ShareOtherContactDetailConfirm is Missing");

                    if (!dtLogin.Columns.Contains("LoginId"))
                        throw new Exception("LoginId Is Missing");

                    if (!dtLogin.Columns.Contains("SessionId"))
                        throw new Exception("SessionId Missing");

                    string MobileNo = Convert.ToString(dtLogin.Rows[0]["MobileNo"]);
                    // Convert.ToBoolean accepts a bool, a number (where any non-zero value is
                    // true), or the text "true"/"false" in any case. A text value such as "1"
                    // raises FormatException, which becomes an error response. This differs from
                    // Add_Volunteer_Coordinator_Save, which compares the text with "1".
                    bool ShareMobileNo = Convert.ToBoolean(dtLogin.Rows[0]["ShareMobileNo"]);
                    bool ShareEmailId = Convert.ToBoolean(dtLogin.Rows[0]["ShareEmailId"]);
                    bool ShareOtherContactDetail = Convert.ToBoolean(dtLogin.Rows[0]["ShareOtherContactDetail"]);
                    bool ShareMobileNoConfirm = Convert.ToBoolean(dtLogin.Rows[0]["ShareMobileNoConfirm"]);
                    bool ShareEmailIdConfirm = Convert.ToBoolean(dtLogin.Rows[0]["ShareEmailIdConfirm"]);
                    bool ShareOtherContactDetailConfirm = Convert.ToBoolean(dtLogin.Rows[0]["ShareOtherContactDetailConfirm"]);
                    // The server's local clock supplies this timestamp. The client never sends it,
                    // and it is passed as the last procedure argument.
                    DateTime CreatedDateTime = DateTime.Now;

                    string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                    string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);

                    // This is the same exact-match session gate as in GetUserPolicySetting. Here
                    // it runs only after all seven policy values have converted without error.
                    if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                    {
                        // The ownership lookup runs before the write, so a session that is valid
                        // for one user cannot change the policy of another user's mobile number.
                        if (Convert.ToString(SqlHelper.ExecuteScalar(connString, "SP_Get_LoginId_By_MobileNo", MobileNo)) != userId) throw new Exception("SessionId Is Invalid.");

                        // The eight values are passed without names, in this fixed sequence.
                        // Reordering them or inserting a value changes which procedure argument
                        // receives which flag.
                        SqlHelper.ExecuteNonQuery(connString, "SP_User_Policy_Edit", MobileNo, ShareMobileNo, ShareEmailId, ShareOtherContactDetail, ShareMobileNoConfirm, ShareEmailIdConfirm, ShareOtherContactDetailConfirm, CreatedDateTime);

                        Row = new Dictionary<string, object>();
                        Row.Add("Status", "Success");
                        Row.Add("StatusMsg", "Success");

                        TableRows.Add(Row);

                        Result = serializer.Serialize(TableRows);

                    }
                    else
                    {
                        throw new Exception("SessionId Is Invalid.");
                    }
                }
                else
                {
                    throw new Exception("User Policy Not Updated.");

                }
            }
            catch (Exception ex)
            {
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result;
        }

        #endregion
        #region Add_Donor_Save
        /// <summary>
        /// Registers a registration id as a donor for a service, recording weight and blood group.
        /// The caller's LoginId must own the registration, and the registration must not already be
        /// a donor for that service. Success returns a fixed Success/Success object, and any
        /// failure returns the error list.
        /// </summary>
        public string Add_Donor_Save(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);

                // An empty first table fails here with "Donor Not Successfully." before any column
                // is checked.
                if (dsData.Tables[0].Rows.Count > 0)
                {

                    DataTable dtLogin = dsData.Tables[0];

                    if (!dtLogin.Columns.Contains("RegistartionId"))
                        throw new Exception("RegistartionId ID Missing");

                    if (!dtLogin.Columns.Contains("ServiceId"))
                        throw new Exception("ServiceId ID Missing");
                    if (!dtLogin.Columns.Contains("Weight"))
                        throw new Exception("Weight Missing");

                    if (!dtLogin.Columns.Contains("BloodGroup"))
                        throw new Exception("BloodGroup Missing");

                    if (!dtLogin.Columns.Contains("LoginId"))
                        throw new Exception("LoginId Is Missing");

                    if (!dtLogin.Columns.Contains("SessionId"))
                        throw new Exception("SessionId Missing");

                    // Convert.ToInt64 on text such as "12.5" or "" throws FormatException. Weight
                    // goes through Convert.ToDecimal, so a value such as "62.5" is accepted. Any
                    // conversion failure ends in the catch block.
                    Int64 RegistartionId = Convert.ToInt64(dtLogin.Rows[0]["RegistartionId"]);
                    Int64 ServiceId = Convert.ToInt64(dtLogin.Rows[0]["ServiceId"]);
                    decimal Weight = Convert.ToDecimal(dtLogin.Rows[0]["Weight"]);
                    string BloodGroup = Convert.ToString(dtLogin.Rows[0]["BloodGroup"]);

                    string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                    string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);

                    if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                    {
                        // Ownership is looked up by registration id. A registration that does not
                        // resolve to this LoginId is refused with the session error message.
                        if (Convert.ToString(SqlHelper.ExecuteScalar(connString, "SP_Get_LoginId_By_RegistartionId", RegistartionId)) != userId) throw new Exception("SessionId Is Invalid.");

                        // The duplicate check uses named parameters. Keys and values are written
                        // in matching order, so @RegistartionId pairs with RegistartionId and
                        // @ServiceId pairs with ServiceId.
                        string[] Check_keys = new string[] { "@RegistartionId", "@ServiceId" };

                        object[] Check_values = new object[] { RegistartionId, ServiceId };

                        List<SqlParameter> Check_paramlist = new List<SqlParameter>();

                        Check_paramlist = SqlHelper.Set_SQL_Parameters(Check_keys, Check_values);

                        // A null scalar converts to 0 and lets the save go ahead. Any count above
                        // zero, for example 1 for an existing donor row, stops here with "Donor
                        // Already Registered." and nothing is saved.
                        Int64 result = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "SP_check_Donor_Service_Duplicate", Check_paramlist.ToArray()));
                        if (result > 0)
                        {
                            throw new Exception("Donor Already Registered.");
                        }

                        // The four keys match the four values by position: id, service, weight,
                        // then blood group. Changing one array without the other would bind the
                        // wrong values.
                        string[] keys = new string[] { "@RegistartionId", "@ServiceId", "@Weight", "@BloodGroup" };

                        object[] values = new object[] { RegistartionId, ServiceId, Weight, BloodGroup };

                        List<SqlParameter> paramlist = new List<SqlParameter>();

                        paramlist = SqlHelper.Set_SQL_Parameters(keys, values);

                        // The save runs only after the session, ownership and duplicate checks
                        // have all passed. The scalar it returns is converted to Int64, so a
                        // non-numeric result would throw and be reported as an error even after
                        // the row was written.
                        Int64 DonorID = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Donor_Save", paramlist.ToArray()));

                        Row = new Dictionary<string, object>();
                        Row.Add("Status", "Success");
                        Row.Add("StatusMsg", "Success");

                        TableRows.Add(Row);

                        Result = serializer.Serialize(TableRows);

                    }
                    else
                    {
                        throw new Exception("SessionId Is Invalid.");
                    }
                }
                else
                {
                    throw new Exception("Donor Not Successfully.");
                }
            }
            catch (Exception ex)
            {
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result;
        }
        #endregion
        #region Total_Donor_By_ServiceId
        /// <summary>
        /// Lists the donors for a service id. Access depends only on the session match, because no
        /// ownership lookup is made. Each row is flattened to string values under eleven fixed keys
        /// and wrapped in the success envelope. An empty list is reported as "No Records Found.".
        /// </summary>
        public string Total_Donor_By_ServiceId(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            List<Dictionary<string, object>> responseList = new List<Dictionary<string, object>>();
            Dictionary<string, object> responseData;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);


                // No row-count check is made first. A table with no rows fails at the Rows[0]
                // reads below and is returned through the catch block.
                DataTable dtLogin = dsData.Tables[0];

                if (!dtLogin.Columns.Contains("LoginId"))
                    throw new Exception("LoginId Is Missing");

                if (!dtLogin.Columns.Contains("SessionId"))
                    throw new Exception("SessionId Missing");

                if (!dtLogin.Columns.Contains("ServiceId"))
                    throw new Exception("ServiceId Missing");

                // ServiceId must convert to Int64. Text such as "abc" throws FormatException
                // before the session is checked.
                string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                Int64 ServiceId = Convert.ToInt64(dtLogin.Rows[0]["ServiceId"]);

                if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                {
                    // The service id is the only procedure argument, so the result depends only on
                    // the service and not on which user asks.
                    DataSet dsResult = SqlHelper.ExecuteDataset(connString, "SP_Get_TotalDonor_By_ServiceId", ServiceId);


                    DataTable dt = dsResult.Tables[0];

                    if (dt.Rows.Count > 0)
                    {

                        foreach (DataRow dr in dt.Rows)
                        {

                            Row = new Dictionary<string, object>();

                            // Each value goes through ToString, so DBNull becomes an empty string
                            // and numbers and dates become text. A column missing from the result
                            // makes dr[...] throw ArgumentException, and the whole call then
                            // returns an error.
                            Row.Add("RegistartionId", dr["RegistartionId"].ToString());
                            Row.Add("ContactPersonName", dr["ContactPersonName"].ToString());
                            Row.Add("ContactNO1", dr["ContactNO1"].ToString());
                            Row.Add("DateOfBirth", dr["DateOfBirth"].ToString());
                            Row.Add("State", dr["State"].ToString());
                            Row.Add("City", dr["City"].ToString());
                            Row.Add("ServiceId", dr["ServiceId"].ToString());
                            Row.Add("Weight", dr["Weight"].ToString());
                            Row.Add("Gender", dr["Gender"].ToString());
                            Row.Add("BloodGroup", dr["BloodGroup"].ToString());
                            Row.Add("Status", dr["Status"].ToString());

                            TableRows.Add(Row);

                        }

                        // The envelope matches GetUserPolicySetting: a one-element list with
                        // "responseData" and a lower-case "success".
                        responseData = new Dictionary<string, object>();
                        responseData.Add("responseData", TableRows);
                        responseData.Add("Status", "success");
                        responseList.Add(responseData);

                        Result = serializer.Serialize(responseList);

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
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result.Replace(@"\u0026", "&");
        }

        #endregion
        #region Get_Donor_Details
        /// <summary>
        /// Returns the donor rows for one registration id within one service. It uses the same
        /// eleven output keys as Total_Donor_By_ServiceId, and the gate is again the session match
        /// only. A missing or non-numeric RegistartionId or ServiceId becomes an error response.
        /// </summary>
        public string Get_Donor_Details(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            List<Dictionary<string, object>> responseList = new List<Dictionary<string, object>>();
            Dictionary<string, object> responseData;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);


                DataTable dtLogin = dsData.Tables[0];

                if (!dtLogin.Columns.Contains("LoginId"))
                    throw new Exception("LoginId Is Missing");

                if (!dtLogin.Columns.Contains("SessionId"))
                    throw new Exception("SessionId Missing");

                if (!dtLogin.Columns.Contains("ServiceId"))
                    throw new Exception("ServiceId Missing");

                if (!dtLogin.Columns.Contains("RegistartionId"))
                    throw new Exception("RegistartionId Missing");

                string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                Int64 ServiceId = Convert.ToInt64(dtLogin.Rows[0]["ServiceId"]);
                Int64 RegistartionId = Convert.ToInt64(dtLogin.Rows[0]["RegistartionId"]);

                if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                {

                    // Arguments are passed positionally, registration id first and service id
                    // second. Swapping them would look up a different pair.
                    DataSet dsResult = SqlHelper.ExecuteDataset(connString, "SP_Get_Donor_Details", RegistartionId, ServiceId);

                    DataTable dt = dsResult.Tables[0];

                    // An empty result gives "No Records Found.", not an empty success list.
                    if (dt.Rows.Count > 0)
                    {

                        foreach (DataRow dr in dt.Rows)
                        {

                            Row = new Dictionary<string, object>();

                            Row.Add("RegistartionId", dr["RegistartionId"].ToString());
                            Row.Add("ContactPersonName", dr["ContactPersonName"].ToString());
                            Row.Add("ContactNO1", dr["ContactNO1"].ToString());
                            Row.Add("DateOfBirth", dr["DateOfBirth"].ToString());
                            Row.Add("State", dr["State"].ToString());
                            Row.Add("City", dr["City"].ToString());
                            Row.Add("ServiceId", dr["ServiceId"].ToString());
                            Row.Add("Weight", dr["Weight"].ToString());
                            Row.Add("Gender", dr["Gender"].ToString());
                            Row.Add("BloodGroup", dr["BloodGroup"].ToString());
                            Row.Add("Status", dr["Status"].ToString());

                            TableRows.Add(Row);

                        }

                        responseData = new Dictionary<string, object>();
                        responseData.Add("responseData", TableRows);
                        responseData.Add("Status", "success");
                        responseList.Add(responseData);

                        Result = serializer.Serialize(responseList);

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
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result.Replace(@"\u0026", "&");
        }
        #endregion
        #region Add_Blood_Request_Save
        /// <summary>
        /// Saves a blood request (id, registration, service and remarks) after the session and
        /// registration-ownership checks. The incoming BloodRequestId is passed through to the
        /// procedure, and its meaning there is decided by Blood_Request_Save. Success returns the
        /// fixed Success/Success object.
        /// </summary>
        public string Add_Blood_Request_Save(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);

                // An empty first table fails with "Blood Request Not Successfully." before any
                // column is checked.
                if (dsData.Tables[0].Rows.Count > 0)
                {

                    DataTable dtLogin = dsData.Tables[0];

                    if (!dtLogin.Columns.Contains("BloodRequestId"))
                        throw new Exception("BloodRequestId ID Missing");

                    if (!dtLogin.Columns.Contains("RegistartionId"))
                        throw new Exception("RegistartionId ID Missing");

                    if (!dtLogin.Columns.Contains("ServiceId"))
                        throw new Exception("ServiceId ID Missing");

                    if (!dtLogin.Columns.Contains("Remarks"))
                        throw new Exception("Remarks Missing");

                    if (!dtLogin.Columns.Contains("LoginId"))
                        throw new Exception("LoginId Is Missing");

                    if (!dtLogin.Columns.Contains("SessionId"))
                        throw new Exception("SessionId Missing");

                    Int64 BloodRequestId = Convert.ToInt64(dtLogin.Rows[0]["BloodRequestId"]);
                    Int64 RegistartionId = Convert.ToInt64(dtLogin.Rows[0]["RegistartionId"]);
                    Int64 ServiceId = Convert.ToInt64(dtLogin.Rows[0]["ServiceId"]);
                    // Remarks is read as text. A null cell becomes an empty string, so a request
                    // with a null Remarks still saves.
                    string Remarks = Convert.ToString(dtLogin.Rows[0]["Remarks"]);

                    string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                    string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);

                    if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                    {
                        // The lookup uses the registration id from the request. The caller must
                        // own that registration to save a request against it.
                        if (Convert.ToString(SqlHelper.ExecuteScalar(connString, "SP_Get_LoginId_By_RegistartionId", RegistartionId)) != userId) throw new Exception("SessionId Is Invalid.");

                        // The key here is spelled @RegistrationId, which differs from the
                        // RegistartionId column name read above. Keys must match the procedure's
                        // parameter names, not the JSON field names.
                        string[] keys = new string[] { "@BloodRequestId", "@RegistrationId", "@ServiceId", "@Remarks" };

                        object[] values = new object[] { BloodRequestId, RegistartionId, ServiceId, Remarks };

                        List<SqlParameter> paramlist = new List<SqlParameter>();

                        paramlist = SqlHelper.Set_SQL_Parameters(keys, values);

                        // The scalar result is converted to Int64 but is not checked. Any numeric
                        // or null result counts as success.
                        Int64 DonorID = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Blood_Request_Save", paramlist.ToArray()));

                        Row = new Dictionary<string, object>();
                        Row.Add("Status", "Success");
                        Row.Add("StatusMsg", "Success");

                        TableRows.Add(Row);

                        Result = serializer.Serialize(TableRows);

                    }
                    else
                    {
                        throw new Exception("SessionId Is Invalid.");
                    }
                }
                else
                {
                    throw new Exception("Blood Request Not Successfully.");
                }
            }
            catch (Exception ex)
            {
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result;
        }
        #endregion
        #region Total_Blood_Request_ServiceId
        /// <summary>
        /// Lists the blood requests for a service, gated on the session match alone. Each row
        /// carries seven string fields under fixed keys inside the usual success envelope, and zero
        /// rows is reported as "No Records Found.".
        /// </summary>
        public string Total_Blood_Request_ServiceId(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            List<Dictionary<string, object>> responseList = new List<Dictionary<string, object>>();
            Dictionary<string, object> responseData;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);


                DataTable dtLogin = dsData.Tables[0];

                if (!dtLogin.Columns.Contains("LoginId"))
                    throw new Exception("LoginId Is Missing");

                if (!dtLogin.Columns.Contains("SessionId"))
                    throw new Exception("SessionId Missing");

                if (!dtLogin.Columns.Contains("ServiceId"))
                    throw new Exception("ServiceId Missing");

                string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                Int64 ServiceId = Convert.ToInt64(dtLogin.Rows[0]["ServiceId"]);

                if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                {
                    // Only the service id is passed, so every caller with a valid session sees the
                    // same list for that service.
                    DataSet dsResult = SqlHelper.ExecuteDataset(connString, "SP_Get_TotalBloodRequest_By_ServiceId", ServiceId);


                    DataTable dt = dsResult.Tables[0];

                    if (dt.Rows.Count > 0)
                    {

                        foreach (DataRow dr in dt.Rows)
                        {

                            Row = new Dictionary<string, object>();

                            Row.Add("BloodRequestId", dr["BloodRequestId"].ToString());
                            // The output key is RegistrationId, while the source column is
                            // RegistartionId. Clients read the corrected spelling, and this line
                            // must keep using the column's own name.
                            Row.Add("RegistrationId", dr["RegistartionId"].ToString());
                            Row.Add("ServiceId", dr["ServiceId"].ToString());
                            Row.Add("ContactPersonName", dr["ContactPersonName"].ToString());
                            Row.Add("ContactNO1", dr["ContactNO1"].ToString());
                            Row.Add("Remarks", dr["Remarks"].ToString());
                            // The timestamp is turned into text with ToString, so its format
                            // follows the server's current culture and is not a fixed format.
                            Row.Add("CreatedDateTime", dr["CreatedDateTime"].ToString());

                            TableRows.Add(Row);

                        }

                        responseData = new Dictionary<string, object>();
                        responseData.Add("responseData", TableRows);
                        responseData.Add("Status", "success");
                        responseList.Add(responseData);

                        Result = serializer.Serialize(responseList);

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
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result.Replace(@"\u0026", "&");
        }

        #endregion
        #region Delete_Blood_Request
        /// <summary>
        /// Deletes one blood request. It needs BloodRequestId and RegistartionId, a matching
        /// session, and ownership of the registration. The procedure's scalar result decides the
        /// outcome: a value of zero or less is reported as "Blood Request Not Deleted.". Success
        /// returns the fixed Success/Success object.
        /// </summary>
        public string Delete_Blood_Request(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);

                // An empty first table is refused with the same "Blood Request Not Deleted." text
                // that a failed delete produces.
                if (dsData.Tables[0].Rows.Count > 0)
                {

                    DataTable dtLogin = dsData.Tables[0];

                    if (!dtLogin.Columns.Contains("BloodRequestId"))
                        throw new Exception("BloodRequestId ID Missing");

                    if (!dtLogin.Columns.Contains("RegistartionId"))
                        throw new Exception("RegistartionId ID Missing");

                    if (!dtLogin.Columns.Contains("LoginId"))
                        throw new Exception("LoginId Is Missing");

                    if (!dtLogin.Columns.Contains("SessionId"))
                        throw new Exception("SessionId Missing");

                    Int64 BloodRequestId = Convert.ToInt64(dtLogin.Rows[0]["BloodRequestId"]);
                    Int64 RegistartionId = Convert.ToInt64(dtLogin.Rows[0]["RegistartionId"]);

                    string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                    string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);

                    if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                    {
                        // Ownership is checked against the registration id in the request, so the
                        // registration id must belong to the caller before the delete is tried.
                        if (Convert.ToString(SqlHelper.ExecuteScalar(connString, "SP_Get_LoginId_By_RegistartionId", RegistartionId)) != userId) throw new Exception("SessionId Is Invalid.");

                        // @RegistrationId is spelled as the procedure expects, unlike the
                        // RegistartionId field it is read from.
                        string[] keys = new string[] { "@BloodRequestId", "@RegistrationId" };

                        object[] values = new object[] { BloodRequestId, RegistartionId };

                        List<SqlParameter> paramlist = new List<SqlParameter>();

                        paramlist = SqlHelper.Set_SQL_Parameters(keys, values);

                        Int64 DonorID = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Blood_Request_Delete_By_BloodRequestId", paramlist.ToArray()));
                        // Convert.ToInt64 turns a null scalar into 0, so a procedure that returns
                        // nothing is treated as a failed delete. For example, a result of 1 passes
                        // and a result of 0 is an error.
                        if (DonorID <= 0) throw new Exception("Blood Request Not Deleted.");

                        Row = new Dictionary<string, object>();
                        Row.Add("Status", "Success");
                        Row.Add("StatusMsg", "Success");

                        TableRows.Add(Row);

                        Result = serializer.Serialize(TableRows);

                    }
                    else
                    {
                        throw new Exception("SessionId Is Invalid.");
                    }
                }
                else
                {
                    throw new Exception("Blood Request Not Deleted.");
                }
            }
            catch (Exception ex)
            {
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result;
        }
        #endregion
        #region Add_Volunteer_Coordinator_Save
        /// <summary>
        /// Records whether the logged-in user acts as a volunteer, a coordinator, or both for a
        /// service. The LoginId itself is sent to the procedure, so the session match is the only
        /// gate. Success returns the fixed Success/Success object.
        /// </summary>
        public string Add_Volunteer_Coordinator_Save(string requestData)
        {
            string Result = "";
            List<Dictionary<string, object>> TableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> Row;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet dsData = convertJsonStringToDataSet(requestData);

                // An empty first table fails with "volunteer or coordinator Not Successfully.".
                if (dsData.Tables[0].Rows.Count > 0)
                {

                    DataTable dtLogin = dsData.Tables[0];

                    if (!dtLogin.Columns.Contains("LoginId"))
                        throw new Exception("LoginId Is Missing");

                    if (!dtLogin.Columns.Contains("SessionId"))
                        throw new Exception("SessionId Missing");

                    if (!dtLogin.Columns.Contains("ServiceId"))
                        throw new Exception("ServiceId  Missing");

                    if (!dtLogin.Columns.Contains("IsVolunteer"))
                        throw new Exception("IsVolunteer Missing");

                    if (!dtLogin.Columns.Contains("IsCoordinator"))
                        throw new Exception("IsCoordinator ID Missing");

                    // A flag is true only when its text is exactly "1". Values such as "true",
                    // "True", "yes" or a blank all become false, and a numeric 1 also becomes true
                    // because Convert.ToString gives "1". This differs from the Convert.ToBoolean
                    // parsing in EditUserPolicySetting.
                    bool IsVolunteer = Convert.ToString(dtLogin.Rows[0]["IsVolunteer"]) == "1" ? true : false;
                    bool IsCoordinator = Convert.ToString(dtLogin.Rows[0]["IsCoordinator"]) == "1" ? true : false;


                    Int64 ServiceId = Convert.ToInt64(dtLogin.Rows[0]["ServiceId"]);

                    string userId = Convert.ToString(dtLogin.Rows[0]["LoginId"]);
                    string sessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);

                    // No ownership lookup follows the session match, because the procedure is
                    // keyed directly on the caller's own LoginId.
                    if (sessionId.ToString() == Helper.Generate_N_Validate_Session(userId))
                    {
                        string[] keys = new string[] { "@LoginId", "@ServiceId", "@IsVolunteer", "@IsCoordinator" };

                        // LoginId must be numeric here. Convert.ToInt64 throws FormatException for
                        // text such as "abc", and this happens after the session has already
                        // matched.
                        object[] values = new object[] { Convert.ToInt64(userId), ServiceId, IsVolunteer, IsCoordinator };

                        List<SqlParameter> paramlist = new List<SqlParameter>();

                        paramlist = SqlHelper.Set_SQL_Parameters(keys, values);

                        // The scalar result is converted but not checked, so any numeric or null
                        // result is reported as success.
                        Int64 DonorID = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "volunteer_coordinator_Save", paramlist.ToArray()));

                        Row = new Dictionary<string, object>();
                        Row.Add("Status", "Success");
                        Row.Add("StatusMsg", "Success");

                        TableRows.Add(Row);

                        Result = serializer.Serialize(TableRows);

                    }
                    else
                    {
                        throw new Exception("SessionId Is Invalid.");
                    }
                }
                else
                {
                    throw new Exception("volunteer or coordinator Not Successfully.");
                }
            }
            catch (Exception ex)
            {
                Row = new Dictionary<string, object>();
                Row.Add("Status", "error");
                Row.Add("StatusMsg", ex.Message.ToString());
                TableRows.Add(Row);

                Result = serializer.Serialize(TableRows);
            }

            return Result;
        }
        #endregion
    }
}
