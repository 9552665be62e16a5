/*
 * Implements four JSON-in, JSON-out operations of EventService. They register an organization with
 * its login, services and an optional event, add an event for a user who is already logged in,
 * list all beneficiaries, and list the events created by one login. The operations that read a
 * request turn requestData into a DataSet with convertJsonStringToDataSet, use the first row of
 * each table by position, check that the needed columns exist, and call stored procedures through
 * SqlHelper on connString. Ids returned by one procedure feed the next, so the save order of
 * organization, login, services, event and beneficiaries cannot be rearranged. Errors raised
 * inside each try block are caught at its end and serialized as a one-element array holding Status
 * and StatusMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Net;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using System.Globalization;
using gift2humanity;
using Newtonsoft.Json;

namespace wcfhumanity
{
    public partial class EventService : IEventService
    {
        //Add Event as Organization Outside (OR) Web
        public string addeventorganization_outside(string requestData)
        {
            // Registers an organization from a request with several tables. Table 0 holds the
            // organization and contact person, table 1 its service ids, table 2 an optional event
            // and table 3 that event's beneficiaries. Success is reported only after every step
            // has run; any throw jumps to the catch block, which builds an error entry instead.
            string strReturn = "";
            // rows collects the single status entry, so the reply is always a JSON array with one
            // object, for example [{Status: Success, StatusMsg: Success}].
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {

                // Tables are addressed by index 0 to 3 further down, so a request without one of
                // them fails with an index error when that index is reached, and the catch block
                // returns that message.
                DataSet ds = convertJsonStringToDataSet(requestData);
                // An empty first table means there is nothing to register, and the matching else
                // branch throws 'organizationEvent_outside Not Created.'.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    #region validate Args
                    DataTable dtRgt = ds.Tables[0];
                    // Every column is checked before any value is read, so a request missing any
                    // one of them is rejected before the database is touched. Only presence is
                    // tested: a column that is present but empty passes.
                    if (!dtRgt.Columns.Contains("RegistartionId")) throw new Exception("RegistartionId ID Missing");
                    if (!dtRgt.Columns.Contains("OrgName")) throw new Exception("Organization Name  Missing");
                    if (!dtRgt.Columns.Contains("OrgAddress1")) throw new Exception("Organization Address1 Missing");
                    if (!dtRgt.Columns.Contains("OrgAddress2")) throw new Exception("Organization Address2 Missing");
                    if (!dtRgt.Columns.Contains("OrgEstDate")) throw new Exception("Organization Establishment Date Missing");
                    if (!dtRgt.Columns.Contains("ContactPersonName")) throw new Exception("ContactPersonName Name Missing");
                    if (!dtRgt.Columns.Contains("Address1")) throw new Exception("Address1 is Missing");
                    if (!dtRgt.Columns.Contains("Address2")) throw new Exception("Address2 is Missing");
                    if (!dtRgt.Columns.Contains("State")) throw new Exception("State is Missing");
                    if (!dtRgt.Columns.Contains("City")) throw new Exception("City is Missing");
                    if (!dtRgt.Columns.Contains("Pincode")) throw new Exception("Pincode is Missing");
                    if (!dtRgt.Columns.Contains("EmailId1")) throw new Exception("EmailId1 is Missing");
                    if (!dtRgt.Columns.Contains("EmailId2")) throw new Exception("EmailId2 is Missing");
                    if (!dtRgt.Columns.Contains("ContactNO1")) throw new Exception("ContactNO1 is Missing");
                    if (!dtRgt.Columns.Contains("ContactNO2")) throw new Exception("ContactNO2 is Missing");
                    if (!dtRgt.Columns.Contains("DateOfBirth")) throw new Exception("DateOfBirth is Missing");
                    if (!dtRgt.Columns.Contains("Qualification")) throw new Exception("Qualification is Missing");
                    if (!dtRgt.Columns.Contains("Gender")) throw new Exception("Gender is Missing");
                    if (!dtRgt.Columns.Contains("Age")) throw new Exception("Age is Missing");
                    #endregion

                    #region datatable to variable
                    // Only the first row of table 0 is used and further rows are ignored.
                    // RegistartionId must convert to a 64-bit integer, otherwise Convert.ToInt64
                    // throws and the request ends in an error response.
                    Int64 iRgt = Convert.ToInt64(dtRgt.Rows[0]["RegistartionId"]);
                    string OrgName = Convert.ToString(dtRgt.Rows[0]["OrgName"]);
                    string OrgAddress1 = Convert.ToString(dtRgt.Rows[0]["OrgAddress1"]);
                    string OrgAddress2 = Convert.ToString(dtRgt.Rows[0]["OrgAddress2"]);
                    // OrgEstDate and DateOfBirth stay as text and are sent on without any parsing
                    // here, unlike EventDate further down, which must match a strict pattern.
                    string OrgEstDate = Convert.ToString(dtRgt.Rows[0]["OrgEstDate"]);
                    string ContactPersonName = Convert.ToString(dtRgt.Rows[0]["ContactPersonName"]);
                    string Address1 = Convert.ToString(dtRgt.Rows[0]["Address1"]);
                    string Address2 = Convert.ToString(dtRgt.Rows[0]["Address2"]);
                    string State = Convert.ToString(dtRgt.Rows[0]["State"]);
                    string City = Convert.ToString(dtRgt.Rows[0]["City"]);
                    string Pincode = Convert.ToString(dtRgt.Rows[0]["Pincode"]);
                    string EmailId1 = Convert.ToString(dtRgt.Rows[0]["EmailId1"]);
                    string EmailId2 = Convert.ToString(dtRgt.Rows[0]["EmailId2"]);
                    string ContactNO1 = Convert.ToString(dtRgt.Rows[0]["ContactNO1"]);
                    string ContactNO2 = Convert.ToString(dtRgt.Rows[0]["ContactNO2"]);
                    string DateOfBirth = Convert.ToString(dtRgt.Rows[0]["DateOfBirth"]);
                    string Qualification = Convert.ToString(dtRgt.Rows[0]["Qualification"]);
                    string Gender = Convert.ToString(dtRgt.Rows[0]["Gender"]);
                    string Age = Convert.ToString(dtRgt.Rows[0]["Age"]);

                    // The service type is fixed for registrations made through this method and is
                    // sent as @ServiceTypeId; no request field changes it.
                    Int64 iServiceTypeId = 2;
                    #endregion
                    #region Check Mobile No.
                    // The duplicate check runs before anything is written.
                    // SP_check_mobileno_Duplicate receives ContactNO1 only, and any result above
                    // zero stops registration with 'Mobile Number Already Registered.'.
                    string[] strTblColList = { "@ContactNO1" };
                    object[] oTblColList = { ContactNO1 };
                    List<SqlParameter> sqlColParams = new List<SqlParameter>();
                    sqlColParams = SqlHelper.Set_SQL_Parameters(strTblColList, oTblColList);
                    Int64 iValid = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "SP_check_mobileno_Duplicate", sqlColParams.ToArray()));

                    if (iValid > 0)
                    {
                        throw new Exception("Mobile Number Already Registered.");
                    }
                    #endregion

                    // Parameter names and values are written side by side in matching order,
                    // twenty entries each. A new parameter has to go at the same position in both
                    // strParams and sqlParams.
                    string[] strParams = {
                            "@RegistartionId","@OrgName","@OrgAddress1",
                            "@OrgAddress2","@OrgEstDate","@ContactPersonName",
                            "@Address1","@Address2","@State",
                            "@City","@Pincode","@EmailId1",
                            "@EmailId2","@ContactNO1","@ContactNO2",
                            "@DateOfBirth","@Qualification","@Gender",
                            "@Age","@ServiceTypeId" };
                    object[] sqlParams = {
                            iRgt, OrgName, OrgAddress1, OrgAddress2, OrgEstDate, ContactPersonName,
                            Address1, Address2, State, City, Pincode, EmailId1,
                            EmailId2, ContactNO1, ContactNO2, DateOfBirth, Qualification, Gender,
                            Age, iServiceTypeId
                        };
                    List<SqlParameter> sqlParameters = new List<SqlParameter>();
                    sqlParameters = SqlHelper.Set_SQL_Parameters(strParams, sqlParams);

                    // Registration_organization_Save returns the new registration id as a scalar.
                    // Zero or less counts as failure and ends in 'organizationEvent_outside Not
                    // Created.'.
                    Int64 iOrgRegId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Registration_organization_Save", sqlParameters.ToArray()));

                    if (iOrgRegId > 0)
                    {
                        // Login_Save is called through the overload that takes bare values: 0 as
                        // LoginId, the new registration id, ContactNO1, PinNO and a final 0.
                        // Because no names are given, their order is what binds them.
                        Int64 LoginId = 0;
                        // PinNO is the value GetRandomPasswordUsingGUID returns for the argument
                        // 6, and it is stored with the login for ContactNO1.
                        string PinNO = GetRandomPasswordUsingGUID(6);
                        Int64 iLoginID = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "Login_Save",
                            LoginId, iOrgRegId, ContactNO1, PinNO, 0));
                        // The login id is needed twice, to attach the services from table 1 and as
                        // @LoginId of the event below. A login save that fails therefore throws
                        // before either step runs.
                        if (iLoginID > 0)
                        {

                            // Table 1 may be empty, and then no services are attached. Otherwise
                            // one User_Service_Save call is made per row, so a repeated ServiceID
                            // produces a repeated call.
                            if (ds.Tables[1].Rows.Count > 0)
                            {
                                foreach (DataRow rsr in ds.Tables[1].Rows)
                                {
                                    // A row whose ServiceID is not numeric throws partway through
                                    // the loop, after the calls for earlier rows have already run.
                                    SqlHelper.ExecuteNonQuery(connString, "User_Service_Save",
                                         iLoginID, Convert.ToInt64(rsr["ServiceID"]));
                                }
                            }
                        }
                        else
                        { throw new Exception("individual user service not save."); }


                        // The event in table 2 is optional here. With no rows the method goes
                        // straight to the success response once the organization, login and
                        // services are saved.
                        if (ds.Tables[2].Rows.Count > 0)
                        {
                            DataTable dtEvent = ds.Tables[2];
                            #region validate Args
                            // The event columns are checked only once table 2 has rows, which is
                            // why an organization without an event never needs to send them.
                            if (!dtEvent.Columns.Contains("EventId")) throw new Exception("EventId Missing");
                            if (!dtEvent.Columns.Contains("EventDate")) throw new Exception("EventDate Missing");
                            if (!dtEvent.Columns.Contains("EventTitle")) throw new Exception("Event Title Missing");
                            if (!dtEvent.Columns.Contains("EventAddress")) throw new Exception("Event Address Missing");
                            if (!dtEvent.Columns.Contains("OrgName")) throw new Exception("Organization Name Missing");
                            if (!dtEvent.Columns.Contains("HandlerName")) throw new Exception("Handler Name Missing");
                            if (!dtEvent.Columns.Contains("HandlerAddress")) throw new Exception("Handler Address Missing");
                            if (!dtEvent.Columns.Contains("HandlerMobile1")) throw new Exception("Handler Mobile1 Missing");
                            if (!dtEvent.Columns.Contains("HandlerMobile2")) throw new Exception("Handler Mobile2 Missing");
                            if (!dtEvent.Columns.Contains("HandlerEmail1")) throw new Exception("Handler EmailId1 Missing");
                            if (!dtEvent.Columns.Contains("HandlerEmail2")) throw new Exception("Handler EmailId2 Missing");
                            if (!dtEvent.Columns.Contains("EventType")) throw new Exception("Event Type Missing");
                            if (!dtEvent.Columns.Contains("NoOfMembers")) throw new Exception("NoOfMembers is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgName")) throw new Exception("Event Celebrate Organization Name is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgAddress")) throw new Exception("Event Celebrate Organization Address is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgMobile1")) throw new Exception("Event Celebrate Organization Mobile1 is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgMobile2")) throw new Exception("Event Celebrate Organization Mobile2 is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgEmail1")) throw new Exception("Event Celebrate Organization EmailId1 is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgEmail2")) throw new Exception("Event Celebrate Organization EmailId2 is Missing");
                            if (!dtEvent.Columns.Contains("EventDetails")) throw new Exception("Event Details is Missing");
                            #endregion

                            #region datatable to variable
                            // As with table 0, only the first event row is read, so one request
                            // creates at most one event.
                            Int64 EventId = Convert.ToInt64(dtEvent.Rows[0]["EventId"]);
                            // EventDate must match dd/MM/yyyy exactly: two-digit day first, then
                            // two-digit month, then a four-digit year. Any other layout, such as
                            // month first or single digits, makes ParseExact throw
                            // FormatException, which becomes the error response.
                            DateTime EventDate = DateTime.ParseExact(Convert.ToString(dtEvent.Rows[0]["EventDate"]), "dd/MM/yyyy", new CultureInfo("en-GB").DateTimeFormat);
                            string EventTitle = Convert.ToString(dtEvent.Rows[0]["EventTitle"]);
                            string EventAddress = Convert.ToString(dtEvent.Rows[0]["EventAddress"]);
                            // The event's OrgName goes into EventOrgName so it does not collide
                            // with the organization name from table 0. The two values are read
                            // independently and may differ.
                            string EventOrgName = Convert.ToString(dtEvent.Rows[0]["OrgName"]);
                            string HandlerName = Convert.ToString(dtEvent.Rows[0]["HandlerName"]);
                            string HandlerAddress = Convert.ToString(dtEvent.Rows[0]["HandlerAddress"]);
                            string HandlerMobile1 = Convert.ToString(dtEvent.Rows[0]["HandlerMobile1"]);
                            string HandlerMobile2 = Convert.ToString(dtEvent.Rows[0]["HandlerMobile2"]);
                            string HandlerEmail1 = Convert.ToString(dtEvent.Rows[0]["HandlerEmail1"]);
                            string HandlerEmail2 = Convert.ToString(dtEvent.Rows[0]["HandlerEmail2"]);
                            string EventType = Convert.ToString(dtEvent.Rows[0]["EventType"]);
                            // NoOfMembers is the only event field converted to int, so a
                            // non-numeric value fails the request before EventMaster_Save runs.
                            int NoOfMembers = Convert.ToInt32(dtEvent.Rows[0]["NoOfMembers"]);
                            string EventCelebrateOrgName = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgName"]);
                            string EventCelebrateOrgAddress = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgAddress"]);
                            string EventCelebrateOrgMobile1 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgMobile1"]);
                            string EventCelebrateOrgMobile2 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgMobile2"]);
                            string EventCelebrateOrgEmail1 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgEmail1"]);
                            string EventCelebrateOrgEmail2 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgEmail2"]);
                            string EventDetails = Convert.ToString(dtEvent.Rows[0]["EventDetails"]);

                            #endregion

                            // There are twenty-one names and values in matching order. @LoginId
                            // takes the login created above, which ties the event to the new
                            // organization's login.
                            string[] strEventColParams = { "@EventId", "@LoginId","@EventDate", "@EventTitle", "@EventAddress",  "@OrgName", "@HandlerName",
                                        "@HandlerAddress", "@HandlerMobile1", "@HandlerMobile2","@HandlerEmail1", "@HandlerEmail2","@EventType",
                                        "@NoOfMembers", "@EventCelebrateOrgName", "@EventCelebrateOrgAddress", "@EventCelebrateOrgMobile1", "@EventCelebrateOrgMobile2", "@EventCelebrateOrgEmail1", "@EventCelebrateOrgEmail2","@EventDetails"
                            };
                            object[] objEventParams = {EventId,iLoginID,EventDate,EventTitle,EventAddress,EventOrgName,HandlerName,
                                        HandlerAddress,HandlerMobile1,HandlerMobile2,HandlerEmail1,HandlerEmail2,EventType,
                                        NoOfMembers,EventCelebrateOrgName,EventCelebrateOrgAddress,EventCelebrateOrgMobile1,EventCelebrateOrgMobile2,EventCelebrateOrgEmail1,EventCelebrateOrgEmail2,EventDetails
                            };
                            List<SqlParameter> sqlEventParams = new List<SqlParameter>();
                            sqlEventParams = SqlHelper.Set_SQL_Parameters(strEventColParams, objEventParams);
                            // EventMaster_Save returns the event id used to link beneficiaries.
                            // Zero or less throws 'Event Not Created.'.
                            Int64 iSave = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "EventMaster_Save", sqlEventParams.ToArray()));
                            if (iSave > 0)
                            {
                                // Beneficiaries are read only after the event id exists. Each row
                                // of table 3 makes one positional Event_Beneficial_Save call with
                                // that id. An empty table saves nothing but must still be present.
                                if (ds.Tables[3].Rows.Count > 0)
                                {
                                    foreach (DataRow rsr in ds.Tables[3].Rows)
                                    {
                                        // BeneficialName is passed as the raw cell value, with no
                                        // conversion or column check beforehand.
                                        SqlHelper.ExecuteNonQuery(connString, "Event_Beneficial_Save",
                                            iSave, rsr["BeneficialName"]);
                                    }
                                }
                            }
                            else
                            { throw new Exception("Event Not Created."); }
                        }
                        #region response  
                        // This is reached only when the registration, login and any event steps
                        // have all succeeded; Status here is 'Success' with a capital S.
                        row = new Dictionary<string, object>();
                        row.Add("Status", "Success");
                        row.Add("StatusMsg", "Success");
                        rows.Add(row);
                        strReturn = serializer.Serialize(rows);
                        #endregion
                    }
                    else
                    { throw new Exception("organizationEvent_outside Not Created."); }
                }
                else
                { throw new Exception("organizationEvent_outside Not Created."); }

            }
            catch (Exception ex)
            {
                #region response  
                // Any exception from validation, conversion or a stored procedure lands here. Its
                // Message becomes StatusMsg, so the texts thrown above are exactly what clients
                // see.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strReturn = serializer.Serialize(rows);
                #endregion
            }
            // strReturn has been set by either the success block or the error block before this
            // return.
            return strReturn;
        }

        // Get All Benefical
        public string GetAllBeneficial(string requestData)
        {
            // Lists every beneficiary returned by Get_Benefical_All. That call takes no parameters
            // built from the request, so the list is the same whatever requestData holds.
            string strReturn = "";
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            // On success the reply wraps the list: an array with one object holding responseData
            // (the list of beneficiary entries) and Status. Errors use the flat Status and
            // StatusMsg shape instead.
            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet MainDS = convertJsonStringToDataSet(requestData);

                DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_Benefical_All");
                DataTable dt = ds1.Tables[0];
                // An empty result is reported as the error 'No Records Found.' rather than as an
                // empty list, so clients must read that message as no data.
                if (dt.Rows.Count > 0)
                {
                    // The result columns are checked before any entry is built. A change in the
                    // procedure's output shows up as an error naming the missing column.
                    if (!dt.Columns.Contains("BeneficialId")) { throw new Exception("BeneficialId Missing"); }
                    if (!dt.Columns.Contains("BeneficialName")) { throw new Exception("Beneficial Name Missing"); }
                    if (!dt.Columns.Contains("EventId")) { throw new Exception("EventId is Missing"); }
                    if (!dt.Columns.Contains("Status")) { throw new Exception("Beneficial Status Missing"); }
                    if (!dt.Columns.Contains("CreatedDateTime")) { throw new Exception("Beneficial CreatedDateTime Missing"); }

                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        // Only the five named columns are copied, each keyed by its own name; any
                        // other column in the result is skipped.
                        foreach (DataColumn dtcol in ds1.Tables[0].Columns)
                        {
                            // BeneficialId and Status keep their database values. BeneficialName,
                            // EventId and CreatedDateTime are turned into strings and
                            // HTML-decoded, so a stored &amp; comes back as &, and EventId reaches
                            // the client as text.
                            if (Convert.ToString(dtcol.ColumnName) == "BeneficialId") row.Add(dtcol.ColumnName, dr[dtcol]);
                            else if (Convert.ToString(dtcol.ColumnName) == "BeneficialName") row.Add(dtcol.ColumnName, WebUtility.HtmlDecode(Convert.ToString(dr[dtcol])));
                            else if (Convert.ToString(dtcol.ColumnName) == "EventId") row.Add(dtcol.ColumnName, WebUtility.HtmlDecode(Convert.ToString(dr[dtcol])));
                            else if (Convert.ToString(dtcol.ColumnName) == "CreatedDateTime") row.Add(dtcol.ColumnName, WebUtility.HtmlDecode(Convert.ToString(dr[dtcol])));
                            else if (Convert.ToString(dtcol.ColumnName) == "Status") row.Add(dtcol.ColumnName, dr[dtcol]);
                        }
                        rows.Add(row);

                    }

                    #region response   
                    // Status here is lower-case 'success', while the add operations answer
                    // 'Success'.
                    responsedata = new Dictionary<string, object>();
                    responsedata.Add("responseData", rows);
                    responsedata.Add("Status", "success");
                    responseDatalist.Add(responsedata);
                    strReturn = serializer.Serialize(responseDatalist);
                    #endregion

                }
                else
                { throw new Exception("No Records Found."); }

            }
            catch (Exception ex)
            {
                #region response  
                // Same error shape as the add operations: one object with Status 'error' and the
                // exception message.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strReturn = serializer.Serialize(rows);
                #endregion
            }
            return strReturn;
        }

        //Add Event Inside
        public string addevent_inside(string requestData)
        {
            // Adds an event for an existing user. Table 0 carries MobileNo, LoginId and SessionId,
            // table 1 the event, table 2 its service ids and table 3 its beneficiaries. The
            // request is accepted only if the session value matches and the mobile number resolves
            // to the same login id; unlike the organization flow, the event is required.
            string strReturn = "";
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
               

                DataSet ds = convertJsonStringToDataSet(requestData);
                // With no identity row there is nothing to authorize, so the else branch throws
                // 'AddEvent_Inside Not Created.'.
                if (ds.Tables[0].Rows.Count > 0)
                {
                       #region validate Args
                    DataTable dtRgt = ds.Tables[0];
                    if (!dtRgt.Columns.Contains("MobileNo")) throw new Exception("MobileNo is Missing");
                    if (!dtRgt.Columns.Contains("LoginId")) throw new Exception("LoginId Is Missing");
                    if (!dtRgt.Columns.Contains("SessionId")) throw new Exception("SessionId Missing");
                    #endregion

                


                    #region datatable to variable
                    string MobileNo = Convert.ToString(dtRgt.Rows[0]["MobileNo"]);
                    string LoginId = Convert.ToString(dtRgt.Rows[0]["LoginId"]);
                    string SessionId = Convert.ToString(dtRgt.Rows[0]["SessionId"]);
                    #endregion
                    // The session check comes first: SessionId is compared with the value
                    // Helper.Generate_N_Validate_Session returns for the claimed LoginId. A
                    // mismatch stops the request before any database call.
                    if (SessionId != Helper.Generate_N_Validate_Session(LoginId)) throw new Exception("SessionId Is Invalid.");

                    #region Check user login id by mobileno
                    // The login id is then looked up from MobileNo through a named @MobileNo
                    // parameter, tying the request to the account that owns that number rather
                    // than to LoginId alone.
                    string[] strTblColList = { "@MobileNo" };
                    object[] oTblColList = { MobileNo };
                    List<SqlParameter> sqlColParams = new List<SqlParameter>();
                    sqlColParams = SqlHelper.Set_SQL_Parameters(strTblColList, oTblColList);
                    Int64 sessionLoginId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "SP_Get_LoginId_By_MobileNo", sqlColParams.ToArray()));
                    #endregion
                    #region user
                    // A result of zero or less means no account has this mobile number. That case
                    // answers 'User Id Not Found..' through the else branch below without
                    // throwing.
                    if (sessionLoginId > 0)
                    {
                        // Both checks must pass, so a session that is valid for LoginId is still
                        // rejected when MobileNo belongs to another login. A non-numeric LoginId
                        // makes Convert.ToInt64 throw, which also ends in an error response.
                        if (sessionLoginId != Convert.ToInt64(LoginId)) throw new Exception("SessionId Is Invalid.");
                        // Table 1 must have a row here; an empty table fails the request with
                        // 'Event Not Created.'.
                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            DataTable dtEvent = ds.Tables[1];
                            #region validate Args
                            // The same twenty event columns as in the organization flow are
                            // required, so both callers send the same event shape.
                            if (!dtEvent.Columns.Contains("EventId")) throw new Exception("EventId Missing");
                            if (!dtEvent.Columns.Contains("EventDate")) throw new Exception("EventDate Missing");
                            if (!dtEvent.Columns.Contains("EventTitle")) throw new Exception("Event Title Missing");
                            if (!dtEvent.Columns.Contains("EventAddress")) throw new Exception("Event Address Missing");
                            if (!dtEvent.Columns.Contains("OrgName")) throw new Exception("Organization Name Missing");
                            if (!dtEvent.Columns.Contains("HandlerName")) throw new Exception("Handler Name Missing");
                            if (!dtEvent.Columns.Contains("HandlerAddress")) throw new Exception("Handler Address Missing");
                            if (!dtEvent.Columns.Contains("HandlerMobile1")) throw new Exception("Handler Mobile1 Missing");
                            if (!dtEvent.Columns.Contains("HandlerMobile2")) throw new Exception("Handler Mobile2 Missing");
                            if (!dtEvent.Columns.Contains("HandlerEmail1")) throw new Exception("Handler EmailId1 Missing");
                            if (!dtEvent.Columns.Contains("HandlerEmail2")) throw new Exception("Handler EmailId2 Missing");
                            if (!dtEvent.Columns.Contains("EventType")) throw new Exception("Event Type Missing");
                            if (!dtEvent.Columns.Contains("NoOfMembers")) throw new Exception("NoOfMembers is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgName")) throw new Exception("Event Celebrate Organization Name is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgAddress")) throw new Exception("Event Celebrate Organization Address is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgMobile1")) throw new Exception("Event Celebrate Organization Mobile1 is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgMobile2")) throw new Exception("Event Celebrate Organization Mobile2 is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgEmail1")) throw new Exception("Event Celebrate Organization EmailId1 is Missing");
                            if (!dtEvent.Columns.Contains("EventCelebrateOrgEmail2")) throw new Exception("Event Celebrate Organization EmailId2 is Missing");
                            if (!dtEvent.Columns.Contains("EventDetails")) throw new Exception("Event Details is Missing");
                            #endregion

                            #region datatable to variable
                            Int64 EventId = Convert.ToInt64(dtEvent.Rows[0]["EventId"]);
                            // The same strict dd/MM/yyyy parsing applies as in the organization
                            // flow; any other layout throws FormatException before anything is
                            // saved.
                            DateTime EventDate = DateTime.ParseExact(Convert.ToString(dtEvent.Rows[0]["EventDate"]), "dd/MM/yyyy", new CultureInfo("en-GB").DateTimeFormat);
                            string EventTitle = Convert.ToString(dtEvent.Rows[0]["EventTitle"]);
                            string EventAddress = Convert.ToString(dtEvent.Rows[0]["EventAddress"]);
                            string OrgName = Convert.ToString(dtEvent.Rows[0]["OrgName"]);
                            string HandlerName = Convert.ToString(dtEvent.Rows[0]["HandlerName"]);
                            string HandlerAddress = Convert.ToString(dtEvent.Rows[0]["HandlerAddress"]);
                            string HandlerMobile1 = Convert.ToString(dtEvent.Rows[0]["HandlerMobile1"]);
                            string HandlerMobile2 = Convert.ToString(dtEvent.Rows[0]["HandlerMobile2"]);
                            string HandlerEmail1 = Convert.ToString(dtEvent.Rows[0]["HandlerEmail1"]);
                            string HandlerEmail2 = Convert.ToString(dtEvent.Rows[0]["HandlerEmail2"]);
                            string EventType = Convert.ToString(dtEvent.Rows[0]["EventType"]);
                            int NoOfMembers = Convert.ToInt32(dtEvent.Rows[0]["NoOfMembers"]);
                            string EventCelebrateOrgName = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgName"]);
                            string EventCelebrateOrgAddress = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgAddress"]);
                            string EventCelebrateOrgMobile1 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgMobile1"]);
                            string EventCelebrateOrgMobile2 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgMobile2"]);
                            string EventCelebrateOrgEmail1 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgEmail1"]);
                            string EventCelebrateOrgEmail2 = Convert.ToString(dtEvent.Rows[0]["EventCelebrateOrgEmail2"]);
                            string EventDetails = Convert.ToString(dtEvent.Rows[0]["EventDetails"]);

                            #endregion

                            string[] strEventColParams = { "@EventId", "@LoginId","@EventDate", "@EventTitle", "@EventAddress",  "@OrgName", "@HandlerName",
                                        "@HandlerAddress", "@HandlerMobile1", "@HandlerMobile2","@HandlerEmail1", "@HandlerEmail2","@EventType",
                                        "@NoOfMembers", "@EventCelebrateOrgName", "@EventCelebrateOrgAddress", "@EventCelebrateOrgMobile1", "@EventCelebrateOrgMobile2", "@EventCelebrateOrgEmail1", "@EventCelebrateOrgEmail2","@EventDetails"
                            };
                            // @LoginId takes sessionLoginId, the id resolved from MobileNo, which
                            // by this point is known to equal the request's LoginId.
                            object[] objEventParams = {EventId,sessionLoginId,EventDate,EventTitle,EventAddress,OrgName,HandlerName,
                                        HandlerAddress,HandlerMobile1,HandlerMobile2,HandlerEmail1,HandlerEmail2,EventType,
                                        NoOfMembers,EventCelebrateOrgName,EventCelebrateOrgAddress,EventCelebrateOrgMobile1,EventCelebrateOrgMobile2,EventCelebrateOrgEmail1,EventCelebrateOrgEmail2,EventDetails
                            };
                            List<SqlParameter> sqlEventParams = new List<SqlParameter>();
                            sqlEventParams = SqlHelper.Set_SQL_Parameters(strEventColParams, objEventParams);
                            // The returned event id links both services and beneficiaries. Zero or
                            // less throws 'Event Not Created.' and nothing is attached.
                            Int64 iSave = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "EventMaster_Save", sqlEventParams.ToArray()));
                            if (iSave > 0)
                            {                           
                                // Services are attached to the event through
                                // SP_Eventwise_Service_Save, one call per row, reading the column
                                // ServiceId from table 2; an empty table attaches none.
                                if (ds.Tables[2].Rows.Count > 0)
                                {
                                    foreach (DataRow rsr in ds.Tables[2].Rows)
                                    {
                                        SqlHelper.ExecuteNonQuery(connString, "SP_Eventwise_Service_Save",
                                             iSave, Convert.ToInt64(rsr["ServiceId"]));
                                    }
                                }

                                // Beneficiaries follow the services: one Event_Beneficial_Save
                                // call per row of table 3, each with the new event id and that
                                // row's BeneficialName.
                                if (ds.Tables[3].Rows.Count > 0)
                                {
                                    foreach (DataRow rsr in ds.Tables[3].Rows)
                                    {
                                        SqlHelper.ExecuteNonQuery(connString, "Event_Beneficial_Save",
                                            iSave, rsr["BeneficialName"]);
                                    }
                                }

                            }
                            else
                            { throw new Exception("Event Not Created."); }
                        }
                        else
                        { throw new Exception("Event Not Created."); }
                        #region response  
                        // Success entry with the same shape and 'Success' casing as the
                        // organization flow.
                        row = new Dictionary<string, object>();
                        row.Add("Status", "Success");
                        row.Add("StatusMsg", "Success");
                        rows.Add(row);
                        strReturn = serializer.Serialize(rows);
                        #endregion
                    }
                    #endregion

                    #region user id not found
                    else
                    {

                        #region response  
                        // This branch builds its error entry directly instead of throwing, but the
                        // client gets the same Status 'error' shape as from the catch block.
                        row = new Dictionary<string, object>();

                        row.Add("Status", "error");
                        row.Add("StatusMsg", "User Id Not Found..");
                        rows.Add(row);
                        strReturn = serializer.Serialize(rows);
                        #endregion
                    }
                    #endregion
                   
                }
                else
                { throw new Exception("AddEvent_Inside Not Created."); }

            }
            catch (Exception ex)
            {
                #region response  
                // Exceptions from the session checks, parsing, missing tables or stored procedures
                // all end here, with their message as StatusMsg.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strReturn = serializer.Serialize(rows);
                #endregion
            }
            return strReturn;
        }

        //Get User Created Activities
        public string GetUserEvent(string requestData)
        {
            // Lists the events created by one login after the same two-step identity check as
            // addevent_inside: SessionId must match for LoginId, and MobileNo must resolve to that
            // same login. Each event becomes a dictionary of selected columns, wrapped in the
            // responseData and Status shape used by GetAllBeneficial.
            string strReturn = "";
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                DataSet MainDS = convertJsonStringToDataSet(requestData);

                #region validate Args
                // Table 0 of the request must exist and have a row; an empty table makes Rows[0]
                // throw, and that message is returned as the error.
                DataTable dt = MainDS.Tables[0];

                if (!dt.Columns.Contains("LoginId")) throw new Exception("LoginId Is Missing");
                if (!dt.Columns.Contains("SessionId")) throw new Exception("SessionId Missing");
                if (!dt.Columns.Contains("MobileNo")) throw new Exception("MobileNo Missing");

                #endregion

                string strMobile = Convert.ToString(dt.Rows[0]["MobileNo"]);
                string strLoginId = Convert.ToString(dt.Rows[0]["LoginId"]);
                string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

                // The whole listing sits inside this session check. A mismatch goes to the else
                // branch and throws 'SessionId Is Invalid.'.
                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(strLoginId))
                {


                    // Here the mobile number is passed positionally to SP_Get_LoginId_By_MobileNo,
                    // while addevent_inside passes it as a named parameter.
                    Int64 sessionLoginId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, ("SP_Get_LoginId_By_MobileNo"), strMobile));

                    Int64 iRequestLoginId;
                    // TryParse keeps a non-numeric LoginId from raising a conversion error. Both
                    // that case and a login that differs from the one found by mobile give
                    // 'SessionId Is Invalid.', so the reply does not say which check failed.
                    if (!Int64.TryParse(strLoginId, out iRequestLoginId) || iRequestLoginId != sessionLoginId)
                    {
                        throw new Exception("SessionId Is Invalid.");
                    }


                    // Events are fetched with the login id resolved from the mobile number, never
                    // with the request's LoginId text.
                    DataSet ds = SqlHelper.ExecuteDataset(connString, ("SP_Event_View_By_LoginID"),
                         Convert.ToInt64(sessionLoginId));


                    DataTable dt1 = ds.Tables[0];


                    // No events is reported as the error 'No Records Found.', not as an empty
                    // list.
                    if (dt1.Rows.Count > 0)
                    {
                        // Only nine columns are required. The other columns handled below are
                        // copied only when the procedure returns them.
                        if (!dt1.Columns.Contains("EventId")) { throw new Exception("EventId Missing"); }
                        if (!dt1.Columns.Contains("EventTitle")) { throw new Exception("EventTitle Missing"); }
                        if (!dt1.Columns.Contains("EventAddress")) { throw new Exception("EventAddress Missing"); }
                        if (!dt1.Columns.Contains("OrgName")) { throw new Exception("OrgName Missing"); }
                        if (!dt1.Columns.Contains("HandlerName")) { throw new Exception("HandlerName Missing"); }
                        if (!dt1.Columns.Contains("HandlerAddress")) { throw new Exception("HandlerAddress Missing"); }
                        if (!dt1.Columns.Contains("HandlerMobile1")) { throw new Exception("HandlerMobile1 Missing"); }
                        if (!dt1.Columns.Contains("EventDate")) { throw new Exception("EventDate Missing"); }
                        if (!dt1.Columns.Contains("EventCelebrateOrgName")) { throw new Exception("Event Celebrate Oraganization Name Missing"); }


                        foreach (DataRow dr in dt1.Rows)
                        {
                            row = new Dictionary<string, object>();
                            // Each recognized column is copied under its own name, and any result
                            // column not in the chain is left out, so adding a field to the reply
                            // needs a new branch. The creation time is matched under the name
                            // CreateDateTime.
                            foreach (DataColumn dtcol in ds.Tables[0].Columns)
                            {
                                // Every value keeps its database form except EventDate, which goes
                                // through Convert.ToDateTime and is rewritten as dd/MM/yyyy text,
                                // so a stored value with a time part reaches the client as day,
                                // month and year only.
                                if (Convert.ToString(dtcol.ColumnName) == "EventId") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventTitle") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventDate") row.Add(dtcol.ColumnName, Convert.ToString((Convert.ToDateTime(dr[dtcol])).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                                else if (Convert.ToString(dtcol.ColumnName) == "OrgName") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "HandlerName") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "HandlerAddress") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "HandlerMobile1") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "HandlerMobile2") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "HandlerEmail1") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "HandlerEmail2") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventType") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "NoOfMembers") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventCelebrateOrgName") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventCelebrateOrgAddress") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventCelebrateOrgMobile1") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventCelebrateOrgMobile2") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventCelebrateOrgEmail1") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventCelebrateOrgEmail2") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "EventDetails") row.Add(dtcol.ColumnName, dr[dtcol]);
                                else if (Convert.ToString(dtcol.ColumnName) == "CreateDateTime") row.Add(dtcol.ColumnName, dr[dtcol]);

                            }
                            rows.Add(row);

                        }

                        #region response   
                        // Success reply: one object holding responseData (the list of events) and
                        // the lower-case Status 'success'.
                        responsedata = new Dictionary<string, object>();
                        responsedata.Add("responseData", rows);
                        responsedata.Add("Status", "success");
                        responseDatalist.Add(responsedata);

                        strReturn = serializer.Serialize(responseDatalist);
                        #endregion

                    }
                    else
                    { throw new Exception("No Records Found."); }

                }
                else
                {
                    throw new Exception("SessionId Is Invalid.");
                }

            }
            catch (Exception ex)
            {

                #region response  
                // Error reply in the shared Status and StatusMsg shape.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strReturn = serializer.Serialize(rows);
                #endregion

            }
            return strReturn = strReturn.Replace(@"\u0026", "&"); 
            
        }

        
    }
}
