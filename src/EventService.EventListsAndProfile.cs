/*
 * Serves event lists and a member profile as JSON strings for the EventService contract. Each
 * method turns its JSON request into a DataSet through convertJsonStringToDataSet and reads the
 * first row of the first table. Except in GetEventByServiceId, the supplied SessionId must equal
 * what Helper.Generate_N_Validate_Session returns for the LoginId before any stored procedure runs
 * through SqlHelper with connString. Result rows are copied column by column into dictionaries,
 * wrapped with a success Status and serialized by JavaScriptSerializer. Exceptions, including the
 * validation errors thrown on purpose, are caught in the same method and returned as an error
 * Status carrying their message, so the caller gets JSON rather than an exception. Each call
 * builds its own collections and shares only connString and sApiDomainName with the rest of the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using gift2humanity;
using System.Reflection;
using Newtonsoft.Json;
using System.Web.Script.Serialization;

namespace wcfhumanity
{
    public partial class EventService : IEventService
    {
        /// <summary>
        /// Returns past events to an authenticated caller. The request's first table needs at least
        /// one row with LoginId and SessionId columns. SP_Event_PastEvent is run without
        /// parameters, and each row's EventId, EventTitle, EventDate and OrgName are returned. A
        /// success reply has the shape [{responseData: [...], Status: success}] and an error reply
        /// has the shape [{Status: error, StatusMsg: message}], so clients must check Status before
        /// they read responseData.
        /// </summary>
        public string GetPastEvent(string requestData)
        {
            // Assigned by either the success path or the catch block, then passed through the
            // ampersand unescape before it is returned.
            string json = "";
            // Holds one dictionary per event row on success. The catch block reuses the same list
            // to carry the error object, so both reply shapes are built from this list.
            List<Dictionary<string, object>> objListModuleData = new List<Dictionary<string, object>>();
            Dictionary<string, object> objModuleData;
            // Outer array of the success reply. It gets one element, the status object that wraps
            // the event list.
            List<Dictionary<string, object>> objRetrunStatus = new List<Dictionary<string, object>>();
            Dictionary<string, object> objstatusdetails;
            // JavaScriptSerializer writes each Dictionary<string, object> as a JSON object whose
            // keys become property names, and each List as a JSON array.
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                // A malformed request body throws here, and the catch block reports it as an error
                // reply with the parser's message.
                DataSet requestdataset = convertJsonStringToDataSet(requestData);
                // With no request rows there is no LoginId to check, so the method reports No
                // Records Found.
                if (requestdataset.Tables[0].Rows.Count > 0)
                {
                    //Access Variables Here---------------------------------
                    DataTable dtRecords;
                    dtRecords = requestdataset.Tables[0];


                    // Both columns must exist before Rows[0] is indexed by name. Without these
                    // checks the DataRow indexer would throw an ArgumentException with a less
                    // specific message.
                    if (!dtRecords.Columns.Contains("LoginId")) throw (new Exception("LoginId Is Missing"));
                    if (!dtRecords.Columns.Contains("SessionId")) throw (new Exception("SessionId Missing"));

                    // Only the first request row is read, and any extra rows are ignored.
                    // Convert.ToString turns a DBNull cell into an empty string instead of
                    // throwing.
                    String strUsername = Convert.ToString(dtRecords.Rows[0]["LoginId"]);
                    String strSessionId = Convert.ToString(dtRecords.Rows[0]["SessionId"]);

                    // The session passes only when the supplied SessionId equals, by ordinal
                    // case-sensitive comparison, the string Helper.Generate_N_Validate_Session
                    // returns for this LoginId. Any mismatch leads to SessionId Is Invalid.
                    if (strSessionId.ToString() == Helper.Generate_N_Validate_Session(strUsername))
                    {

                        DataSet dsEvent;
                        // The procedure gets no parameters, so the caller's identity does not
                        // narrow the list. Every authenticated caller receives the same rows.
                        dsEvent = SqlHelper.ExecuteDataset(connString, System.Data.CommandType.StoredProcedure, "SP_Event_PastEvent");
                        // Tables[0] is the first result set returned by the procedure.
                        DataTable dt = dsEvent.Tables[0];
                        // An empty result produces an error reply, not a success reply with an
                        // empty responseData array.
                        if (dt.Rows.Count > 0)
                        {
                            //--------------------------Check Error Column----------------------                        
                            if (!dt.Columns.Contains("EventId"))
                            {
                                // The columns are checked only once rows exist. Each check names
                                // the column that is missing, so a changed procedure shows up as a
                                // clear StatusMsg instead of a partly built reply.
                                throw (new Exception("EventId Missing"));
                            }
                            if (!dt.Columns.Contains("EventTitle"))
                            {
                                throw (new Exception("EventTitle Missing"));
                            }
                            if (!dt.Columns.Contains("EventDate"))
                            {
                                throw (new Exception("EventDate Missing"));
                            }
                            if (!dt.Columns.Contains("OrgName"))
                            {
                                // The message text is Oraganization Name Missing, not the column
                                // name OrgName, so clients that match on StatusMsg must use this
                                // exact wording.
                                throw (new Exception("Oraganization Name Missing"));
                            }
                            //------------------------------------------------------------------------
                            foreach (DataRow dr in dt.Rows)
                            {
                                // A fresh dictionary for each row. Only the columns named below
                                // are copied, so any extra column the procedure returns never
                                // reaches the client.
                                objModuleData = new Dictionary<string, object>();
                                // This walks the columns of the same table as dt, in result-set
                                // order. Keys keep the column's own name, and a DataTable cannot
                                // hold two columns with the same name, so Add never meets a
                                // duplicate key.
                                foreach (System.Data.DataColumn col in dsEvent.Tables[0].Columns)
                                {
                                    // EventId keeps its database type, and the serializer writes
                                    // numbers as JSON numbers. EventTitle and OrgName are
                                    // HTML-decoded, so Food &amp; Clothes becomes Food & Clothes.
                                    // EventDate goes through Convert.ToDateTime, which throws for
                                    // DBNull or unparsable text. It is then formatted day first:
                                    // day 5 of month 3 gives 05/03/ followed by the four-digit
                                    // year, and the / is written as the current culture's date
                                    // separator.
                                    if (Convert.ToString(col.ColumnName) == "EventId") objModuleData.Add(col.ColumnName, dr[col]);
                                    else if (Convert.ToString(col.ColumnName) == "EventTitle") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                                    else if (Convert.ToString(col.ColumnName) == "EventDate") objModuleData.Add(col.ColumnName, Convert.ToString(Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                                    else if (Convert.ToString(col.ColumnName) == "OrgName") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                                }
                                // Rows are appended in the order the procedure returned them, so
                                // clients see the database ordering.
                                objListModuleData.Add(objModuleData);
                            }
                            // The event list is nested under responseData next to Status, not
                            // merged into the outer array.
                            objstatusdetails = new Dictionary<string, object>();
                            objstatusdetails.Add("responseData", objListModuleData);
                            objstatusdetails.Add("Status", "success");
                            objRetrunStatus.Add(objstatusdetails);

                            // Serializes the one-element outer array. Its single object holds the
                            // list and the flag.
                            json = ser.Serialize(objRetrunStatus);
                        }
                        else
                        {
                            // The same No Records Found. text is used for an empty request and for
                            // an empty result, so StatusMsg alone does not tell the two cases
                            // apart.
                            throw (new Exception("No Records Found."));
                        }
                    }
                    else
                    {
                        // Reached when the SessionId does not match the value returned for the
                        // LoginId. No database query has run at this point.
                        throw (new Exception("SessionId Is Invalid."));
                    }
                }
                else
                {
                    throw (new Exception("No Records Found."));
                }
            }
            catch (Exception ex)
            {
                // Every exception thrown above arrives here, and its Message becomes StatusMsg.
                // The error object goes into the same list that holds event rows.
                objModuleData = new Dictionary<string, object>();
                objModuleData.Add("Status", "error");
                objModuleData.Add("StatusMsg", ex.Message.ToString());
                objListModuleData.Add(objModuleData);

                // The error reply is an array containing the error object, without the
                // responseData wrapper used on success.
                json = ser.Serialize(objListModuleData);
            }

            return json.Replace(@"\u0026", "&");
        }

        /// <summary>
        /// Mirrors GetPastEvent, with SP_Event_UpCommingEvent as the source. The required request
        /// columns, the session rule, the four copied columns and both reply shapes are the same,
        /// so a change to one method usually needs the same change in the other.
        /// </summary>
        public string GetUpCommingEvent(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> objListModuleData = new List<Dictionary<string, object>>();
            Dictionary<string, object> objModuleData;
            List<Dictionary<string, object>> objRetrunStatus = new List<Dictionary<string, object>>();
            Dictionary<string, object> objstatusdetails;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                // The request is parsed inside the try block, so a body that cannot be parsed
                // becomes an error reply rather than a service fault.
                DataSet requestdataset = convertJsonStringToDataSet(requestData);
                if (requestdataset.Tables[0].Rows.Count > 0)
                {
                    //Access Variables Here---------------------------------
                    DataTable dtRecords;
                    dtRecords = requestdataset.Tables[0];


                    // Checking the column names first lets the reply name the missing field
                    // instead of surfacing the DataRow indexer's ArgumentException.
                    if (!dtRecords.Columns.Contains("LoginId")) throw (new Exception("LoginId Is Missing"));
                    if (!dtRecords.Columns.Contains("SessionId")) throw (new Exception("SessionId Missing"));

                    // The values come from the first request row only. A DBNull LoginId or
                    // SessionId becomes an empty string here.
                    String strUsername = Convert.ToString(dtRecords.Rows[0]["LoginId"]);
                    String strSessionId = Convert.ToString(dtRecords.Rows[0]["SessionId"]);

                    // Same comparison as the other list methods: exact, case-sensitive string
                    // equality against the helper's result for this LoginId.
                    if (strSessionId.ToString() == Helper.Generate_N_Validate_Session(strUsername))
                    {
                        DataSet dsEvent;
                        // No parameter is sent, so the same upcoming list is returned to every
                        // caller whose session passes.
                        dsEvent = SqlHelper.ExecuteDataset(connString, System.Data.CommandType.StoredProcedure, "SP_Event_UpCommingEvent");
                        DataTable dt = dsEvent.Tables[0];
                        // An empty result set is turned into the No Records Found. error reply.
                        if (dt.Rows.Count > 0)
                        {
                            //--------------------------Check Error Column----------------------                        
                            if (!dt.Columns.Contains("EventId"))
                            {
                                throw (new Exception("EventId Missing"));
                            }
                            if (!dt.Columns.Contains("EventTitle"))
                            {
                                throw (new Exception("EventTitle Missing"));
                            }
                            if (!dt.Columns.Contains("EventDate"))
                            {
                                throw (new Exception("EventDate Missing"));
                            }
                            if (!dt.Columns.Contains("OrgName"))
                            {
                                // The misspelled message text is part of the reply contract, the
                                // same as in the other event methods.
                                throw (new Exception("Oraganization Name Missing"));
                            }
                            //------------------------------------------------------------------------
                            foreach (DataRow dr in dt.Rows)
                            {
                                objModuleData = new Dictionary<string, object>();
                                foreach (System.Data.DataColumn col in dsEvent.Tables[0].Columns)
                                {
                                    // Same conversions as in GetPastEvent. HtmlDecode turns
                                    // Children&#39;s Day into Children's Day, and EventDate
                                    // becomes a day/month/year string without any time part.
                                    if (Convert.ToString(col.ColumnName) == "EventId") objModuleData.Add(col.ColumnName, dr[col]);
                                    else if (Convert.ToString(col.ColumnName) == "EventTitle") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                                    else if (Convert.ToString(col.ColumnName) == "EventDate") objModuleData.Add(col.ColumnName, Convert.ToString(Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                                    else if (Convert.ToString(col.ColumnName) == "OrgName") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                                }
                                objListModuleData.Add(objModuleData);
                            }
                            objstatusdetails = new Dictionary<string, object>();
                            objstatusdetails.Add("responseData", objListModuleData);
                            objstatusdetails.Add("Status", "success");
                            objRetrunStatus.Add(objstatusdetails);

                            // Success reply, with the row list nested under responseData.
                            json = ser.Serialize(objRetrunStatus);
                        }
                        else
                        {
                            // Thrown when the procedure returns no rows.
                            throw (new Exception("No Records Found."));
                        }
                    }
                    else
                    {
                        // Thrown when the session check fails, before any query runs.
                        throw (new Exception("SessionId Is Invalid."));
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch block turns the exception message into the StatusMsg of a single error
                // object.
                objModuleData = new Dictionary<string, object>();
                objModuleData.Add("Status", "error");
                objModuleData.Add("StatusMsg", ex.Message.ToString());
                objListModuleData.Add(objModuleData);

                json = ser.Serialize(objListModuleData);
            }

            return json.Replace(@"\u0026", "&");
        }

        /// <summary>
        /// Returns the events of one service id. The id is read by position from the request, and
        /// only the result columns are checked. Unlike the other list methods, it copies EventTitle
        /// and OrgName as stored, without HTML decoding, and also passes EventAddress through.
        /// </summary>
        public string GetEventByServiceId(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> objListModuleData = new List<Dictionary<string, object>>();
            Dictionary<string, object> objModuleData;
            List<Dictionary<string, object>> objRetrunStatus = new List<Dictionary<string, object>>();
            Dictionary<string, object> objstatusdetails;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                // The request is parsed the same way as in the other methods, and parse failures
                // become an error reply.
                DataSet requestdataset = convertJsonStringToDataSet(requestData);
                DataTable dtRecords;
                dtRecords = requestdataset.Tables[0];
                // The service id is taken by position, ItemArray[0], so the request's first
                // property must carry it whatever its name. With no request rows, Rows[0] throws
                // and the catch block reports the framework's message.
                String strServiceId = dtRecords.Rows[0].ItemArray[0].ToString();

                DataSet dsEvent;
                // Convert.ToInt64 throws FormatException for empty or non-numeric text such as
                // 12a, which ends in the error reply. The text 42 is sent as the 64-bit value 42
                // to SP_Event_View_By_ServiceId through the SqlHelper overload that takes
                // parameter values.
                dsEvent = SqlHelper.ExecuteDataset(connString, "SP_Event_View_By_ServiceId", Convert.ToInt64(strServiceId));
                DataTable dt = dsEvent.Tables[0];
                // Zero matching events gives No Records Found. rather than an empty list.
                if (dt.Rows.Count > 0)
                {
                    //--------------------------Check Error Column----------------------                        
                    if (!dt.Columns.Contains("EventId"))
                    {
                        // The four required columns are checked once per call, before any row is
                        // copied.
                        throw (new Exception("EventId Missing"));
                    }
                    if (!dt.Columns.Contains("EventTitle"))
                    {
                        throw (new Exception("EventTitle Missing"));
                    }
                    if (!dt.Columns.Contains("EventDate"))
                    {
                        throw (new Exception("EventDate Missing"));
                    }
                    if (!dt.Columns.Contains("OrgName"))
                    {
                        // Keeps the same misspelled message text as the other event methods.
                        throw (new Exception("Oraganization Name Missing"));
                    }
                    //------------------------------------------------------------------------
                    foreach (DataRow dr in dt.Rows)
                    {
                        objModuleData = new Dictionary<string, object>();
                        foreach (System.Data.DataColumn col in dsEvent.Tables[0].Columns)
                        {
                            // Values are copied raw here, so encoded entities such as &amp; reach
                            // the client unchanged. EventAddress is not among the required
                            // columns, so its key appears only when the procedure returns that
                            // column. EventDate still uses the day/month/year format and throws on
                            // DBNull.
                            if (Convert.ToString(col.ColumnName) == "EventId") objModuleData.Add(col.ColumnName, dr[col]);
                            else if (Convert.ToString(col.ColumnName) == "EventTitle") objModuleData.Add(col.ColumnName, dr[col]);
                            else if (Convert.ToString(col.ColumnName) == "EventAddress") objModuleData.Add(col.ColumnName, dr[col]);
                            else if (Convert.ToString(col.ColumnName) == "EventDate") objModuleData.Add(col.ColumnName, Convert.ToString(Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                            else if (Convert.ToString(col.ColumnName) == "OrgName") objModuleData.Add(col.ColumnName, dr[col]);
                        }
                        // One dictionary per event, in result order.
                        objListModuleData.Add(objModuleData);
                    }
                    objstatusdetails = new Dictionary<string, object>();
                    objstatusdetails.Add("responseData", objListModuleData);
                    objstatusdetails.Add("Status", "success");
                    objRetrunStatus.Add(objstatusdetails);

                    // Success reply, in the same outer-array shape as the other list methods.
                    json = ser.Serialize(objRetrunStatus);
                }
                else
                {
                    // No events for this id.
                    throw (new Exception("No Records Found."));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad id, is reported through StatusMsg.
                objModuleData = new Dictionary<string, object>();
                objModuleData.Add("Status", "error");
                objModuleData.Add("StatusMsg", ex.Message.ToString());
                objListModuleData.Add(objModuleData);

                // Error reply, containing the error object.
                json = ser.Serialize(objListModuleData);
            }
            return json.Replace(@"\u0026", "&");
        }

        /// <summary>
        /// Returns past events for one service. The request needs LoginId, SessionId and ServiceId,
        /// the session is validated, and then Service_Wise_PastEvent runs with the id. Column
        /// copying, HTML decoding, date formatting and both reply shapes match GetPastEvent.
        /// </summary>
        public string GetPastEventByServiceId(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> objListModuleData = new List<Dictionary<string, object>>();
            Dictionary<string, object> objModuleData;
            List<Dictionary<string, object>> objRetrunStatus = new List<Dictionary<string, object>>();
            Dictionary<string, object> objstatusdetails;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                // There is no request row-count check in this method. A table that has the columns
                // but no rows makes Rows[0] throw below, and the catch block reports that
                // exception.
                DataSet requestdataset = convertJsonStringToDataSet(requestData);
                DataTable dtRecords;
                dtRecords = requestdataset.Tables[0];

                if (!dtRecords.Columns.Contains("LoginId")) throw (new Exception("LoginId Is Missing"));
                if (!dtRecords.Columns.Contains("SessionId")) throw (new Exception("SessionId Missing"));
                // ServiceId is required by name here, unlike GetEventByServiceId, which reads the
                // id by position.
                if (!dtRecords.Columns.Contains("ServiceId")) throw (new Exception("ServiceId Missing"));

                // The id is only read as text at this point. It is converted after the session
                // check, so a non-numeric id sent with a bad session is reported as SessionId Is
                // Invalid.
                String strServiceId = Convert.ToString(dtRecords.Rows[0]["ServiceId"]);

                String strUsername = Convert.ToString(dtRecords.Rows[0]["LoginId"]);
                String strSessionId = Convert.ToString(dtRecords.Rows[0]["SessionId"]);

                // The session must match before the service id is converted or any query runs.
                if (strSessionId.ToString() == Helper.Generate_N_Validate_Session(strUsername))
                {
                    DataSet dsEvent;
                    // Convert.ToInt64 throws FormatException for empty or non-numeric ServiceId
                    // text, which becomes the error reply's StatusMsg.
                    dsEvent = SqlHelper.ExecuteDataset(connString, "Service_Wise_PastEvent", Convert.ToInt64(strServiceId));
                    DataTable dt = dsEvent.Tables[0];
                    // A service with no past events gives No Records Found.
                    if (dt.Rows.Count > 0)
                    {
                        //--------------------------Check Error Column----------------------                        
                        if (!dt.Columns.Contains("EventId"))
                        {
                            throw (new Exception("EventId Missing"));
                        }
                        if (!dt.Columns.Contains("EventTitle"))
                        {
                            throw (new Exception("EventTitle Missing"));
                        }
                        if (!dt.Columns.Contains("EventDate"))
                        {
                            throw (new Exception("EventDate Missing"));
                        }
                        if (!dt.Columns.Contains("OrgName"))
                        {
                            // The misspelled organization message matches the other event methods,
                            // so clients can handle all of them the same way.
                            throw (new Exception("Oraganization Name Missing"));
                        }
                        //------------------------------------------------------------------------
                        foreach (DataRow dr in dt.Rows)
                        {
                            objModuleData = new Dictionary<string, object>();
                            foreach (System.Data.DataColumn col in dsEvent.Tables[0].Columns)
                            {
                                // EventTitle and OrgName are HTML-decoded. EventDate is parsed and
                                // re-formatted with the day first. EventId is passed through
                                // unchanged.
                                if (Convert.ToString(col.ColumnName) == "EventId") objModuleData.Add(col.ColumnName, dr[col]);
                                else if (Convert.ToString(col.ColumnName) == "EventTitle") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                                else if (Convert.ToString(col.ColumnName) == "EventDate") objModuleData.Add(col.ColumnName, Convert.ToString(Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                                else if (Convert.ToString(col.ColumnName) == "OrgName") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                            }
                            objListModuleData.Add(objModuleData);
                        }
                        objstatusdetails = new Dictionary<string, object>();
                        objstatusdetails.Add("responseData", objListModuleData);
                        objstatusdetails.Add("Status", "success");
                        objRetrunStatus.Add(objstatusdetails);

                        // Success reply, with the events nested under responseData.
                        json = ser.Serialize(objRetrunStatus);
                    }
                    else
                    {
                        // Thrown when the procedure returns no rows for this service.
                        throw (new Exception("No Records Found."));
                    }
                }
                else
                {
                    // Thrown when the session check fails. The service id has not been converted
                    // at this point.
                    throw (new Exception("SessionId Is Invalid."));
                }
            }
            catch (Exception ex)
            {
                // Collects the message of any exception above into the error object.
                objModuleData = new Dictionary<string, object>();
                objModuleData.Add("Status", "error");
                objModuleData.Add("StatusMsg", ex.Message.ToString());
                objListModuleData.Add(objModuleData);

                json = ser.Serialize(objListModuleData);
            }
            return json.Replace(@"\u0026", "&");
        }

        /// <summary>
        /// Upcoming counterpart of GetPastEventByServiceId: same three required request columns and
        /// session check, with Service_Wise_UpCommingEvent as the source. The copied columns and
        /// reply shapes are the same.
        /// </summary>
        public string GetUpCommingEventByServiceId(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> objListModuleData = new List<Dictionary<string, object>>();
            Dictionary<string, object> objModuleData;
            List<Dictionary<string, object>> objRetrunStatus = new List<Dictionary<string, object>>();
            Dictionary<string, object> objstatusdetails;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                // The request is parsed inside the try block, so parse failures return an error
                // reply.
                DataSet requestdataset = convertJsonStringToDataSet(requestData);
                DataTable dtRecords;
                dtRecords = requestdataset.Tables[0];

                if (!dtRecords.Columns.Contains("LoginId")) throw (new Exception("LoginId Is Missing"));
                if (!dtRecords.Columns.Contains("SessionId")) throw (new Exception("SessionId Missing"));
                // All three columns are checked before any of them is read by name.
                if (!dtRecords.Columns.Contains("ServiceId")) throw (new Exception("ServiceId Missing"));


                // The three values come from the first request row. DBNull cells become empty
                // strings, and an empty ServiceId later fails Convert.ToInt64 if the session
                // passes.
                String strServiceId = Convert.ToString(dtRecords.Rows[0]["ServiceId"]);
                String strUsername = Convert.ToString(dtRecords.Rows[0]["LoginId"]);
                String strSessionId = Convert.ToString(dtRecords.Rows[0]["SessionId"]);

                // Exact string match between the supplied SessionId and the helper's result for
                // this LoginId.
                if (strSessionId.ToString() == Helper.Generate_N_Validate_Session(strUsername))
                {


                    DataSet dsEvent;
                    // The id is converted only after the session check, so conversion errors are
                    // reported only for callers whose session passed.
                    dsEvent = SqlHelper.ExecuteDataset(connString, "Service_Wise_UpCommingEvent", Convert.ToInt64(strServiceId));
                    DataTable dt = dsEvent.Tables[0];

                    // No upcoming events for the service leads to the No Records Found. reply.
                    if (dt.Rows.Count > 0)
                    {
                        //--------------------------Check Error Column----------------------                        
                        if (!dt.Columns.Contains("EventId"))
                        {
                            throw (new Exception("EventId Missing"));
                        }
                        if (!dt.Columns.Contains("EventTitle"))
                        {
                            throw (new Exception("EventTitle Missing"));
                        }
                        if (!dt.Columns.Contains("EventDate"))
                        {
                            throw (new Exception("EventDate Missing"));
                        }
                        if (!dt.Columns.Contains("OrgName"))
                        {
                            // Same misspelled message text as the other event methods.
                            throw (new Exception("Oraganization Name Missing"));
                        }
                        //------------------------------------------------------------------------
                        foreach (DataRow dr in dt.Rows)
                        {
                            objModuleData = new Dictionary<string, object>();
                            foreach (System.Data.DataColumn col in dsEvent.Tables[0].Columns)
                            {
                                // Same per-column conversions as the other authenticated list
                                // methods. An unparsable EventDate aborts the reply with
                                // Convert.ToDateTime's message.
                                if (Convert.ToString(col.ColumnName) == "EventId") objModuleData.Add(col.ColumnName, dr[col]);
                                else if (Convert.ToString(col.ColumnName) == "EventTitle") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                                else if (Convert.ToString(col.ColumnName) == "EventDate") objModuleData.Add(col.ColumnName, Convert.ToString(Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy")).Replace(" 12:00:00 AM", ""));
                                else if (Convert.ToString(col.ColumnName) == "OrgName") objModuleData.Add(col.ColumnName, System.Net.WebUtility.HtmlDecode(dr[col].ToString()));
                            }
                            objListModuleData.Add(objModuleData);
                        }
                        objstatusdetails = new Dictionary<string, object>();
                        objstatusdetails.Add("responseData", objListModuleData);
                        objstatusdetails.Add("Status", "success");
                        objRetrunStatus.Add(objstatusdetails);

                        // Success reply, using the one-element outer array.
                        json = ser.Serialize(objRetrunStatus);
                    }
                    else
                    {
                        // Thrown when the procedure returns no rows.
                        throw (new Exception("No Records Found."));
                    }
                }
                else
                {
                    // Thrown when the session check fails.
                    throw (new Exception("SessionId Is Invalid."));
                }
            }
            catch (Exception ex)
            {
                // The exception message becomes StatusMsg.
                objModuleData = new Dictionary<string, object>();
                objModuleData.Add("Status", "error");
                objModuleData.Add("StatusMsg", ex.Message.ToString());
                objListModuleData.Add(objModuleData);

                json = ser.Serialize(objListModuleData);
            }
            // Restores literal ampersands before the text is returned.
            return json.Replace(@"\u0026", "&");
        }
        /// <summary>
        /// Builds a profile reply for the caller. After the session check, it looks up the login
        /// row by MobileNo and requires that row's LoginId to equal the request's LoginId. It then
        /// runs four procedures keyed from that row. Their rows are returned under responseData,
        /// ServiceDetails, ReferenceDetails and FamilyDetails, alongside Status in a single object.
        /// </summary>
        public string GetProfileInfo(string requestData)
        {
            string json = "";
            List<Dictionary<string, object>> objListModuleData = new List<Dictionary<string, object>>();
            // Each section has its own list, and a section with no rows serializes as an empty
            // array.
            List<Dictionary<string, object>> servicedetails = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> ReferenceDetails = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> FamilyDetails = new List<Dictionary<string, object>>();
            Dictionary<string, object> objModuleData;
            Dictionary<string, object> servicemoduledata;
            Dictionary<string, object> Referencemoduledata;
            Dictionary<string, object> Familymoduledata;
            List<Dictionary<string, object>> objRetrunStatus = new List<Dictionary<string, object>>();
            Dictionary<string, object> objstatusdetails;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                // Request parsing happens inside the try block, so a malformed body becomes an
                // error reply.
                DataSet requestdataset = convertJsonStringToDataSet(requestData);
                if (requestdataset.Tables[0].Rows.Count > 0)
                {
                    //Access Variables Here---------------------------------
                    DataTable dtRecords;
                    dtRecords = requestdataset.Tables[0];


                    if (!dtRecords.Columns.Contains("LoginId")) throw (new Exception("LoginId Is Missing"));
                    if (!dtRecords.Columns.Contains("SessionId")) throw (new Exception("SessionId Missing"));
                    // MobileNo is required in addition to the session fields. It selects which
                    // login row the profile is built from.
                    if (!dtRecords.Columns.Contains("MobileNo")) throw (new Exception("MobileNo Missing"));

                    String strUsername = Convert.ToString(dtRecords.Rows[0]["LoginId"]);
                    String strSessionId = Convert.ToString(dtRecords.Rows[0]["SessionId"]);

                    // A DBNull MobileNo becomes an empty string and is sent to the lookup as is.
                    String strMobileNo = Convert.ToString(dtRecords.Rows[0]["MobileNo"]);

                    if (strSessionId.ToString() == Helper.Generate_N_Validate_Session(strUsername))
                    {
                        DataSet dsDt;
                        // Looks up the login by mobile number. Only the first row found is used
                        // for everything that follows.
                        dsDt = SqlHelper.ExecuteDataset(connString, "SP_Get_LoginInfo_By_MobileNo", strMobileNo);
                        DataTable dt = dsDt.Tables[0];
                        // No login row for the number gives No Records Found.
                        if (dt.Rows.Count > 0)
                        {
                            // The first row's LoginId, as a string, must equal the request's
                            // LoginId exactly. Otherwise the reply reuses the SessionId Is
                            // Invalid. message, so a MobileNo registered to a different LoginId
                            // yields no profile.
                            if (Convert.ToString(dt.Rows[0]["LoginId"]) != strUsername) throw (new Exception("SessionId Is Invalid."));
                            if (dt.Columns.Contains("LoginId"))
                            {
                                // The second column of the login row, by position, is passed as
                                // the registration id. Convert.ToUInt64 throws on DBNull or on a
                                // negative value, which ends in the error reply. If the
                                // procedure's columns are reordered, a different value is sent.
                                DataSet dsProfile = SqlHelper.ExecuteDataset(connString, "Get_User_Info_By_registrationId", Convert.ToUInt64(dt.Rows[0].ItemArray[1]));
                                // Each profile row becomes one dictionary in responseData.
                                foreach (DataRow dr in dsProfile.Tables[0].Rows)
                                {
                                    objModuleData = new Dictionary<string, object>();
                                    foreach (System.Data.DataColumn col in dsProfile.Tables[0].Columns)
                                    {
                                        // RegistartionId is matched with this exact spelling, and
                                        // any column not listed is dropped. Every other listed
                                        // field is copied as stored. ProfileImage is made into a
                                        // URL by prefixing sApiDomainName and profile-images/, so
                                        // a stored a.jpg becomes sApiDomainName followed by
                                        // profile-images/a.jpg. An empty or DBNull value still
                                        // yields the bare folder path.
                                        if (Convert.ToString(col.ColumnName) == "RegistartionId") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "OrgName") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "OrgAddress1") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "OrgAddress2") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "OrgEstDate") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ContactPersonName") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Address1") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Address2") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "State") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "City") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Pincode") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "EmailId1") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "EmailId2") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ContactNO1") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ContactNO2") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "DateOfBirth") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Qualification") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Gender") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Age") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ServiceTypeId") objModuleData.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ProfileImage") objModuleData.Add(col.ColumnName, sApiDomainName + "profile-images/" + Convert.ToString(dr[col]));
                                    }
                                    // Profile dictionaries are appended in result order.
                                    objListModuleData.Add(objModuleData);
                                }
                            }
                            if (dt.Columns.Contains("LoginId"))
                            {
                                // The first column of the login row is passed as the key for the
                                // service lookup, while the profile above used the second column.
                                // The reference and family lookups below use this same
                                // first-column value.
                                DataSet dsprofileservice = SqlHelper.ExecuteDataset(connString, "SP_Get_Service_By_LoginId", Convert.ToUInt64(dt.Rows[0].ItemArray[0]));
                                foreach (DataRow dr in dsprofileservice.Tables[0].Rows)
                                {
                                    servicemoduledata = new Dictionary<string, object>();
                                    foreach (System.Data.DataColumn col in dsprofileservice.Tables[0].Columns)
                                    {
                                        // The Status copied here belongs to each ServiceDetails
                                        // entry. It is separate from the reply's top-level Status.
                                        if (Convert.ToString(col.ColumnName) == "ServiceID") servicemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ServiceName") servicemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ServiceNameGuj") servicemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Status") servicemoduledata.Add(col.ColumnName, dr[col]);
                                    }
                                    servicedetails.Add(servicemoduledata);
                                }

                                // Reference details are keyed by the same first-column value from
                                // the login row.
                                DataSet dsReferenceservice = SqlHelper.ExecuteDataset(connString, "SP_User_ReferenceDetails_Get", Convert.ToUInt64(dt.Rows[0].ItemArray[0]));
                                foreach (DataRow dr in dsReferenceservice.Tables[0].Rows)
                                {
                                    Referencemoduledata = new Dictionary<string, object>();
                                    foreach (System.Data.DataColumn col in dsReferenceservice.Tables[0].Columns)
                                    {
                                        // The column names must match exactly as spelled,
                                        // EmergencyConatactPerson included. A column with any
                                        // other name is dropped.
                                        if (Convert.ToString(col.ColumnName) == "ReferenceByName") Referencemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ReferenceByAddress") Referencemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "ReferenceByContactNo") Referencemoduledata.Add(col.ColumnName, dr[col]);

                                        else if (Convert.ToString(col.ColumnName) == "EmergencyConatactPerson") Referencemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "EmergencyContactNo") Referencemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "EmergencyAddress") Referencemoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "EmergencyRelationship") Referencemoduledata.Add(col.ColumnName, dr[col]);
                                    }
                                    ReferenceDetails.Add(Referencemoduledata);
                                }

                                // Family details use the same key as the services and references.
                                DataSet dsFamilyService = SqlHelper.ExecuteDataset(connString, "SP_User_FamilyDetails_Get", Convert.ToUInt64(dt.Rows[0].ItemArray[0]));
                                foreach (DataRow dr in dsFamilyService.Tables[0].Rows)
                                {
                                    Familymoduledata = new Dictionary<string, object>();
                                    foreach (System.Data.DataColumn col in dsFamilyService.Tables[0].Columns)
                                    {
                                        // Only the member name and relationship are copied from
                                        // each family row.
                                        if (Convert.ToString(col.ColumnName) == "FamilyMemName") Familymoduledata.Add(col.ColumnName, dr[col]);
                                        else if (Convert.ToString(col.ColumnName) == "Relationship") Familymoduledata.Add(col.ColumnName, dr[col]);
                                    }
                                    FamilyDetails.Add(Familymoduledata);
                                }


                            }
                            // The four lists sit side by side in one status object. A section
                            // whose procedure returned no rows still appears, as an empty array.
                            objstatusdetails = new Dictionary<string, object>();
                            objstatusdetails.Add("responseData", objListModuleData);
                            objstatusdetails.Add("ServiceDetails", servicedetails);
                            objstatusdetails.Add("ReferenceDetails", ReferenceDetails);
                            objstatusdetails.Add("FamilyDetails", FamilyDetails);
                            objstatusdetails.Add("Status", "success");
                            objRetrunStatus.Add(objstatusdetails);

                            // Serializes the one-element outer array that holds the combined
                            // profile.
                            json = ser.Serialize(objRetrunStatus);
                        }
                        else
                        {
                            // Thrown when no login row exists for the mobile number.
                            throw (new Exception("No Records Found."));
                        }
                    }
                    else
                    {
                        // Thrown when the session check fails, before any profile lookup.
                        throw (new Exception("SessionId Is Invalid."));
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing removes any profile rows added before the failure, so the error reply
                // holds only the error object. The service, reference and family lists are not
                // serialized on this path.
                objListModuleData.Clear();
                objModuleData = new Dictionary<string, object>();
                objModuleData.Add("Status", "error");
                objModuleData.Add("StatusMsg", ex.Message.ToString());
                objListModuleData.Add(objModuleData);

                json = ser.Serialize(objListModuleData);
            }
            return json.Replace(@"\u0026", "&");
        }
    }
}
