/*
 * Edits, deletes, shares and reads events for a service whose methods each take a JSON request
 * string and return a JSON array string. Every method that uses its request turns it into a
 * DataSet with convertJsonStringToDataSet, reads the caller's LoginId and SessionId from row 0 of
 * the first table, and goes on only when SessionId equals what Helper.Generate_N_Validate_Session
 * returns for that LoginId. Database work goes through SqlHelper calls to named stored procedures
 * on the shared connString. Any failure is thrown as an exception and caught at the end of the
 * method, which then returns a one-element array holding Status "error" and the exception's
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web;
using gift2humanity;
using System.Data.SqlClient;
using System.Data;
using System.Net;
using System.ServiceModel.Activation;

namespace wcfhumanity
{

    public partial class EventService : IEventService
    {
        /// <summary>
        /// Saves changes to one event and replaces its service and beneficiary lists. The request
        /// DataSet is read by table position: table 0 holds the caller (MobileNo, LoginId,
        /// SessionId), table 1 the event fields, table 2 the ServiceId rows and table 3 the
        /// BeneficialName rows. Only row 0 of tables 0 and 1 is read. On success it returns
        /// [{"Status":"Success","StatusMsg":"Success"}], with a capital S, unlike the lowercase
        /// "success" used by the other methods here.
        /// </summary>
        public string EditUserEvent(string requestData)
        {
            string json = "";
            // Holds the single response object; it is used for both the success reply and the
            // error reply built in the catch block.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                // Any table the request lacks makes a later ds.Tables[n] lookup throw, which the
                // catch block turns into an error reply carrying that exception's message.
                DataSet ds = convertJsonStringToDataSet(requestData);


                // An empty first table means no caller data was sent, so the request is rejected
                // with "Event Not Updated." from the outer else branch.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The columns are checked in a fixed order, so a request missing several of
                    // them reports only the first one missing.
                    if (!dt.Columns.Contains("MobileNo"))
                    {
                        throw new Exception("MobileNo is Missing");
                    }
                    else if (!dt.Columns.Contains("LoginId"))
                    {
                        throw new Exception("LoginId Is Missing");
                    }
                    else if (!dt.Columns.Contains("SessionId"))
                    {
                        throw new Exception("SessionId Missing");
                    }

                    // Convert.ToString turns a DBNull cell into an empty string, so a present but
                    // null column passes on as "" rather than failing here.
                    string MobileNo = System.Convert.ToString(dt.Rows[0]["MobileNo"]);
                    string LoginId = System.Convert.ToString(dt.Rows[0]["LoginId"]);
                    string SessionId = System.Convert.ToString(dt.Rows[0]["SessionId"]);

                    // The session check runs before any database call, so an invalid session never
                    // reaches the stored procedures and ends as "SessionId Is Invalid." from the
                    // else branch.
                    if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                    {

                                List<SqlParameter> Parameters = new List<SqlParameter>();
                                // The mobile number is looked up on its own so that the login it
                                // belongs to can be checked against the LoginId the caller sent.
                                string[] paramNameForLoginIdMobile = { "@MobileNo" };
                                object[] paramValueForLoginIdMobile = { MobileNo };

                                Parameters = SqlHelper.Set_SQL_Parameters(paramNameForLoginIdMobile, paramValueForLoginIdMobile);
                                // The scalar result is taken as the login id owning this mobile
                                // number; Convert.ToInt64 turns a null result into 0, which sends
                                // control to the "User Id Not Found.." reply below.
                                long responseForUserDets = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "SP_Get_LoginId_By_MobileNo", Parameters.ToArray()));

                                // A result of 0 or less means no owning login was found; that case
                                // is answered with a normal error object rather than an exception.
                                if (responseForUserDets > 0)
                                {
                                    // A mobile number that belongs to a different login than the
                                    // one sent is rejected with the same message as a bad session.
                                    // For example, a lookup result of 42 with LoginId "42" passes,
                                    // while "43" throws. A non-numeric LoginId throws a
                                    // FormatException here instead.
                                    if (responseForUserDets != Convert.ToInt64(LoginId)) throw new Exception("SessionId Is Invalid.");

                                    // An empty event table is rejected with "Event Not Updated."
                                    // from the matching else branch further down.
                                    if (ds.Tables[1].Rows.Count > 0)
                                {
                                    DataTable dt1 = ds.Tables[1];
                                    // All twenty event columns must be present even when their
                                    // values are empty, since every one is read and passed to the
                                    // save procedure.
                                    if (!dt1.Columns.Contains("EventId"))
                                    {
                                        throw new Exception("EventId Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventDate"))
                                    {
                                        throw new Exception("EventDate Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventTitle"))
                                    {
                                        throw new Exception("Event Title Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventAddress"))
                                    {
                                        throw new Exception("Event Address Missing");
                                    }
                                    else if (!dt1.Columns.Contains("OrgName"))
                                    {
                                        throw new Exception("Organization Name Missing");
                                    }
                                    else if (!dt1.Columns.Contains("HandlerName"))
                                    {
                                        throw new Exception("Handler Name Missing");
                                    }
                                    else if (!dt1.Columns.Contains("HandlerAddress"))
                                    {
                                        throw new Exception("Handler Address Missing");
                                    }
                                    else if (!dt1.Columns.Contains("HandlerMobile1"))
                                    {
                                        throw new Exception("Handler Mobile1 Missing");
                                    }
                                    else if (!dt1.Columns.Contains("HandlerMobile2"))
                                    {
                                        throw new Exception("Handler Mobile2 Missing");
                                    }
                                    else if (!dt1.Columns.Contains("HandlerEmail1"))
                                    {
                                        throw new Exception("Handler EmailId1 Missing");
                                    }
                                    else if (!dt1.Columns.Contains("HandlerEmail2"))
                                    {
                                        throw new Exception("Handler EmailId2 Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventType"))
                                    {
                                        throw new Exception("Event Type Missing");
                                    }
                                    else if (!dt1.Columns.Contains("NoOfMembers"))
                                    {
                                        throw new Exception("NoOfMembers is Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventCelebrateOrgName"))
                                    {
                                        throw new Exception("Event Celebrate Organization Name is Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventCelebrateOrgAddress"))
                                    {
                                        throw new Exception("Event Celebrate Organization Address is Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventCelebrateOrgMobile1"))
                                    {
                                        throw new Exception("Event Celebrate Organization Mobile1 is Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventCelebrateOrgMobile2"))
                                    {
                                        throw new Exception("Event Celebrate Organization Mobile2 is Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventCelebrateOrgEmail1"))
                                    {
                                        throw new Exception("Event Celebrate Organization EmailId1 is Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventCelebrateOrgEmail2"))
                                    {
                                        throw new Exception("Event Celebrate Organization EmailId2 is Missing");
                                    }
                                    else if (!dt1.Columns.Contains("EventDetails"))
                                    {
                                        throw new Exception("Event Details is Missing");
                                    }

                                    // EventId must convert to a 64-bit integer; a non-numeric
                                    // value throws a FormatException, which the catch block
                                    // reports.
                                    long EventId = System.Convert.ToInt64(dt1.Rows[0]["EventId"]);

                                    // The date must match dd/MM/yyyy exactly: two-digit day first,
                                    // then two-digit month, then a four-digit year, so
                                    // "07/08/2020" is the 7th day of month 8. Single-digit parts
                                    // or any other separator make ParseExact throw.
                                    DateTime EventDate = DateTime.ParseExact(System.Convert.ToString(dt1.Rows[0]["EventDate"]), "dd/MM/yyyy", new System.Globalization.CultureInfo("en-GB").DateTimeFormat);

                                    string EventTitle = System.Convert.ToString(dt1.Rows[0]["EventTitle"]);
                                    string EventAddress = System.Convert.ToString(dt1.Rows[0]["EventAddress"]);
                                    string OrgName = System.Convert.ToString(dt1.Rows[0]["OrgName"]);
                                    string HandlerName = System.Convert.ToString(dt1.Rows[0]["HandlerName"]);
                                    string HandlerAddress = System.Convert.ToString(dt1.Rows[0]["HandlerAddress"]);
                                    string HandlerMobile1 = System.Convert.ToString(dt1.Rows[0]["HandlerMobile1"]);
                                    string HandlerMobile2 = System.Convert.ToString(dt1.Rows[0]["HandlerMobile2"]);
                                    string HandlerEmail1 = System.Convert.ToString(dt1.Rows[0]["HandlerEmail1"]);
                                    string HandlerEmail2 = System.Convert.ToString(dt1.Rows[0]["HandlerEmail2"]);
                                    string EventType = System.Convert.ToString(dt1.Rows[0]["EventType"]);
                                    // NoOfMembers must fit in a 32-bit integer; a DBNull cell
                                    // converts to 0.
                                    int NoOfMembers = System.Convert.ToInt32(dt1.Rows[0]["NoOfMembers"]);
                                    string EventCelebrateOrgName = System.Convert.ToString(dt1.Rows[0]["EventCelebrateOrgName"]);
                                    string EventCelebrateOrgAddress = System.Convert.ToString(dt1.Rows[0]["EventCelebrateOrgAddress"]);
                                    string EventCelebrateOrgMobile1 = System.Convert.ToString(dt1.Rows[0]["EventCelebrateOrgMobile1"]);
                                    string EventCelebrateOrgMobile2 = System.Convert.ToString(dt1.Rows[0]["EventCelebrateOrgMobile2"]);
                                    string EventCelebrateOrgEmail1 = System.Convert.ToString(dt1.Rows[0]["EventCelebrateOrgEmail1"]);
                                    string EventCelebrateOrgEmail2 = System.Convert.ToString(dt1.Rows[0]["EventCelebrateOrgEmail2"]);
                                    string EventDetails = System.Convert.ToString(dt1.Rows[0]["EventDetails"]);

                                    // paramName and paramValue are parallel arrays of 21 entries
                                    // each, so entry i of one belongs to entry i of the other; any
                                    // field added or removed must change both at the same
                                    // position.
                                    string[] paramName = { "@EventId", "@LoginId",
                                                            "@EventDate","@EventTitle", "@EventAddress",
                                                            "@OrgName","@HandlerName","@HandlerAddress" ,
                                                            "@HandlerMobile1","@HandlerMobile2","@HandlerEmail1","@HandlerEmail2" ,
                                                            "@EventType","@NoOfMembers","@EventCelebrateOrgName","@EventCelebrateOrgAddress",
                                                            "@EventCelebrateOrgMobile1","@EventCelebrateOrgMobile2","@EventCelebrateOrgEmail1","@EventCelebrateOrgEmail2"
                                                            ,"@EventDetails"};

                                    // The login id sent to the save is the one found from the
                                    // mobile number, which the check above has already shown to be
                                    // equal to LoginId.
                                    object[] paramValue = { EventId, responseForUserDets,
                                                            EventDate ,EventTitle, EventAddress,
                                                            OrgName,HandlerName,HandlerAddress ,
                                                            HandlerMobile1,HandlerMobile2,HandlerEmail1,HandlerEmail2,
                                                            EventType,NoOfMembers,EventCelebrateOrgName,EventCelebrateOrgAddress,
                                                            EventCelebrateOrgMobile1,EventCelebrateOrgMobile2,EventCelebrateOrgEmail1,EventCelebrateOrgEmail2
                                                            ,EventDetails};


                                    Parameters = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                                    // The scalar returned by EventMaster_Save is used from here on
                                    // as the event id for the child rows, in place of the EventId
                                    // from the request.
                                    long Response = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "EventMaster_Save", Parameters.ToArray()));

                                    // A save result of 0 or less is reported as "Event Not
                                    // Updated." and the service and beneficiary lists are left as
                                    // they were.
                                    if (Response > 0)
                                    {
                                        // Services are replaced only when table 2 has rows; an
                                        // empty table 2 keeps the event's existing services rather
                                        // than clearing them.
                                        if (ds.Tables[2].Rows.Count > 0)
                                        {
                                            //Delete and Update Service
                                            SqlHelper.ExecuteNonQuery(connString, "SP_Delete_Service_By_EventId", new object[] { Response });

                                            // Every existing service for the event was deleted
                                            // just before this loop, so the saved set is exactly
                                            // the ServiceId rows sent; each row must have a
                                            // numeric ServiceId or the loop throws partway
                                            // through.
                                            foreach (DataRow dr in ds.Tables[2].Rows)
                                            {
                                                // These values go to the procedure in the order
                                                // event id, then service id.
                                                SqlHelper.ExecuteNonQuery(connString, "SP_Eventwise_Service_Save", new object[] {Response ,
                                                                                                                                Convert.ToInt64(dr["ServiceId"])});

                                            }
                                        }

                                        // Beneficiaries follow the same rule as services: an empty
                                        // table 3 leaves the existing ones untouched, and a
                                        // non-empty one replaces them all.
                                        if (ds.Tables[3].Rows.Count > 0)
                                        {
                                            //Delete and Update Beneficial
                                            SqlHelper.ExecuteNonQuery(connString, "SP_Delete_Beneficial_By_EventId", new object[] { Response });

                                            // Each row's BeneficialName is passed as it stands,
                                            // including DBNull when the cell is null.
                                            foreach (DataRow dr in ds.Tables[3].Rows)
                                            {
                                                SqlHelper.ExecuteNonQuery(connString, "Event_Beneficial_Save", new object[] {Response ,
                                                                                                                                dr["BeneficialName"]});

                                            }

                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("Event Not Updated.");
                                    }
                                }

                                else
                                {
                                    // Reached when table 1 has no rows, meaning no event fields
                                    // were sent.
                                    throw new Exception("Event Not Updated.");
                                }

                                // The success reply is built only after the save and both list
                                // updates have finished without throwing.
                                row = new Dictionary<string, object>();
                                row.Add("Status", "Success");
                                row.Add("StatusMsg", "Success");
                                rows.Add(row);
                                json = jsSerializer.Serialize(rows);
                            }
                            else
                            {
                                // Reached when no login is found for the mobile number; this is a
                                // normal return, not an exception, so it carries its own message.
                                row = new Dictionary<string, object>();
                                row.Add("Status", "error");
                                row.Add("StatusMsg", "User Id Not Found..");
                                rows.Add(row);
                                json = jsSerializer.Serialize(rows);
                            }
                    }
                    else
                    {
                        // Reached when SessionId does not match what the session helper returns
                        // for LoginId.
                        throw new Exception("SessionId Is Invalid.");
                    }
                }
                else
                {
                    // Reached when table 0 has no rows, so no caller was given.
                    throw new Exception("Event Not Updated.");
                }
            }
            catch (Exception ex)
            {
                // Every exception thrown above ends here, so the client always gets a JSON array
                // and reads the failure from StatusMsg.
                row = new Dictionary<string, object>();

                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rows.Add(row);

                json = jsSerializer.Serialize(rows);

            }


            return json;
        }


        /// <summary>
        /// Deletes one event on behalf of a logged-in user. The request needs LoginId, SessionId
        /// and EventId in row 0 of the first table; it returns [{"Status":"success"}] when the
        /// delete procedure reports a result above zero, and an error object otherwise.
        /// </summary>
        public string DeleteUserEvent(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                // There is no row-count check here, so a request with an empty first table fails
                // at Rows[0] below and the IndexOutOfRangeException message is returned as the
                // error.
                DataSet ds = convertJsonStringToDataSet(requestData);
                DataTable dt1 = ds.Tables[0];

                if (!dt1.Columns.Contains("LoginId"))
                {
                    throw new Exception("LoginId Is Missing");
                }

                else if (!dt1.Columns.Contains("SessionId"))
                {
                    throw new Exception("SessionId Missing");
                }

                else if (!dt1.Columns.Contains("EventId"))
                {
                    throw new Exception("EventId Missing");
                }

                // EventId and LoginId are kept as strings here and converted to 64-bit integers
                // only in the procedure call, where a non-numeric value throws a FormatException.
                string EventId = System.Convert.ToString(dt1.Rows[0]["EventId"]);

                string LoginId = System.Convert.ToString(dt1.Rows[0]["LoginId"]);
                string SessionId = System.Convert.ToString(dt1.Rows[0]["SessionId"]);

                // Nothing is deleted unless the session matches.
                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {
                    // Both the event id and the login id go to the delete procedure, in that
                    // order, so the procedure receives the caller along with the event.
                    long Response = SqlHelper.ExecuteNonQuery(connString, "SP_Delete_Event_By_EventID", new object[] { Convert.ToInt64(EventId), Convert.ToInt64(LoginId) });
                    // A result of 0 or less is reported as "No Records Found.", which covers both
                    // an unknown event id and one the procedure did not delete for this login.
                    if (Response > 0)
                    {
                        // The success reply carries only Status, with no StatusMsg.
                        responsedata = new Dictionary<string, object>();

                        responsedata.Add("Status", "success");

                        responseDatalist.Add(responsedata);

                        json = jsSerializer.Serialize(responseDatalist);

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
                // Every exception thrown above ends here and becomes a Status "error" object with
                // the exception's message.
                row = new Dictionary<string, object>();

                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rows.Add(row);

                json = jsSerializer.Serialize(rows);

            }


            return json.Replace(@"\u0026", "&");
        }

        /// <summary>
        /// Builds a shareable text summary of one event. The request needs LoginId, SessionId,
        /// MobileNo and EventId in row 0 of the first table. SP_Share_EventDetails returns the
        /// event rows along with share flags, and the summary includes handler and
        /// celebrating-organization contact details only where those flags allow. The reply is
        /// [{"responseData":"Key:value,..."}] with no Status field.
        /// </summary>
        public string ShareEventInfo(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                DataSet ds = convertJsonStringToDataSet(requestData);
                // The request's first table is read without a row-count check, so an empty table
                // fails at Rows[0] and its exception message becomes the error reply.
                DataTable dt1 = ds.Tables[0];
                if (!dt1.Columns.Contains("LoginId"))
                {
                    throw new Exception("LoginId Is Missing");
                }

                else if (!dt1.Columns.Contains("SessionId"))
                {
                    throw new Exception("SessionId Missing");
                }
                else if (!dt1.Columns.Contains("MobileNo"))
                {
                    throw new Exception("MobileNo Missing");
                }
                else if (!dt1.Columns.Contains("EventId"))
                {
                    throw new Exception("EventId Missing");
                }

                string MobileNo = System.Convert.ToString(dt1.Rows[0]["MobileNo"]);
                // A non-numeric or missing EventId value makes this conversion throw before the
                // session check is reached.
                long EventId = System.Convert.ToInt64(dt1.Rows[0]["EventId"]);

                string LoginId = System.Convert.ToString(dt1.Rows[0]["LoginId"]);
                string SessionId = System.Convert.ToString(dt1.Rows[0]["SessionId"]);

                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {
                    // The event id and mobile number are passed in that order; MobileNo is taken
                    // from the request and not compared against LoginId here.
                    DataSet EventList = SqlHelper.ExecuteDataset(connString, "SP_Share_EventDetails", new object[] { EventId, MobileNo });
                    DataTable dt = EventList.Tables[0];

                    // An empty result is reported as "No Records Found.".
                    if (dt.Rows.Count > 0)
                    {
                        // Only these nine result columns are checked; the share flag columns and
                        // HandlerEmail1 and the celebrating-organization contact columns are read
                        // below without a check, so if any is absent the indexer throws and the
                        // catch reports that exception.
                        if (!dt.Columns.Contains("EventId"))
                        {
                            throw new Exception("EventId Missing");
                        }
                        else if (!dt.Columns.Contains("EventTitle"))
                        {
                            throw new Exception("EventTitle Missing");
                        }
                        else if (!dt.Columns.Contains("EventAddress"))
                        {
                            throw new Exception("EventAddress Missing");
                        }
                        else if (!dt.Columns.Contains("OrgName"))
                        {
                            throw new Exception("OrgName Missing");
                        }
                        else if (!dt.Columns.Contains("HandlerName"))
                        {
                            throw new Exception("HandlerName Missing");
                        }
                        else if (!dt.Columns.Contains("HandlerAddress"))
                        {
                            throw new Exception("HandlerAddress Missing");
                        }
                        else if (!dt.Columns.Contains("HandlerMobile1"))
                        {
                            throw new Exception("HandlerMobile1 Missing");
                        }
                        else if (!dt.Columns.Contains("EventDate"))
                        {
                            throw new Exception("EventDate Missing");
                        }
                        else if (!dt.Columns.Contains("EventCelebrateOrgName"))
                        {
                            throw new Exception("Event Celebrate Oraganization Name Missing");
                        }
                        // One response object is shared across all result rows, and every row
                        // writes its summary under the same key "responseData".
                        responsedata = new Dictionary<string, object>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            // The summary is a flat comma-separated list of Key:value pairs, for
                            // example "EventTitle:Food drive,EventAddress:Hall
                            // 2,OrgName:Trust,..." built in a fixed key order.
                            string EventInfo = "";
                            EventInfo = EventInfo + "EventTitle:" + dr["EventTitle"].ToString() + ",";
                            EventInfo = EventInfo + "EventAddress:" + dr["EventAddress"].ToString() + ",";
                            EventInfo = EventInfo + "OrgName:" + dr["OrgName"].ToString() + ",";
                            // The date is read through its string form: the midnight and noon time
                            // text is stripped, the rest is parsed with the current culture by
                            // Convert.ToDateTime, then written back as dd/MM/yyyy.
                            EventInfo = EventInfo + "EventDate:" + Convert.ToDateTime(dr["EventDate"].ToString().Replace("12:00:00 AM", "").Replace("12:00:00 PM", "")).ToString("dd/MM/yyyy") + ",";
                            EventInfo = EventInfo + "EventCelebrateOrgName:" + dr["EventCelebrateOrgName"].ToString() + ",";
                            // The flags are compared with the string "True", which is what a
                            // Boolean column value gives from ToString; any other value, including
                            // DBNull, leaves the detail out.
                            if (dr["ShareOtherContactDetail"].ToString() == "True")
                            {
                                EventInfo = EventInfo + "HandlerName:" + dr["HandlerName"].ToString() + ",";
                            }

                            if (dr["ShareMobileNo"].ToString() == "True")
                            {
                                EventInfo = EventInfo + "HandlerMobile1:" + dr["HandlerMobile1"].ToString() + ",";
                            }
                            if (dr["ShareEmailId"].ToString() == "True")
                            {
                                EventInfo = EventInfo + "HandlerEmail1:" + dr["HandlerEmail1"].ToString() + ",";
                            }

                            // ShareOtherContactDetail is tested twice, so when it is set the
                            // handler name appears earlier in the text and the two addresses
                            // later, after the mobile and email entries.
                            if (dr["ShareOtherContactDetail"].ToString() == "True")
                            {
                                EventInfo = EventInfo + "HandlerAddress:" + dr["HandlerAddress"].ToString() + ",";
                                EventInfo = EventInfo + "EventCelebrateOrgAddress:" + dr["EventCelebrateOrgAddress"].ToString() + ",";
                            }

                            if (dr["ShareMobileNo"].ToString() == "True")
                            {
                                EventInfo = EventInfo + "EventCelebrateOrgMobile1:" + dr["EventCelebrateOrgMobile1"].ToString() + ",";
                            }
                            // This last entry has no trailing comma, whereas when it is left out
                            // the text ends with the comma from the entry before.
                            if (dr["ShareEmailId"].ToString() == "True")
                            {
                                EventInfo = EventInfo + "EventCelebrateOrgEmail:" + dr["EventCelebrateOrgEmail1"].ToString();
                            }

                            // Values from the database are added as they are, so a comma or colon
                            // inside a field becomes part of the summary text with no escaping.
                            responsedata.Add("responseData", EventInfo);
                        }
                        // The reply holds the summary object only; unlike the other success
                        // replies it carries no Status entry.
                        responseDatalist.Add(responsedata);
                        json = jsSerializer.Serialize(responseDatalist);
                    }
                    else
                    {
                        // Also reached when the procedure returns no rows for this event and
                        // mobile number.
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
                // Every exception thrown above, including parse errors on the date text, is
                // reported here as Status "error" with the exception message.
                row = new Dictionary<string, object>();

                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rows.Add(row);

                json = jsSerializer.Serialize(rows);

            }


            return json.Replace(@"\u0026", "&");
        }

        /// <summary>
        /// Lists every event for display without checking any login or session; requestData is not
        /// read. Each row keeps only EventId, EventTitle, EventDate and OrgName, and the reply is
        /// [{"responseData":[...],"Status":"success"}].
        /// </summary>
        public string GetAllEvent(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                // The listing procedure is called with no parameters.
                DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SP_All_Event_view");
                DataTable dt = ds.Tables[0];
                // An empty listing is treated as an error and returns "No Records Found." rather
                // than an empty array.
                if (dt.Rows.Count > 0)
                {
                    // Only these four columns are required, since they are the only ones copied
                    // into each row.
                    if (!dt.Columns.Contains("EventId"))
                    {
                        throw new Exception("EventId Missing");
                    }
                    else if (!dt.Columns.Contains("EventTitle"))
                    {
                        throw new Exception("EventTitle Missing");
                    }
                    else if (!dt.Columns.Contains("EventDate"))
                    {
                        throw new Exception("EventDate Missing");
                    }
                    else if (!dt.Columns.Contains("OrgName"))
                    {
                        throw new Exception("Oraganization Name Missing");
                    }
                    // Rows keep the order in which the procedure returned them.
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();

                        // Columns are walked in the result's column order, and any column other
                        // than the four named ones is left out of the row.
                        foreach (DataColumn dc in ds.Tables[0].Columns)
                        {
                            // Title and organization name are HTML-decoded, so stored text such as
                            // "A &amp; B" is sent as "A & B".
                            if (Convert.ToString(dc.ColumnName) == "EventId")
                                row.Add(dc.ColumnName, dr[dc]);
                            else if (Convert.ToString(dc.ColumnName) == "EventTitle")
                                row.Add(dc.ColumnName, WebUtility.HtmlDecode(Convert.ToString(dr[dc])));
                            else if (Convert.ToString(dc.ColumnName) == "EventDate")
                                row.Add(dc.ColumnName, Convert.ToString(Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                            else if (Convert.ToString(dc.ColumnName) == "OrgName")
                                row.Add(dc.ColumnName, WebUtility.HtmlDecode(Convert.ToString(dr[dc])));
                        }

                        rows.Add(row);
                    }
                    // The event rows are wrapped in one object together with Status, so the reply
                    // is always a one-element array on success.
                    responsedata = new Dictionary<string, object>();
                    responsedata.Add("responseData", rows);
                    responsedata.Add("Status", "success");
                    responseDatalist.Add(responsedata);

                    json = jsSerializer.Serialize(responseDatalist);

                }
                else
                {
                    // Reached when the listing procedure returns no rows.
                    throw new Exception("No Records Found.");
                }
            }
            catch (Exception ex)
            {
                // If the failure happens partway through the rows loop, the rows already built
                // stay in the list ahead of this error object.
                row = new Dictionary<string, object>();

                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rows.Add(row);

                json = jsSerializer.Serialize(rows);

            }

            return json.Replace(@"\u0026", "&");
        }

        /// <summary>
        /// Returns one event with its services and beneficiaries for a logged-in user. The request
        /// needs LoginId, SessionId and EventId in row 0 of the first table. The reply is
        /// [{"responseData":[event
        /// rows],"ServiceDetails":[...],"BeneficialDetails":[...],"Status":"success"}], built from
        /// three separate procedure calls in that order.
        /// </summary>
        public string GetEventById(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            // Separate lists hold the event rows, the service rows and the beneficiary rows, so
            // each becomes its own array in the reply.
            List<Dictionary<string, object>> serviceRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> serviceRow;
            List<Dictionary<string, object>> beneficialRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> beneficialRow;

            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                DataSet ds = convertJsonStringToDataSet(requestData);
                // An empty first table in the request is reported as "No Records Found.", the same
                // message as an unknown event.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    if (!dt1.Columns.Contains("LoginId"))
                    {
                        throw new Exception("LoginId Is Missing");
                    }

                    else if (!dt1.Columns.Contains("SessionId"))
                    {
                        throw new Exception("SessionId Missing");
                    }

                    else if (!dt1.Columns.Contains("EventId"))
                    {
                        throw new Exception("EventId Missing");
                    }

                    // EventId and LoginId stay strings until the procedure call converts them,
                    // where a non-numeric value throws a FormatException.
                    string LoginId = System.Convert.ToString(dt1.Rows[0]["LoginId"]);
                    string SessionId = System.Convert.ToString(dt1.Rows[0]["SessionId"]);
                    string EventId = System.Convert.ToString(dt1.Rows[0]["EventId"]);

                    // The three lookups below run only when the session matches.
                    if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                    {
                        // The event lookup takes both event id and login id, in that order, so it
                        // returns no rows unless the procedure matches the event to the caller.
                        DataSet EventList = SqlHelper.ExecuteDataset(connString, "SP_Event_View_By_EventID", new object[] { Convert.ToInt64(EventId), Convert.ToInt64(LoginId) });
                        DataTable dt = EventList.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            if (!dt.Columns.Contains("EventId"))
                            {
                                throw new Exception("EventId Missing");
                            }
                            else if (!dt.Columns.Contains("EventTitle"))
                            {
                                throw new Exception("EventTitle Missing");
                            }
                            else if (!dt.Columns.Contains("EventAddress"))
                            {
                                throw new Exception("EventAddress Missing");
                            }
                            else if (!dt.Columns.Contains("OrgName"))
                            {
                                throw new Exception("OrgName Missing");
                            }
                            else if (!dt.Columns.Contains("HandlerName"))
                            {
                                throw new Exception("HandlerName Missing");
                            }
                            else if (!dt.Columns.Contains("HandlerAddress"))
                            {
                                throw new Exception("HandlerAddress Missing");
                            }
                            else if (!dt.Columns.Contains("HandlerMobile1"))
                            {
                                throw new Exception("HandlerMobile1 Missing");
                            }
                            else if (!dt.Columns.Contains("EventDate"))
                            {
                                throw new Exception("EventDate Missing");
                            }
                            else if (!dt.Columns.Contains("OrgName"))
                            {
                                throw new Exception("Oraganization Name Missing");
                            }
                            // Each result row becomes one object holding only the whitelisted
                            // columns below; columns not named there are dropped.
                            foreach (DataRow dr in dt.Rows)
                            {
                                row = new Dictionary<string, object>();

                                // Values are copied as read from the database, with no HTML
                                // decoding, unlike the listing above; only EventDate is
                                // reformatted to dd/MM/yyyy.
                                foreach (DataColumn dc in EventList.Tables[0].Columns)
                                {
                                    if (Convert.ToString(dc.ColumnName) == "EventId")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventTitle")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventAddress")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventDate")
                                        row.Add(dc.ColumnName, Convert.ToString(Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                                    else if (Convert.ToString(dc.ColumnName) == "OrgName")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "HandlerName")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "HandlerAddress")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "HandlerMobile1")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "HandlerMobile2")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "HandlerEmail1")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "HandlerEmail2")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventType")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "NoOfMembers")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventCelebrateOrgName")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventCelebrateOrgAddress")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventCelebrateOrgMobile1")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventCelebrateOrgMobile2")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventCelebrateOrgEmail1")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventCelebrateOrgEmail2")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventDetails")
                                        row.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "CreateDateTime")
                                        row.Add(dc.ColumnName, dr[dc]);


                                }

                                rows.Add(row);
                            }

                            // Services are fetched by event id alone and only after the event
                            // lookup has returned rows for this login.
                            DataSet GetService = SqlHelper.ExecuteDataset(connString, "SP_Get_Service_By_EventId", new object[] { Convert.ToInt64(EventId) });
                            DataTable dt2 = GetService.Tables[0];
                            // Only the service columns must exist; a service result with no rows
                            // is allowed and gives an empty ServiceDetails array.
                            if (!dt2.Columns.Contains("ServiceID"))
                            {
                                throw new Exception("ServiceID Missing");
                            }
                            else if (!dt2.Columns.Contains("ServiceName"))
                            {
                                throw new Exception("ServiceName Missing");
                            }
                            else if (!dt2.Columns.Contains("ServiceNameGuj"))
                            {
                                throw new Exception("ServiceNameGuj Missing");
                            }
                            else if (!dt2.Columns.Contains("Status"))
                            {
                                throw new Exception("Status Missing");
                            }

                            // Each service row keeps only ServiceID, ServiceName, ServiceNameGuj
                            // and Status, in the result's column order.
                            foreach (DataRow dr in dt2.Rows)
                            {
                                serviceRow = new Dictionary<string, object>();

                                foreach (DataColumn dc in GetService.Tables[0].Columns)
                                {
                                    if (Convert.ToString(dc.ColumnName) == "ServiceID")
                                        serviceRow.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "ServiceName")
                                        serviceRow.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "ServiceNameGuj")
                                        serviceRow.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "Status")
                                        serviceRow.Add(dc.ColumnName, dr[dc]);

                                }

                                serviceRows.Add(serviceRow);
                            }

                            // Beneficiaries are also fetched by event id alone, after the
                            // services.
                            DataSet BeneficialList = SqlHelper.ExecuteDataset(connString, "Get_Benefical_By_EventId", new object[] { Convert.ToInt64(EventId) });
                            DataTable dt3 = BeneficialList.Tables[0];
                            // As with services, only the columns are required; zero beneficiary
                            // rows give an empty BeneficialDetails array.
                            if (!dt3.Columns.Contains("BeneficialId"))
                            {
                                throw new Exception("BeneficialId Missing");
                            }
                            else if (!dt3.Columns.Contains("BeneficialName"))
                            {
                                throw new Exception("BeneficialName Missing");
                            }
                            else if (!dt3.Columns.Contains("EventId"))
                            {
                                throw new Exception("Event Id Missing");
                            }
                            else if (!dt3.Columns.Contains("Status"))
                            {
                                throw new Exception("Status Missing");
                            }

                            // Each beneficiary row keeps only BeneficialId, BeneficialName,
                            // EventId and Status.
                            foreach (DataRow dr in dt3.Rows)
                            {
                                beneficialRow = new Dictionary<string, object>();

                                foreach (DataColumn dc in BeneficialList.Tables[0].Columns)
                                {
                                    if (Convert.ToString(dc.ColumnName) == "BeneficialId")
                                        beneficialRow.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "BeneficialName")
                                        beneficialRow.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "EventId")
                                        beneficialRow.Add(dc.ColumnName, dr[dc]);
                                    else if (Convert.ToString(dc.ColumnName) == "Status")
                                        beneficialRow.Add(dc.ColumnName, dr[dc]);

                                }

                                beneficialRows.Add(beneficialRow);
                            }

                            // The three lists go into a single object, so a client reads the event
                            // from responseData[0] and the lists from ServiceDetails and
                            // BeneficialDetails.
                            responsedata = new Dictionary<string, object>();
                            responsedata.Add("responseData", rows);
                            responsedata.Add("ServiceDetails", serviceRows);
                            responsedata.Add("BeneficialDetails", beneficialRows);
                            responsedata.Add("Status", "success");
                            responseDatalist.Add(responsedata);

                            json = jsSerializer.Serialize(responseDatalist);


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
                else
                {
                    // Reached when the request's first table has no rows.
                    throw new Exception("No Records Found.");
                }
            }

            catch (Exception ex)
            {
                // If the failure happens after event rows were built, those rows stay in the list
                // ahead of this error object.
                row = new Dictionary<string, object>();

                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rows.Add(row);

                json = jsSerializer.Serialize(rows);

            }

            return json.Replace(@"\u0026", "&");
        }
    }
}
