/*
 * Handles JSON service requests to register an organization, check a user by mobile number, change
 * a password, log in, and register an individual together with one event. Every public method
 * follows the same path. convertJsonStringToDataSet turns the request into a DataSet, and the
 * first row of its first table supplies the fields. Stored procedures then run through SqlHelper,
 * and the outcome is serialized as a one-element JSON array holding Status and StatusMsg, with any
 * exception caught and returned as Status "error" plus its message. Login and password change are
 * linked: User_login stores a random session stamp and returns a SessionId from
 * Helper.Generate_N_Validate_Session, and Change_Password later compares a supplied SessionId with
 * that helper's output for the same LoginId. Each step is a separate SqlHelper call with no
 * transaction opened here, so an exception after a save does not undo rows that earlier calls
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using gift2humanity;
using System.Globalization;

namespace wcfhumanity
{
    public partial class EventService : IEventService
    {
        #region Add_Organization_Save
        /// <summary>
        /// Registers an organization account. It requires every listed column in the first request
        /// table, rejects a ContactNO1 that is already registered, and saves the registration with
        /// ServiceTypeId 2. It then creates a login with a generated password and links each
        /// ServiceID from the second request table to that login.
        /// </summary>
        public string Add_Organization_Save(string requestData)
        {
            // finalResult starts empty; each path below either assigns it a serialized array or
            // throws into the catch, which assigns one.
            string finalResult = "";
            List<Dictionary<string, object>> mainRowsArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> retVal;
            // JavaScriptSerializer turns the list of dictionaries into a JSON array, for example
            // [{"Status":"Success","StatusMsg":"Success"}].
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            try
            {
                //------- START BLOCK FOR CONVERTING JSON STRING INTO DATATABLE
                DataSet ds = convertJsonStringToDataSet(requestData);
                // An empty first table means no fields were sent; that case goes to the else
                // branch and is reported as a failed registration.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    #region Check Exists Required data..
                    // These checks only test that each column exists. A column present with a null
                    // value passes and reaches the procedure as an empty string, because
                    // Convert.ToString turns DBNull into "". The first missing column stops the
                    // method, so the error names only that one.
                    if (dt.Columns.Contains("RegistartionId") == false)
                    {
                        throw new Exception("RegistartionId ID Missing");
                    }

                    if (dt.Columns.Contains("OrgName") == false)
                    {
                        throw new Exception("Organization Name  Missing");
                    }

                    if (dt.Columns.Contains("OrgAddress1") == false)
                    {
                        throw new Exception("Organization Address1 Missing");
                    }

                    if (dt.Columns.Contains("OrgAddress2") == false)
                    {
                        throw new Exception("Organization Address2 Missing");
                    }


                    if (dt.Columns.Contains("OrgEstDate") == false)
                    {
                        throw new Exception("Organization Establishment Date Missing");
                    }

                    if (dt.Columns.Contains("ContactPersonName") == false)
                    {
                        throw new Exception("ContactPersonName Name Missing");
                    }


                    if (dt.Columns.Contains("Address1") == false)
                    {
                        throw new Exception("Address1 is Missing");
                    }

                    if (dt.Columns.Contains("Address2") == false)
                    {
                        throw new Exception("Address2 is Missing");
                    }

                    if (dt.Columns.Contains("State") == false)
                    {
                        throw new Exception("State is Missing");
                    }

                    if (dt.Columns.Contains("City") == false)
                    {
                        throw new Exception("City is Missing");
                    }

                    if (dt.Columns.Contains("Pincode") == false)
                    {
                        throw new Exception("Pincode is Missing");
                    }

                    if (dt.Columns.Contains("EmailId1") == false)
                    {
                        throw new Exception("EmailId1 is Missing");
                    }

                    if (dt.Columns.Contains("EmailId2") == false)
                    {
                        throw new Exception("EmailId2 is Missing");
                    }

                    if (dt.Columns.Contains("ContactNO1") == false)
                    {
                        throw new Exception("ContactNO1 is Missing");
                    }

                    if (dt.Columns.Contains("ContactNO2") == false)
                    {
                        throw new Exception("ContactNO2 is Missing");
                    }

                    if (dt.Columns.Contains("DateOfBirth") == false)
                    {
                        throw new Exception("DateOfBirth is Missing");
                    }

                    if (dt.Columns.Contains("Qualification") == false)
                    {
                        throw new Exception("Qualification is Missing");
                    }

                    if (dt.Columns.Contains("Gender") == false)
                    {
                        throw new Exception("Gender is Missing");
                    }

                    if (dt.Columns.Contains("Age") == false)
                    {
                        throw new Exception("Age is Missing");
                    }


                    #endregion
                    //------ START BLOCK FOR READING PARAMETERS VALUE
                    long RegistartionId = Convert.ToInt64(dt.Rows[0]["RegistartionId"]);
                    // Only the first row of the table is read; any further rows are ignored.
                    // RegistartionId above goes through Convert.ToInt64, so a non-numeric text
                    // throws FormatException and a null throws InvalidCastException, and both come
                    // back as error text.
                    string OrgName = Convert.ToString(dt.Rows[0]["OrgName"]);
                    string OrgAddress1 = Convert.ToString(dt.Rows[0]["OrgAddress1"]);
                    string OrgAddress2 = Convert.ToString(dt.Rows[0]["OrgAddress2"]);
                    // OrgEstDate, like DateOfBirth and Age below, is passed on as the text
                    // received, with no parsing in this method.
                    string OrgEstDate = Convert.ToString(dt.Rows[0]["OrgEstDate"]);
                    string ContactPersonName = Convert.ToString(dt.Rows[0]["ContactPersonName"]);
                    string Address1 = Convert.ToString(dt.Rows[0]["Address1"]);
                    string Address2 = Convert.ToString(dt.Rows[0]["Address2"]);
                    string State = Convert.ToString(dt.Rows[0]["State"]);
                    string City = Convert.ToString(dt.Rows[0]["City"]);
                    string Pincode = Convert.ToString(dt.Rows[0]["Pincode"]);
                    string EmailId1 = Convert.ToString(dt.Rows[0]["EmailId1"]);
                    string EmailId2 = Convert.ToString(dt.Rows[0]["EmailId2"]);
                    string ContactNO1 = Convert.ToString(dt.Rows[0]["ContactNO1"]);
                    string ContactNO2 = Convert.ToString(dt.Rows[0]["ContactNO2"]);
                    string DateOfBirth = Convert.ToString(dt.Rows[0]["DateOfBirth"]);
                    string Qualification = Convert.ToString(dt.Rows[0]["Qualification"]);
                    string Gender = Convert.ToString(dt.Rows[0]["Gender"]);
                    string Age = Convert.ToString(dt.Rows[0]["Age"]);
                    // Fixed at 2 for this method; addeventind_outside passes 1 for the same
                    // @ServiceTypeId parameter.
                    long ServiceTypeId = 2;
                    #region Validation Here..............................

                    // The duplicate check runs before any insert, so a repeated ContactNO1 stops
                    // the request before anything is written. A count of 1 or more counts as
                    // already registered.
                    string[] mobile_prm_names = { "@ContactNO1" };
                    object[] mobile_prm_values = { ContactNO1};

                    List<SqlParameter> Pmobile_coll = new List<SqlParameter>();
                    Pmobile_coll = SqlHelper.Set_SQL_Parameters(mobile_prm_names, mobile_prm_values);
                    // ExecuteScalar yields the first column of the first row; Convert.ToInt64
                    // turns a null result into 0, which passes the check.
                    long iCount = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "SP_check_mobileno_Duplicate", Pmobile_coll.ToArray()));
                    if (iCount > 0)
                    {
                        throw new Exception("Mobile Number Already Registered.");
                    }
                    #endregion 

                    // The name and value arrays line up position by position, 20 entries each,
                    // ending with ServiceTypeId; a field added to one must be added at the same
                    // place in the other.
                    string[] prm_names = { "@RegistartionId", "@OrgName", "@OrgAddress1", "@OrgAddress2", "@OrgEstDate", "@ContactPersonName", "@Address1", "@Address2", "@State",
                        "@City", "@Pincode", "@EmailId1", "@EmailId2","@ContactNO1","@ContactNO2","@DateOfBirth","@Qualification","@Gender","@Age","@ServiceTypeId"};
                    object[] prm_values = { RegistartionId, OrgName, OrgAddress1, OrgAddress2, OrgEstDate, ContactPersonName, Address1, Address2, State, City, Pincode, EmailId1, EmailId2,
                                             ContactNO1,ContactNO2,DateOfBirth,Qualification,Gender,Age,ServiceTypeId};
                    List<SqlParameter> Pcoll = new List<SqlParameter>();
                    Pcoll = SqlHelper.Set_SQL_Parameters(prm_names, prm_values);
                    // A positive scalar result counts as success and is passed to Login_Save as
                    // its second value. A result of 0, a negative number or a null (read as 0)
                    // leads to the failure branch.
                    long oResult = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Registration_organization_Save", Pcoll.ToArray()));
                    if(oResult > 0)
                    {
                        // loginID 0 is sent as the first Login_Save value; the positive result r
                        // that comes back is what the service links and events use as the login
                        // id.
                        long loginID = 0;
                        // The password comes from GetRandomPasswordUsingGUID with argument 6 and
                        // is passed only to Login_Save.
                        string Password = GetRandomPasswordUsingGUID(6);
                        // This SqlHelper overload takes the procedure values by position, not by
                        // name. Their order here (loginID, registration result, ContactNO1,
                        // Password, 0) has to follow the procedure's parameter order.
                        long r = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "Login_Save",  loginID, oResult, ContactNO1, Password, 0));
                        if(r > 0)
                        {
                            // The request must carry a second table, because ds.Tables[1] throws
                            // IndexOutOfRangeException when it is absent. The catch then reports
                            // an error although the registration and login calls have already run.
                            // An empty second table simply links no services.
                            if(ds.Tables[1].Rows.Count > 0)
                            {
                                // Makes one User_Service_Save call per row, pairing login id r
                                // with that row's ServiceID. A row with a missing or non-numeric
                                // ServiceID throws and stops the loop, after the earlier rows'
                                // calls have already run.
                                foreach (DataRow dr in ds.Tables[1].Rows)
                                {
                                    SqlHelper.ExecuteNonQuery(connString, "User_Service_Save", new object[] {r,Convert.ToInt64(dr["ServiceID"]) });
                                }
                            }
                        }
                        else
                        {
                            // Reached when Login_Save returns 0 or less;
                            // Registration_organization_Save has already been called by then.
                            throw new Exception("Registartion Not Successfully.");
                        }
                    }
                    else
                    {
                        // Registration_organization_Save returned 0 or less, so no login or
                        // service calls are made.
                        throw new Exception("Registartion Not Successfully.");
                    }
                    // Success is reported only after the registration, login and every service
                    // link call have returned without an exception.
                    retVal = new Dictionary<string, object>();
                    retVal.Add("Status", "Success");
                    retVal.Add("StatusMsg", "Success");
                    mainRowsArray.Add(retVal);
                    finalResult = jsonSerializer.Serialize(mainRowsArray);
                }
                else
                {
                    // An empty first table reaches here and is reported through the catch with
                    // this message.
                    throw new Exception("Registartion Not Successfully.");
                }

            } catch (Exception ex)
            {
                // Every exception above ends here, including missing columns, conversion failures
                // and database errors. Its Message becomes StatusMsg, so the texts thrown above
                // are exactly what the client receives.
                retVal = new Dictionary<string, object>();
                retVal.Add("Status", "error");
                retVal.Add("StatusMsg", ex.Message.ToString());
                mainRowsArray.Add(retVal);
                finalResult = jsonSerializer.Serialize(mainRowsArray);
            }
            return finalResult;
        }
        #endregion



        #region Valid_user_check
        /// <summary>
        /// Looks up a mobile number through SP_valid_user_check. When a row comes back, it returns
        /// success plus the second column of that row as FirstTimePasswordChanged; otherwise it
        /// returns "Invalid Mobile No.".
        /// </summary>
        public string check_valid_user(string requestData)
        {
            string finalResult = "";
            List<Dictionary<string, object>> mainRowsArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> retVal;
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            try
            {
                //------- START BLOCK FOR CONVERTING JSON STRING INTO DATATABLE
                DataSet ds = convertJsonStringToDataSet(requestData);
                // An empty first table means no number was sent and is reported as an invalid
                // number through the catch.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // Only MobileNo is required; any other columns in the request are ignored.
                    if (dt.Columns.Contains("MobileNo") == false)
                    {
                        throw new Exception("MobileNo Missing");
                    }
                    string MobileNo = Convert.ToString(dt.Rows[0]["MobileNo"]);
                    string[] prm_names = { "@ContactNO1" };
                    object[] prm_values = { MobileNo};

                    List<SqlParameter> Pcoll = new List<SqlParameter>();
                    Pcoll = SqlHelper.Set_SQL_Parameters(prm_names, prm_values);
                    // Calls the procedure with the named parameter @ContactNO1. Change_Password
                    // calls the same procedure with a positional value and reads its LoginId and
                    // FirstTimePasswordChanged columns.
                    DataSet main_ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SP_valid_user_check", Pcoll.ToArray());
                    if (main_ds.Tables[0].Rows.Count > 0)
                    {
                        if (main_ds.Tables[0].Rows[0].ItemArray[0] != null)
                        {
                            retVal = new Dictionary<string, object>();
                            retVal.Add("Status", "Success");
                            retVal.Add("StatusMsg", "Success");
                            // ItemArray[1] is read by position, while Change_Password reads the
                            // same procedure's FirstTimePasswordChanged by column name. Reordering
                            // the procedure's result columns would change what this method
                            // returns. A null there becomes "".
                            retVal.Add("FirstTimePasswordChanged", Convert.ToString(main_ds.Tables[0].Rows[0].ItemArray[1]));
                            mainRowsArray.Add(retVal);
                            finalResult = jsonSerializer.Serialize(mainRowsArray);
                        }
                        
                    }
                    else
                    {
                        // An unknown number is an ordinary error reply built here, not an
                        // exception.
                        retVal = new Dictionary<string, object>();
                        retVal.Add("Status", "error");
                        retVal.Add("StatusMsg", "Invalid Mobile No.");
                        mainRowsArray.Add(retVal);
                        finalResult = jsonSerializer.Serialize(mainRowsArray);
                    }
                }
                else
                {
                    // Reached when the first table has no rows.
                    throw new Exception("Invalid Mobile No.");
                }

            }
            catch (Exception ex)
            {
                retVal = new Dictionary<string, object>();
                retVal.Add("Status", "error");
                retVal.Add("StatusMsg", ex.Message.ToString());
                mainRowsArray.Add(retVal);
                finalResult = jsonSerializer.Serialize(mainRowsArray);
            }
            return finalResult;
        }
        #endregion

        #region Change_Password


        /// <summary>
        /// Stores a new password for a mobile number. The first password can be set without a
        /// session, but once the stored FirstTimePasswordChanged is not "0", the request must also
        /// carry the SessionId issued by User_login for that account. The password is protected
        /// with Helper.protectString before it is saved.
        /// </summary>
        public string Change_Password(string requestData)
        {
            string finalResult = "";
            List<Dictionary<string, object>> mainRowsArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> retVal;
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            try
            {
                //------- START BLOCK FOR CONVERTING JSON STRING INTO DATATABLE
                DataSet ds = convertJsonStringToDataSet(requestData);
                // An empty first table is reported as "ChangePassword Not Changed." through the
                // catch.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    #region Check Exists Required data..
                    // All three columns must be present; SessionId is optional here and only
                    // checked below.
                    if (dt.Columns.Contains("MobileNo") == false)
                    {
                        throw new Exception("MobileNo Missing");
                    }

                    if (dt.Columns.Contains("Password") == false)
                    {
                        throw new Exception("Password Missing");
                    }

                    if (dt.Columns.Contains("FirstTimePasswordChanged") == false)
                    {
                        throw new Exception("FirstTimePasswordChanged Missing");
                    }
                    #endregion
                    //------ START BLOCK FOR READING PARAMETERS VALUE
                    string MobileNo = Convert.ToString(dt.Rows[0]["MobileNo"]);
                    // User_login trims both the typed and the stored password as well, so leading
                    // and trailing spaces never take part in a comparison.
                    string Password = Convert.ToString(dt.Rows[0]["Password"]).Trim();
                    // Convert.ToByte accepts 0 to 255. An input of "256" throws OverflowException
                    // and "abc" throws FormatException, both returned as error text. The value
                    // from the request is what gets stored, not the one looked up below.
                    byte FirstTimePasswordChanged = Convert.ToByte(dt.Rows[0]["FirstTimePasswordChanged"]);
                    // The first password is set from the app without a login; a later one only with the session of that number's login.
                    DataSet user_ds = SqlHelper.ExecuteDataset(connString, "SP_valid_user_check", MobileNo);
                    // Throws only when all three hold: a user row exists, its stored
                    // FirstTimePasswordChanged is not "0", and the request has no SessionId equal
                    // to Generate_N_Validate_Session of that row's LoginId. For example, stored
                    // "1" with no SessionId column throws, and stored "0" passes without one. A
                    // stored null reads as "", which is not "0" and so needs a session. A number
                    // with no row skips the check and goes on to the update.
                    if (user_ds.Tables[0].Rows.Count > 0 && Convert.ToString(user_ds.Tables[0].Rows[0]["FirstTimePasswordChanged"]) != "0"
                        && !(dt.Columns.Contains("SessionId") && Convert.ToString(dt.Rows[0]["SessionId"]) == Helper.Generate_N_Validate_Session(Convert.ToString(user_ds.Tables[0].Rows[0]["LoginId"]))))
                    {
                        throw new Exception("SessionId Is Invalid.");
                    }
                    // Protection happens after the session check and before the update. User_login
                    // applies Helper.unProtectString to the stored value before comparing, so
                    // these two helpers have to stay a matching pair.
                    Password = Helper.protectString(Password);
                    string[] prm_names = { "@ContactNO1", "@Password","@FirstTimePasswordChanged" };
                    object[] prm_values = { MobileNo, Password, FirstTimePasswordChanged };
                    List<SqlParameter> Pcoll = new List<SqlParameter>();
                    Pcoll = SqlHelper.Set_SQL_Parameters(prm_names, prm_values);
                    // ExecuteNonQuery returns the affected row count. A count of 0 gives an error
                    // reply whose StatusMsg is just "error".
                    int r = SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "SP_ChangePassword_By_user", Pcoll.ToArray());
                    if (r > 0)
                    {
                        retVal = new Dictionary<string, object>();
                        retVal.Add("Status", "Success");
                        retVal.Add("StatusMsg", "Success");
                        mainRowsArray.Add(retVal);
                        finalResult = jsonSerializer.Serialize(mainRowsArray);
                    }
                    else
                    {
                        retVal = new Dictionary<string, object>();
                        retVal.Add("Status", "error");
                        retVal.Add("StatusMsg", "error");
                        mainRowsArray.Add(retVal);
                        finalResult = jsonSerializer.Serialize(mainRowsArray);
                    }
                }
                else
                {
                    // Reached when the first table has no rows.
                    throw new Exception("ChangePassword Not Changed.");
                }

            }
            catch (Exception ex)
            {
                retVal = new Dictionary<string, object>();
                retVal.Add("Status", "error");
                retVal.Add("StatusMsg", ex.Message.ToString());
                mainRowsArray.Add(retVal);
                finalResult = jsonSerializer.Serialize(mainRowsArray);
            }
            return finalResult;
        }
        #endregion

        #region User_login
        /// <summary>
        /// Logs a user in by mobile number and password. On a match it stores a fresh random
        /// session stamp for the LoginId and returns LoginId and SessionId. A wrong password or an
        /// unknown number each get their own error message.
        /// </summary>
        public string User_login(string requestData)
        {
            string finalResult = "";
            List<Dictionary<string, object>> mainRowsArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> retVal;
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            try
            {
                //------- START BLOCK FOR CONVERTING JSON STRING INTO DATATABLE
                DataSet ds = convertJsonStringToDataSet(requestData);
                // An empty first table is reported as "User Login Not valid." through the catch.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    #region Check Exists Required data..
                    if (dt.Columns.Contains("MobileNo") == false)
                    {
                        throw new Exception("MobileNo Missing");
                    }

                    if (dt.Columns.Contains("Password") == false)
                    {
                        throw new Exception("Password Missing");
                    }

                    #endregion
                    //------ START BLOCK FOR READING PARAMETERS VALUE
                    string MobileNo = Convert.ToString(dt.Rows[0]["MobileNo"]);
                    // Trimmed so it compares equal to the trimmed stored password.
                    string Password = Convert.ToString(dt.Rows[0]["Password"]).Trim();
                    string[] prm_names = { "@MobileNo"};
                    object[] prm_values = { MobileNo };
                    List<SqlParameter> Pcoll = new List<SqlParameter>();
                    Pcoll = SqlHelper.Set_SQL_Parameters(prm_names, prm_values);
                    // Only the first row of the first result table is used, even if the procedure
                    // returns more.
                    DataSet main_ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Login_user", Pcoll.ToArray());
                    if (main_ds.Tables[0].Rows.Count > 0)
                    {
                        // LoginId goes through Convert.ToInt32, so a stored id beyond the Int32
                        // range throws OverflowException and is returned as error text.
                        int LoginId = Convert.ToInt32(main_ds.Tables[0].Rows[0]["LoginId"].ToString());
                        // User Password check
                        string User_Password = main_ds.Tables[0].Rows[0]["Password"].ToString().Trim();
                        // The stored value is trimmed, then unprotected with the counterpart of
                        // the Helper.protectString call used by Change_Password.
                        User_Password = Helper.unProtectString(User_Password);
                        // Plain string equality is case-sensitive, so "Abc1" and "abc1" do not
                        // match.
                        if(Password == User_Password)
                        {
                            // 32 bytes from the cryptographic generator encode to a 44-character
                            // Base64 text. The encoding yields 10 full 3-byte groups plus 2
                            // leftover bytes, making 11 groups of 4 characters with one '=' pad.
                            // The stamp is saved by Login_Session_Save before the SessionId is
                            // computed.
                            byte[] SessionStamp = new byte[32];
                            System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(SessionStamp);
                            SqlHelper.ExecuteNonQuery(connString, "Login_Session_Save", LoginId, Convert.ToBase64String(SessionStamp));
                            // Change_Password compares a client's SessionId with
                            // Generate_N_Validate_Session on the same LoginId, so this returned
                            // value is what the client must send back there.
                            string SessionId = Helper.Generate_N_Validate_Session(Convert.ToString(LoginId));
                            retVal = new Dictionary<string, object>();
                            retVal.Add("Status", "Success");
                            retVal.Add("StatusMsg", "Success");
                            retVal.Add("LoginId", Convert.ToString(LoginId));
                            retVal.Add("SessionId", SessionId);
                            mainRowsArray.Add(retVal);
                            finalResult = jsonSerializer.Serialize(mainRowsArray);
                        }else
                        {
                            // A known number with a wrong password gets this message, which
                            // differs from the unknown-number reply below.
                            retVal = new Dictionary<string, object>();
                            retVal.Add("Status", "error");
                            retVal.Add("StatusMsg", "Please Check Your Password.");
                            mainRowsArray.Add(retVal);
                            finalResult = jsonSerializer.Serialize(mainRowsArray);
                        }
                    }
                    else
                    {
                        // No row for the number means no such login.
                        retVal = new Dictionary<string, object>();
                        retVal.Add("Status", "error");
                        retVal.Add("StatusMsg", "User Login Not valid.");
                        mainRowsArray.Add(retVal);
                        finalResult = jsonSerializer.Serialize(mainRowsArray);
                    }
                }
                else
                {
                    // Reached when the first table has no rows.
                    throw new Exception("User Login Not valid.");
                }

            }
            catch (Exception ex)
            {
                retVal = new Dictionary<string, object>();
                retVal.Add("Status", "error");
                retVal.Add("StatusMsg", ex.Message.ToString());
                mainRowsArray.Add(retVal);
                finalResult = jsonSerializer.Serialize(mainRowsArray);
            }
            return finalResult;
        }
        #endregion

        #region Add_Event_Individual_outside
        /// <summary>
        /// Registers an individual account like Add_Organization_Save, but with
        /// Registration_Individual_Save and ServiceTypeId 1. It then links services from the second
        /// table and, when the third table has rows, saves one event for the new login plus one
        /// beneficiary per row of the fourth table.
        /// </summary>
        public string addeventind_outside(string requestData)
        {
            string finalResult = "";
            List<Dictionary<string, object>> mainRowsArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> retVal;
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            try
            {
                //------- START BLOCK FOR CONVERTING JSON STRING INTO DATATABLE
                DataSet ds = convertJsonStringToDataSet(requestData);
                // An empty first table is reported as "IndividualEvent_outside Not Created."
                // through the catch.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    #region Check Exists Required data..
                    // Unlike Add_Organization_Save, no OrgName, OrgAddress or OrgEstDate column is
                    // required here; the OrgName sent with the event comes from the event table
                    // instead.
                    if (dt.Columns.Contains("RegistartionId") == false)
                    {
                        throw new Exception("RegistartionId ID Missing");
                    }

                  

                    if (dt.Columns.Contains("ContactPersonName") == false)
                    {
                        throw new Exception("ContactPersonName Name Missing");
                    }


                    if (dt.Columns.Contains("Address1") == false)
                    {
                        throw new Exception("Address1 is Missing");
                    }

                    if (dt.Columns.Contains("Address2") == false)
                    {
                        throw new Exception("Address2 is Missing");
                    }

                    if (dt.Columns.Contains("State") == false)
                    {
                        throw new Exception("State is Missing");
                    }

                    if (dt.Columns.Contains("City") == false)
                    {
                        throw new Exception("City is Missing");
                    }

                    if (dt.Columns.Contains("Pincode") == false)
                    {
                        throw new Exception("Pincode is Missing");
                    }

                    if (dt.Columns.Contains("EmailId1") == false)
                    {
                        throw new Exception("EmailId1 is Missing");
                    }

                    if (dt.Columns.Contains("EmailId2") == false)
                    {
                        throw new Exception("EmailId2 is Missing");
                    }

                    if (dt.Columns.Contains("ContactNO1") == false)
                    {
                        throw new Exception("ContactNO1 is Missing");
                    }

                    if (dt.Columns.Contains("ContactNO2") == false)
                    {
                        throw new Exception("ContactNO2 is Missing");
                    }

                    if (dt.Columns.Contains("DateOfBirth") == false)
                    {
                        throw new Exception("DateOfBirth is Missing");
                    }

                    if (dt.Columns.Contains("Qualification") == false)
                    {
                        throw new Exception("Qualification is Missing");
                    }

                    if (dt.Columns.Contains("Gender") == false)
                    {
                        throw new Exception("Gender is Missing");
                    }

                    if (dt.Columns.Contains("Age") == false)
                    {
                        throw new Exception("Age is Missing");
                    }


                    #endregion
                    //------ START BLOCK FOR READING PARAMETERS VALUE
                   // Individual User
                    long RegistartionId = Convert.ToInt64(dt.Rows[0]["RegistartionId"]);
                    string ContactPersonName = Convert.ToString(dt.Rows[0]["ContactPersonName"]);
                    string Address1 = Convert.ToString(dt.Rows[0]["Address1"]);
                    string Address2 = Convert.ToString(dt.Rows[0]["Address2"]);
                    string State = Convert.ToString(dt.Rows[0]["State"]);
                    string City = Convert.ToString(dt.Rows[0]["City"]);
                    string Pincode = Convert.ToString(dt.Rows[0]["Pincode"]);
                    string EmailId1 = Convert.ToString(dt.Rows[0]["EmailId1"]);
                    string EmailId2 = Convert.ToString(dt.Rows[0]["EmailId2"]);
                    string ContactNO1 = Convert.ToString(dt.Rows[0]["ContactNO1"]);
                    string ContactNO2 = Convert.ToString(dt.Rows[0]["ContactNO2"]);
                    string DateOfBirth = Convert.ToString(dt.Rows[0]["DateOfBirth"]);
                    string Qualification = Convert.ToString(dt.Rows[0]["Qualification"]);
                    string Gender = Convert.ToString(dt.Rows[0]["Gender"]);
                    string Age = Convert.ToString(dt.Rows[0]["Age"]);
                    // Fixed at 1 for this method, where Add_Organization_Save sends 2.
                    long ServiceTypeId = 1;
                    #region Validation Here..............................

                    string[] mobile_prm_names = { "@ContactNO1" };
                    object[] mobile_prm_values = { ContactNO1 };

                    List<SqlParameter> Pmobile_coll = new List<SqlParameter>();
                    Pmobile_coll = SqlHelper.Set_SQL_Parameters(mobile_prm_names, mobile_prm_values);
                    // The same duplicate check as in Add_Organization_Save runs before any insert,
                    // so a repeated ContactNO1 writes nothing.
                    long iCount = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "SP_check_mobileno_Duplicate", Pmobile_coll.ToArray()));
                    if (iCount > 0)
                    {
                        throw new Exception("Mobile Number Already Registered.");
                    }
                    #endregion

                    // The name and value arrays line up position by position, 16 entries each,
                    // ending with ServiceTypeId.
                    string[] prm_names = {"@RegistartionId",  "@ContactPersonName", "@Address1", "@Address2", "@State",
                        "@City", "@Pincode", "@EmailId1", "@EmailId2","@ContactNO1","@ContactNO2","@DateOfBirth","@Qualification","@Gender","@Age","@ServiceTypeId"};
                    object[] prm_values = { RegistartionId,  ContactPersonName, Address1, Address2, State, City, Pincode, EmailId1, EmailId2,
                                             ContactNO1,ContactNO2,DateOfBirth,Qualification,Gender,Age,ServiceTypeId};
                    List<SqlParameter> Pcoll = new List<SqlParameter>();
                    Pcoll = SqlHelper.Set_SQL_Parameters(prm_names, prm_values);
                    // A positive result is passed to Login_Save; 0 or less leads to the outer else
                    // branch.
                    long oResult = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Registration_Individual_Save", Pcoll.ToArray()));
                    if (oResult > 0)
                    {
                        long loginID = 0;
                        string Password = GetRandomPasswordUsingGUID(6);
                        // Values are passed to Login_Save by position, in the same order as in
                        // Add_Organization_Save.
                        long r = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "Login_Save", loginID, oResult, ContactNO1, Password, 0));
                        if (r > 0)
                        {
                            // As in Add_Organization_Save, the second table must exist, and an
                            // empty one links no services.
                            if (ds.Tables[1].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[1].Rows)
                                {
                                    SqlHelper.ExecuteNonQuery(connString, "User_Service_Save", new object[] { r, Convert.ToInt64(dr["ServiceID"]) });
                                }
                            }
                        }
                        else
                        {
                            // Reached when Login_Save returns 0 or less; the registration call has
                            // already run.
                            throw new Exception("individual user service not save.");
                        }
                        
                        // Event Here..............

                        if(ds.Tables[2].Rows.Count > 0)
                        {
                            // Reached only when the third table has rows. That table must exist,
                            // because ds.Tables[2] throws when it is absent. An empty third table
                            // skips the event and the method still reports success. Only its first
                            // row becomes an event.
                            DataTable dtevent = ds.Tables[2];
                            #region Check Exists Required data..
                            // Each missing event column stops the method with its own message,
                            // after the registration, login and service calls have already run.
                            if (dtevent.Columns.Contains("EventId") == false)
                            {
                                throw new Exception("EventId Missing");
                            }
                            if (dtevent.Columns.Contains("EventDate") == false)
                            {
                                throw new Exception("EventDate Missing");
                            }
                            if (dtevent.Columns.Contains("EventTitle") == false)
                            {
                                throw new Exception("Event Title Missing");
                            }
                            if (dtevent.Columns.Contains("EventAddress") == false)
                            {
                                throw new Exception("Event Address Missing");
                            }

                            if (dtevent.Columns.Contains("OrgName") == false)
                            {
                                throw new Exception("Organization Name Missing");
                            }
                            if (dtevent.Columns.Contains("HandlerName") == false)
                            {
                                throw new Exception("Handler Name Missing");
                            }
                            if (dtevent.Columns.Contains("HandlerAddress") == false)
                            {
                                throw new Exception("Handler Address Missing");
                            }

                      
                            if (dtevent.Columns.Contains("HandlerMobile1") == false)
                            {
                                throw new Exception("Handler Mobile1 Missing");
                            }
                            if (dtevent.Columns.Contains("HandlerEmail1") == false)
                            {
                                throw new Exception("Handler EmailId1 Missing");
                            }
                            if (dtevent.Columns.Contains("EventType") == false)
                            {
                                throw new Exception("Event Type Missing");
                            }

                            if (dtevent.Columns.Contains("NoOfMembers") == false)
                            {
                                throw new Exception("NoOfMembers is Missing");
                            }

                            if (dtevent.Columns.Contains("EventCelebrateOrgName") == false)
                            {
                                throw new Exception("Event Celebrate Organization Name is Missing");
                            }

                            if (dtevent.Columns.Contains("EventCelebrateOrgAddress") == false)
                            {
                                throw new Exception("Event Celebrate Organization Address is Missing");
                            }

                            if (dtevent.Columns.Contains("EventCelebrateOrgMobile1") == false)
                            {
                                throw new Exception("Event Celebrate Organization Mobile1 is Missing");
                            }

                            if (dtevent.Columns.Contains("EventCelebrateOrgEmail1") == false)
                            {
                                throw new Exception("Event Celebrate Organization EmailId1 is Missing");
                            }

                            if (dtevent.Columns.Contains("EventDetails") == false)
                            {
                                throw new Exception("Event Details is Missing");
                            }

                            #endregion
                            //------ START BLOCK FOR READING PARAMETERS VALUE



                            long EventId = Convert.ToInt64(dtevent.Rows[0]["EventId"]);
                            // ParseExact with "dd/MM/yyyy" reads the day first, so "03/04/yyyy" is
                            // 3 April. Text in another layout, such as one with a time part,
                            // throws FormatException.
                            DateTime EventDate = DateTime.ParseExact(Convert.ToString(dtevent.Rows[0]["EventDate"]), "dd/MM/yyyy", new CultureInfo("en-GB").DateTimeFormat);
                            string EventTitle = Convert.ToString(dtevent.Rows[0]["EventTitle"]);
                            string EventAddress = Convert.ToString(dtevent.Rows[0]["EventAddress"]);
                            string OrgName = Convert.ToString(dtevent.Rows[0]["OrgName"]); 
                            string HandlerName = Convert.ToString(dtevent.Rows[0]["HandlerName"]);
                            string HandlerAddress = Convert.ToString(dtevent.Rows[0]["HandlerAddress"]);
                            string HandlerMobile1 = Convert.ToString(dtevent.Rows[0]["HandlerMobile1"]);
                            // The four second contact fields are optional: when their column is
                            // missing they become "", while the first handler and organization
                            // mobile and email columns were required above.
                            string HandlerMobile2 = dtevent.Columns.Contains("HandlerMobile2") ? Convert.ToString(dtevent.Rows[0]["HandlerMobile2"]) : "";
                            string HandlerEmail1 = Convert.ToString(dtevent.Rows[0]["HandlerEmail1"]);
                            string HandlerEmail2 = dtevent.Columns.Contains("HandlerEmail2") ? Convert.ToString(dtevent.Rows[0]["HandlerEmail2"]) : "";
                            string EventType = Convert.ToString(dtevent.Rows[0]["EventType"]);
                            // Convert.ToInt32 throws on non-numeric text or on values outside the
                            // Int32 range.
                            int NoOfMembers = Convert.ToInt32(dtevent.Rows[0]["NoOfMembers"]);
                            string EventCelebrateOrgName = Convert.ToString(dtevent.Rows[0]["EventCelebrateOrgName"]);
                            string EventCelebrateOrgAddress = Convert.ToString(dtevent.Rows[0]["EventCelebrateOrgAddress"]);
                            string EventCelebrateOrgMobile1 = 
                            Convert.ToString(dtevent.Rows[0]["EventCelebrateOrgMobile1"]);
                            string EventCelebrateOrgMobile2 = dtevent.Columns.Contains("EventCelebrateOrgMobile2") ? Convert.ToString(dtevent.Rows[0]["EventCelebrateOrgMobile2"]) : "";
                            string EventCelebrateOrgEmail1 = Convert.ToString(dtevent.Rows[0]["EventCelebrateOrgEmail1"]);
                            string EventCelebrateOrgEmail2 = dtevent.Columns.Contains("EventCelebrateOrgEmail2") ? Convert.ToString(dtevent.Rows[0]["EventCelebrateOrgEmail2"]) : "";
                            string EventDetails = Convert.ToString(dtevent.Rows[0]["EventDetails"]);

                            //---------- END BLOCK FOR READING PARAMETERS VALUE

                            //---------- START BLOCK FOR SETTING PARAMETERS

                            string[] prms_names = { "@EventId", "@LoginId", "@EventDate", "@EventTitle", "@EventAddress", "@OrgName", 
                                "@HandlerName", "@HandlerAddress", "@HandlerMobile1", "@HandlerMobile2", "@HandlerEmail1", "@HandlerEmail2",
                                "@EventType", "@NoOfMembers", "@EventCelebrateOrgName", "@EventCelebrateOrgAddress", "@EventCelebrateOrgMobile1", 
                                "@EventCelebrateOrgMobile2", "@EventCelebrateOrgEmail1","@EventCelebrateOrgEmail2", "@EventDetails" };

                            // Both arrays hold 21 entries in matching order. The second value is
                            // r, the id returned by Login_Save, sent as @LoginId to tie the event
                            // to the login just created. EventDate is passed as a DateTime here,
                            // unlike the text dates in the registration fields.
                            object[] prms_values = { EventId, r , EventDate, EventTitle, EventAddress, OrgName, HandlerName , HandlerAddress,
                                HandlerMobile1, HandlerMobile2, HandlerEmail1, HandlerEmail2,
                                EventType, NoOfMembers, EventCelebrateOrgName, EventCelebrateOrgAddress, EventCelebrateOrgMobile1, 
                                EventCelebrateOrgMobile2,EventCelebrateOrgEmail1,EventCelebrateOrgEmail2, EventDetails};

                            List<SqlParameter> pcol = new List<SqlParameter>();

                            pcol = SqlHelper.Set_SQL_Parameters(prms_names, prms_values);
                            //---------- END BLOCK FOR SETTING PARAMETERS

                            long outResult = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "EventMaster_Save", pcol.ToArray()));
                            // A positive EventMaster_Save result is the id each beneficiary row
                            // below is saved under.
                            if (outResult > 0)
                            {
                                // Once the event is saved, a fourth table must also exist. Each of
                                // its rows gives one Event_Beneficial_Save call with the event id
                                // and the row's BeneficialName, passed without conversion.
                                if (ds.Tables[3].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in ds.Tables[3].Rows)
                                    {
                                        SqlHelper.ExecuteNonQuery(connString, "Event_Beneficial_Save", new object[] { outResult, dr["BeneficialName"] });
                                    }
                                }

                            }
                            else
                            {
                                // EventMaster_Save returned 0 or less; the registration, login and
                                // service calls have already run.
                                throw new Exception("Event Not Created.");
                            }
                           
                        }
                        // Success is reported whether or not the request carried an event, as long
                        // as every call made above returned without an exception.
                        retVal = new Dictionary<string, object>();
                        retVal.Add("Status", "Success");
                        retVal.Add("StatusMsg", "Success");
                        mainRowsArray.Add(retVal);
                        finalResult = jsonSerializer.Serialize(mainRowsArray);
                    }
                    else
                    {
                        // Registration_Individual_Save returned 0 or less, so no login, service or
                        // event calls are made.
                        throw new Exception("IndividualEvent_outside Not Created.");
                    }
                }
                else
                {
                    // Reached when the first table has no rows.
                    throw new Exception("IndividualEvent_outside Not Created.");
                }

            }
            catch (Exception ex)
            {
                // As in the other methods, the exception message becomes StatusMsg, including the
                // event column messages thrown above.
                retVal = new Dictionary<string, object>();
                retVal.Add("Status", "error");
                retVal.Add("StatusMsg", ex.Message.ToString());
                mainRowsArray.Add(retVal);
                finalResult = jsonSerializer.Serialize(mainRowsArray);
            }
            return finalResult;
        }
        #endregion
    }
}
