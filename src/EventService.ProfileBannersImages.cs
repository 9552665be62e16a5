/*
 * Handles service calls that each take a JSON request string, turn it into a DataSet with
 * convertJsonStringToDataSet and answer with a JSON string built by JavaScriptSerializer. Most
 * calls read their fields from row 0 of the first table. Most calls then go on only when the
 * supplied SessionId equals what Helper.Generate_N_Validate_Session returns for the supplied
 * LoginId, and then call stored procedures through SqlHelper with the shared connString. Profile
 * and event images arrive as base64 text and are written as .jpg files under the application root
 * before their file names are stored. The read calls turn stored file names into URLs with the
 * sDomainName or sApiDomainName prefix. Each call catches any exception and replies with a
 * one-element list whose Status is "error" and whose StatusMsg is the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.IO;
using Newtonsoft.Json;

namespace wcfhumanity
{
    public partial class EventService : IEventService
    {
        /// <summary>
        /// Updates a registration's profile in four steps: it checks the session, saves an optional
        /// base64 profile image to disk, runs SP_Update_Profile and SP_Update_Profile_2, and, if
        /// the request holds a second table, replaces the user's service list. Any exception along
        /// the way stops the remaining steps, and the caller gets the error reply instead of a
        /// thrown fault.
        /// </summary>
        public string UpdateProfileInfo(string requestData)
        {
            string returnData = "";

            // Holds the single reply object. On success the output is
            // [{"Status":"Success","StatusMsg":"Success"}], and on failure it is the same shape
            // with "error" and the exception text.
            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                // The first table carries the request fields, and only its row 0 is read, so any
                // extra rows are ignored. An empty first table leads to the "Profile Not update."
                // error.
                DataSet result = convertJsonStringToDataSet(requestData);
                if (result.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPost = result.Tables[0];


                    #region Set throw()
                    // These checks confirm only that each key exists. A key sent with a null value
                    // passes, and Convert.ToString then turns the DBNull into an empty string.
                    // When several keys are absent, the first one in this order is the one
                    // reported.
                    if (!dtPost.Columns.Contains("RegistartionId")) { throw new Exception("RegistartionId ID Missing"); }
                    if (!dtPost.Columns.Contains("OrgName")) { throw new Exception("Organization Name  Missing"); }
                    if (!dtPost.Columns.Contains("OrgAddress1")) { throw new Exception("Organization Address1 Missing"); }
                    if (!dtPost.Columns.Contains("OrgAddress2")) { throw new Exception("Organization Address2 Missing"); }
                    if (!dtPost.Columns.Contains("OrgEstDate")) { throw new Exception("Organization Establishment Date Missing"); }

                    if (!dtPost.Columns.Contains("ContactPersonName")) { throw new Exception("ContactPersonName Name Missing"); }

                    if (!dtPost.Columns.Contains("Address1")) { throw new Exception("Address1 is Missing"); }
                    if (!dtPost.Columns.Contains("Address2")) { throw new Exception("Address2 is Missing"); }
                    if (!dtPost.Columns.Contains("State")) { throw new Exception("State is Missing"); }
                    if (!dtPost.Columns.Contains("City")) { throw new Exception("City is Missing"); }
                    if (!dtPost.Columns.Contains("Pincode")) { throw new Exception("Pincode is Missing"); }
                    if (!dtPost.Columns.Contains("EmailId1")) { throw new Exception("EmailId1 is Missing"); }
                    if (!dtPost.Columns.Contains("EmailId2")) { throw new Exception("EmailId2 is Missing"); }
                    if (!dtPost.Columns.Contains("ContactNO1")) { throw new Exception("ContactNO1 is Missing"); }
                    if (!dtPost.Columns.Contains("ContactNO2")) { throw new Exception("ContactNO2 is Missing"); }
                    if (!dtPost.Columns.Contains("DateOfBirth")) { throw new Exception("DateOfBirth is Missing"); }
                    if (!dtPost.Columns.Contains("Qualification")) { throw new Exception("Qualification is Missing"); }
                    if (!dtPost.Columns.Contains("Gender")) { throw new Exception("Gender is Missing"); }
                    if (!dtPost.Columns.Contains("Age")) { throw new Exception("Age is Missing"); }
                   

                    if (!dtPost.Columns.Contains("ServiceTypeId")) { throw new Exception("ServiceTypeId is Missing"); }
                   

                    if (!dtPost.Columns.Contains("ProfileImage")) { throw new Exception("ProfileImage Is Missing"); }
                    if (!dtPost.Columns.Contains("LoginId")) { throw new Exception("LoginId Is Missing"); }
                    if (!dtPost.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }
                    #endregion

                    #region assign Value
                    // Convert.ToInt64 throws a FormatException for text that is not a number and
                    // an InvalidCastException for DBNull. Either one ends up as the error reply
                    // before anything is written.
                    long RegistartionId = Convert.ToInt64(dtPost.Rows[0]["RegistartionId"]);
                    string OrgName = Convert.ToString(dtPost.Rows[0]["OrgName"]);
                    string OrgAddress1 = Convert.ToString(dtPost.Rows[0]["OrgAddress1"]);
                    string OrgAddress2 = Convert.ToString(dtPost.Rows[0]["OrgAddress2"]);
                    string OrgEstDate = Convert.ToString(dtPost.Rows[0]["OrgEstDate"]);
                    string ContactPersonName = Convert.ToString(dtPost.Rows[0]["ContactPersonName"]);
                    string Address1 = Convert.ToString(dtPost.Rows[0]["Address1"]);
                    string Address2 = Convert.ToString(dtPost.Rows[0]["Address2"]);
                    string State = Convert.ToString(dtPost.Rows[0]["State"]);
                    string City = Convert.ToString(dtPost.Rows[0]["City"]);
                    string Pincode = Convert.ToString(dtPost.Rows[0]["Pincode"]);
                    string EmailId1 = Convert.ToString(dtPost.Rows[0]["EmailId1"]);
                    string EmailId2 = Convert.ToString(dtPost.Rows[0]["EmailId2"]);
                    string ContactNO1 = Convert.ToString(dtPost.Rows[0]["ContactNO1"]);
                    string ContactNO2 = Convert.ToString(dtPost.Rows[0]["ContactNO2"]);
                    string DateOfBirth = Convert.ToString(dtPost.Rows[0]["DateOfBirth"]);
                    string Qualification = Convert.ToString(dtPost.Rows[0]["Qualification"]);
                    string Gender = Convert.ToString(dtPost.Rows[0]["Gender"]);
                    string Age = Convert.ToString(dtPost.Rows[0]["Age"]);

                    // The reference and emergency columns are not among the checks above. A
                    // request without them fails here with the DataRow indexer's
                    // ArgumentException, which the catch turns into an error reply.
                    string ReferenceName = Convert.ToString(dtPost.Rows[0]["ReferenceName"]);
                    string ReferenceAddress = Convert.ToString(dtPost.Rows[0]["ReferenceAddress"]);
                    string ReferenceContactNo = Convert.ToString(dtPost.Rows[0]["ReferenceContactNo"]);

                    string EmergencyPersonName = Convert.ToString(dtPost.Rows[0]["EmergencyPersonName"]);
                    string EmergencyPersonAddress = Convert.ToString(dtPost.Rows[0]["EmergencyPersonAddress"]);
                    string EmergencyContactNo = Convert.ToString(dtPost.Rows[0]["EmergencyContactNo"]);
                    string EmergencyPersonRelationship = Convert.ToString(dtPost.Rows[0]["EmergencyPersonRelationship"]);

                    long ServiceTypeId = Convert.ToInt64(dtPost.Rows[0]["ServiceTypeId"]);


                    string ProfileImage = Convert.ToString(dtPost.Rows[0]["ProfileImage"]);

                    string LoginId = Convert.ToString(dtPost.Rows[0]["LoginId"]);
                    
                    
                    string SessionId = Convert.ToString(dtPost.Rows[0]["SessionId"]);
                    

                    #endregion

                    // The session is accepted only when the supplied SessionId is exactly equal,
                    // as an ordinal string comparison, to the value the helper returns for this
                    // LoginId.
                    if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                    {
                        // Also requires that the LoginId stored for this RegistartionId matches
                        // the supplied LoginId, so a valid session cannot update another
                        // registration. A mismatch reports the same "SessionId Is Invalid." text.
                        if (Convert.ToString(gift2humanity.SqlHelper.ExecuteScalar(connString, "SP_Get_LoginId_By_RegistartionId", new object[] { RegistartionId })) != LoginId) { throw new Exception("SessionId Is Invalid."); }
                        // Stays empty when ProfileImage is blank, and that empty name is then sent
                        // as @ProfileImage. Otherwise the image is base64-decoded (bad base64
                        // throws a FormatException) and written as RegistartionId_ plus a date
                        // stamp plus .jpg in profile-images. The "/" in the format string is the
                        // culture's date separator, which is why both "/" and "-" are stripped,
                        // leaving twelve digits: day, month, year, hour, minute. For id 42 this
                        // gives "42_" + 12 digits + ".jpg". A second upload in the same minute
                        // produces the same name, and File.WriteAllBytes replaces the earlier
                        // file.
                        string strWareHouseImage = "";

                        //If Profile Image Is Not Empty Then Save To The Folder
                        #region Profile Image
                        if (ProfileImage.Trim().Length > 0)
                        {
                            //Convert To Bytes
                            byte[] bytes = Convert.FromBase64String(ProfileImage);

                            //Get Current date
                            string date = DateTime.Now.ToString("dd/MM/yyyyhh/mm").Replace("/", "").Replace("-", "");

                            //Set profile image name
                            strWareHouseImage = RegistartionId.ToString() + "_" + date + ".jpg";
                            //Set path
                            string path = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "profile-images/" + strWareHouseImage);

                            //write bytes to called path
                            File.WriteAllBytes(path, bytes);

                        }
                        #endregion

                        #region Update Profile

                        // Names and values are written as two parallel lists of 23 entries each.
                        // The name at each position goes with the value at the same position in
                        // pVal, so any parameter must be added to or removed from both lists at
                        // the same place.
                        string[] sP =
                        {
                                    "@RegistartionId",
                                    "@OrgName",
                                    "@OrgAddress1",
                                    "@OrgAddress2",
                                    "@OrgEstDate",
                                    "@ContactPersonName",
                                    "@Address1",
                                    "@Address2",
                                    "@State",
                                    "@City",
                                    "@Pincode",
                                    "@EmailId1",
                                    "@EmailId2",
                                    "@ContactNO1",
                                    "@ContactNO2",
                                    "@DateOfBirth",
                                    "@Qualification",
                                    "@Gender",
                                    "@Age",
                                    "@ServiceTypeId",
                                    "@ProfileImage",
                                    "@OrgImage",
                                    "@IsProfileUpdated"
                                };

                        // Apart from the request fields, the last three values are the saved image
                        // file name (possibly empty), a fixed empty @OrgImage and
                        // @IsProfileUpdated set to true on every call.
                        object[] pVal =
                        {
                                    RegistartionId,
                                    OrgName,
                                    OrgAddress1,
                                    OrgAddress2,
                                    OrgEstDate,
                                    ContactPersonName,
                                    Address1,
                                    Address2,
                                    State,
                                    City,
                                    Pincode,
                                    EmailId1,
                                    EmailId2,
                                    ContactNO1,
                                    ContactNO2,
                                    DateOfBirth,
                                    Qualification,
                                    Gender,
                                    Age,
                                    ServiceTypeId,
                                    strWareHouseImage,
                                    "",
                                    true
                                };
                        List<SqlParameter> p = new List<SqlParameter>();
                        // The helper builds the SqlParameter list from the two arrays. The list
                        // created on the line above is replaced by this result.
                        p = gift2humanity.SqlHelper.Set_SQL_Parameters(sP, pVal);

                        // The image file has already been written by this point, so if this call
                        // or any later one throws, the file stays in profile-images even though
                        // the reply reports an error.
                        gift2humanity.SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "SP_Update_Profile", p.ToArray());
                        
                        // The reference and emergency values go to this procedure by position
                        // rather than by name, in the order listed. RegistartionId comes first.
                        gift2humanity.SqlHelper.ExecuteNonQuery(connString, "SP_Update_Profile_2", new object[] {RegistartionId , ReferenceName, ReferenceAddress, ReferenceContactNo,EmergencyPersonName,EmergencyPersonAddress,EmergencyContactNo,EmergencyPersonRelationship });

                        // The second table is optional. Without it the user's service list is left
                        // as it is. With it, the list is replaced, even when the table is empty.
                        dtPost = result.Tables.Count > 1 ? result.Tables[1] : null;
                        if (dtPost != null)
                        {
                            // LoginId is parsed only here. Text that is not a number throws at
                            // this point, after both profile procedures have already run.
                            long LoginIdd = Convert.ToInt64(LoginId);

                            // All existing services for the login are deleted before the row count
                            // is checked. A second table with zero rows therefore leaves the user
                            // with no services.
                            gift2humanity.SqlHelper.ExecuteNonQuery(connString, "SP_delete_Service_By_LoginId", new object[] { LoginIdd });

                            if (result.Tables[1].Rows.Count > 0)
                            {
                                foreach (DataRow r in result.Tables[1].Rows)
                                {
                                    // Each row must carry a numeric ServiceID. A bad or missing
                                    // value throws partway through the loop, leaving only the
                                    // services inserted before it.
                                    gift2humanity.SqlHelper.ExecuteNonQuery(connString, "User_Service_Save", new object[] { LoginIdd, Convert.ToInt64(r["ServiceID"]) });
                                }
                            }
                        }


                        // Success is reported only after every step above has finished without
                        // throwing.
                        row = new Dictionary<string, object>();
                        row.Add("Status", "Success");
                        row.Add("StatusMsg", "Success");

                        rowsList.Add(row);

                        returnData = serializer.Serialize(rowsList);

                        #endregion

                    }
                    else
                    { throw new Exception("SessionId Is Invalid."); }
                }
                else { throw new Exception("Profile Not update."); }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including validation failures, format errors
                // and SQL errors, becomes this error reply carrying the exception message.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }
            return returnData;
        }


        #region Get All Banner
        /// <summary>
        /// Returns every banner, after session validation, as
        /// [{"responseData":[...],"Status":"success"}]. Each item's BannerImage is turned into a
        /// URL under sDomainName + "images/". Note that "success" here is lower case, while the
        /// profile update replies with "Success".
        /// </summary>
        public string GetAllBanner(string requestData)
        {
            string returnData = "";
            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {

                DataSet result = convertJsonStringToDataSet(requestData);
                // An empty request table and an empty banner result both produce the same "No
                // Records Found." error.
                if (result.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPost = result.Tables[0];

                    #region Set throw()
                    if (!dtPost.Columns.Contains("LoginId")) { throw new Exception("LoginId Is Missing"); }
                    if (!dtPost.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }
                    #endregion

                    #region assign Value
                    string LoginId = Convert.ToString(dtPost.Rows[0]["LoginId"]);
                    string SessionId = Convert.ToString(dtPost.Rows[0]["SessionId"]);
                    #endregion

                    if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                    {

                        // SP_Banner_Get takes no parameters, so the session fields are used only
                        // for validation.
                        DataSet ds = gift2humanity.SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SP_Banner_Get");

                        DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            #region Set throw()
                            // Confirms that the procedure's result still has the four columns the
                            // mapping below depends on. These checks run only when at least one
                            // row came back.
                            if (!dt.Columns.Contains("BannerId")) { throw new Exception("BannerId Missing"); }
                            if (!dt.Columns.Contains("BannerImage")) { throw new Exception("BannerImage Missing"); }
                            if (!dt.Columns.Contains("Status")) { throw new Exception("Banner Status Missing"); }
                            if (!dt.Columns.Contains("CreatedDateTime")) { throw new Exception("Banner CreatedDateTime Missing"); }




                            #endregion
                            foreach (DataRow dr in dt.Rows)
                            {
                                row = new Dictionary<string, object>();
                                // Copies only the four known columns and drops any other column.
                                // Keys keep the result set's column order. For example, a
                                // BannerImage value of "a.jpg" becomes sDomainName +
                                // "images/a.jpg". CreatedDateTime is turned into text, so the
                                // reply shows the server culture's date format rather than
                                // JavaScriptSerializer's own DateTime encoding.
                                foreach (DataColumn col in ds.Tables[0].Columns)
                                {
                                    if (Convert.ToString(col.ColumnName) == "BannerId")
                                        row.Add(col.ColumnName, dr[col]);
                                    else if (Convert.ToString(col.ColumnName) == "BannerImage")
                                        row.Add(col.ColumnName, sDomainName + "images/" + Convert.ToString(dr[col]));
                                    else if (Convert.ToString(col.ColumnName) == "CreatedDateTime")
                                        row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                    else if (Convert.ToString(col.ColumnName) == "Status")
                                        row.Add(col.ColumnName, dr[col]);
                                }
                                rowsList.Add(row);
                            }

                            // Wraps the item list in a single object, so callers read element 0
                            // and then its responseData. The error reply has no responseData key.
                            responsedata = new Dictionary<string, object>();
                            responsedata.Add("responseData", rowsList);
                            responsedata.Add("Status", "success");

                            responseDatalist.Add(responsedata);


                            returnData = serializer.Serialize(responseDatalist);
                        }
                        else
                        { throw new Exception("No Records Found."); }
                    }
                    else
                    { throw new Exception("SessionId Is Invalid."); }
                }
                else
                { throw new Exception("No Records Found."); }
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }
            return returnData.Replace(@"\u0026", @"&");
        }
        #endregion

        #region Get Banner By Service
        /// <summary>
        /// Works like GetAllBanner but filters by ServiceId through SP_Banner_Get_By_ServiceId. Its
        /// image column is named BannerImageName, and the URLs use the Service_Banner/ folder under
        /// sDomainName.
        /// </summary>
        public string GetBannerServiceWise(string requestData)
        {
            string returnData = "";
            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {

                DataSet result = convertJsonStringToDataSet(requestData);

                // There is no row-count check on the request table, so an empty request fails at
                // Rows[0] with an IndexOutOfRangeException message in the error reply.
                DataTable dtPost = result.Tables[0];

                #region Set throw()
                if (!dtPost.Columns.Contains("LoginId")) { throw new Exception("LoginId Is Missing"); }
                if (!dtPost.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }

                if (!dtPost.Columns.Contains("ServiceId")) { throw new Exception("ServiceId Missing"); }

                #endregion

                #region assign Value
                // ServiceId is kept as text and converted only when the procedure is called. An
                // empty or non-numeric value then throws a FormatException after the session
                // check.
                string ServiceId = Convert.ToString(dtPost.Rows[0]["ServiceId"]);
                string LoginId = Convert.ToString(dtPost.Rows[0]["LoginId"]);
                string SessionId = Convert.ToString(dtPost.Rows[0]["SessionId"]);
                #endregion

                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {

                    // Parameters are passed by position, so the ServiceId must come first.
                    DataSet ds = gift2humanity.SqlHelper.ExecuteDataset(connString, "SP_Banner_Get_By_ServiceId", new object[] { Convert.ToInt64(ServiceId) });

                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        #region Set throw()
                        if (!dt.Columns.Contains("BannerId")) { throw new Exception("BannerId Missing"); }
                        // This result's image column is BannerImageName, and the reply keeps that
                        // name as its key rather than BannerImage.
                        if (!dt.Columns.Contains("BannerImageName")) { throw new Exception("BannerImage Missing"); }
                        if (!dt.Columns.Contains("Status")) { throw new Exception("Banner Status Missing"); }
                        if (!dt.Columns.Contains("CreatedDateTime")) { throw new Exception("Banner CreatedDateTime Missing"); }




                        #endregion
                        foreach (DataRow dr in dt.Rows)
                        {
                            row = new Dictionary<string, object>();
                            // Maps the same way as in GetAllBanner. For example, "x.png" becomes
                            // sDomainName + "Service_Banner/x.png".
                            foreach (DataColumn col in ds.Tables[0].Columns)
                            {
                                if (Convert.ToString(col.ColumnName) == "BannerId")
                                    row.Add(col.ColumnName, dr[col]);
                                else if (Convert.ToString(col.ColumnName) == "BannerImageName")
                                    row.Add(col.ColumnName, sDomainName + "Service_Banner/" + Convert.ToString(dr[col]));
                                else if (Convert.ToString(col.ColumnName) == "CreatedDateTime")
                                    row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                else if (Convert.ToString(col.ColumnName) == "Status")
                                    row.Add(col.ColumnName, dr[col]);
                            }
                            rowsList.Add(row);
                        }

                        responsedata = new Dictionary<string, object>();
                        responsedata.Add("responseData", rowsList);
                        responsedata.Add("Status", "success");

                        responseDatalist.Add(responsedata);


                        returnData = serializer.Serialize(responseDatalist);
                    }
                    else
                    { throw new Exception("No Records Found."); }
                }
                else
                { throw new Exception("SessionId Is Invalid."); }

            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }
            // Restores literal "&" characters in the same way as GetAllBanner.
            return returnData.Replace(@"\u0026", @"&");
        }
        #endregion

        /// <summary>
        /// Replaces the whole family list for a user. The first table must carry LoginId, SessionId
        /// and MobileNo, and the second table holds the members as MemName and MemRelation rows.
        /// After the session check, the login found for MobileNo must equal the supplied LoginId.
        /// </summary>
        public string AddUserFamilyDetails(string requestData)
        {
            string returnData = "";

            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                DataSet result = convertJsonStringToDataSet(requestData);

                // There is no row-count check here, so an empty first table throws at Rows[0] and
                // is reported as an error.
                DataTable dtPost = result.Tables[0];

                #region Set throw()
                if (!dtPost.Columns.Contains("LoginId")) { throw new Exception("LoginId Is Missing"); }
                if (!dtPost.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }
                if (!dtPost.Columns.Contains("MobileNo")) { throw new Exception("MobileNo Missing"); }

                #endregion

                #region assign Value
                string LoginId = Convert.ToString(dtPost.Rows[0]["LoginId"]);


                string SessionId = Convert.ToString(dtPost.Rows[0]["SessionId"]);

                string MobileNo = Convert.ToString(dtPost.Rows[0]["MobileNo"]);

                #endregion

                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {
                    // If the procedure finds no login it returns null, which Convert.ToInt64 turns
                    // into 0. The comparison below then fails for any real LoginId.
                    long LoginIdd = Convert.ToInt64(gift2humanity.SqlHelper.ExecuteScalar(connString, "SP_Get_LoginId_By_MobileNo", new object[] { MobileNo }));
                    if (Convert.ToString(LoginIdd) != LoginId) { throw new Exception("SessionId Is Invalid."); }

                    


                    // The second table is required. Without one, Tables[1] throws an
                    // IndexOutOfRangeException. With an empty one, "Record Not Add." is thrown
                    // before the delete, so the stored family list stays as it was.
                    if (result.Tables[1].Rows.Count > 0 )
                    {
                        DataTable dtFamily = result.Tables[1];

                        #region Set throw()
                        // The member columns are checked before anything is deleted, so a
                        // malformed list cannot clear the stored data.
                        if (!dtFamily.Columns.Contains("MemName")) { throw new Exception("Family Member Name is Missing"); }
                        if (!dtFamily.Columns.Contains("MemRelation")) { throw new Exception("Family Member Relationship is Missing"); }
                        #endregion

                        // Delete-then-insert makes each call a full replacement rather than an
                        // append. The rows of the previous call are not merged in.
                        gift2humanity.SqlHelper.ExecuteNonQuery(connString, "SP_User_FamilyDetails_delete_By_Login", new object[] { LoginIdd });

                        foreach (DataRow r in dtFamily.Rows)
                        {
                            // Values are turned into text with ToString, so a null member name or
                            // relation is stored as an empty string.
                            gift2humanity.SqlHelper.ExecuteNonQuery(connString, "SP_User_FamilyDetails_Save", new object[] { LoginIdd, r["MemName"].ToString(), r["MemRelation"].ToString() });
                        }

                        // This success reply carries only Status and has no StatusMsg, unlike the
                        // profile update.
                        row = new Dictionary<string, object>();
                        row.Add("Status", "Success");

                        rowsList.Add(row);

                        returnData = serializer.Serialize(rowsList);
                        
                    }
                    else
                    { throw new Exception("Record Not Add."); }
                }
                else
                { throw new Exception("SessionId Is Invalid."); }


            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }

            return returnData;
        }


        #region  EventImageUpload
        /// <summary>
        /// Saves one base64 image for an event and records its file name. The first table must hold
        /// EventId, EventImage, LoginId and SessionId, and the session must validate for that
        /// LoginId. The file goes to event-images under the application root, where EventImageGet
        /// later builds its URLs.
        /// </summary>
        public string EventImageUpload(string requestData)
        {
            string returnData = "";

            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                DataSet result = convertJsonStringToDataSet(requestData);
                if (result.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPost = result.Tables[0];

                    #region Set throw()
                    if (!dtPost.Columns.Contains("EventId")) { throw new Exception("EventId Missing"); }
                    if (!dtPost.Columns.Contains("EventImage")) { throw new Exception("EventImage Is Missing"); }
                    if (!dtPost.Columns.Contains("LoginId")) { throw new Exception("LoginId Is Missing"); }
                    if (!dtPost.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }
                    #endregion

                    #region assign Value
                    long EventId = Convert.ToInt64(dtPost.Rows[0]["EventId"]);

                    string EventImage = Convert.ToString(dtPost.Rows[0]["EventImage"]);
                    
                    string LoginId = Convert.ToString(dtPost.Rows[0]["LoginId"]);
                    string SessionId = Convert.ToString(dtPost.Rows[0]["SessionId"]);
                    #endregion

                    if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                    {
                        // The file name is EventId_ plus the same twelve-digit stamp used for
                        // profile images, plus .jpg. For event 7 this gives "7_" + 12 digits +
                        // ".jpg". A second upload for the same event in the same minute overwrites
                        // the first file, while SP_Event_Image_Upload is called again with the
                        // same name. A blank image throws "Event Image Not Uploaded." and a bad
                        // base64 string throws a FormatException, both before any file or database
                        // write.
                        string strWareHouseImage = "";

                        //If Event Image Is Not Empty Then Save To The Folder
                        #region Event Image
                        if (EventImage.Trim().Length > 0)
                        {
                            //Convert To Bytes
                            byte[] bytes = Convert.FromBase64String(EventImage);

                            //Get Current date
                            string date = DateTime.Now.ToString("dd/MM/yyyyhh/mm").Replace("/", "").Replace("-", "");

                            //Set event image name
                            strWareHouseImage = EventId.ToString() + "_" + date + ".jpg";
                            //Set path
                            string path = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "event-images/" + strWareHouseImage);

                            //write bytes to called path
                            File.WriteAllBytes(path, bytes);

                            gift2humanity.SqlHelper.ExecuteNonQuery(connString, "SP_Event_Image_Upload", new object[] { EventId, strWareHouseImage});

                            row = new Dictionary<string, object>();
                            row.Add("Status", "Success");

                            rowsList.Add(row);

                            returnData = serializer.Serialize(rowsList);
                        }
                        else { throw new Exception("Event Image Not Uploaded."); }
                        #endregion
                    }
                    else
                    { throw new Exception("SessionId Is Invalid."); }
                }
                else { throw new Exception("Event Image Not Uploaded."); }
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }
            return returnData;
        }
        #endregion

        #region  EventImageDelete
        /// <summary>
        /// Deletes one event image record by EventImageId, passing the numeric LoginId along to the
        /// procedure. Only the stored procedure runs here, and this method removes no file from
        /// event-images.
        /// </summary>
        public string EventImageDelete(string requestData)
        {
            string returnData = "";

            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                DataSet result = convertJsonStringToDataSet(requestData);
                if (result.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPost = result.Tables[0];

                    #region Set throw()
                    if (!dtPost.Columns.Contains("EventImageId")) { throw new Exception("EventId Missing"); }
                    if (!dtPost.Columns.Contains("LoginId")) { throw new Exception("LoginId Is Missing"); }
                    if (!dtPost.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }
                    #endregion

                    #region assign Value
                    // EventImageId must be numeric, or the FormatException ends up as the error
                    // reply.
                    long EventImageId = Convert.ToInt64(dtPost.Rows[0]["EventImageId"]);

                    string LoginId = Convert.ToString(dtPost.Rows[0]["LoginId"]);
                    string SessionId = Convert.ToString(dtPost.Rows[0]["SessionId"]);
                    #endregion

                    if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                    {

                        // ExecuteNonQuery returns the number of affected rows. Zero, or a negative
                        // count, is treated as a failed delete and reported as "Event Image Not
                        // Delete.". Convert.ToInt64 on a non-numeric LoginId also throws here,
                        // after the session check has passed.
                        if (gift2humanity.SqlHelper.ExecuteNonQuery(connString, "SP_Event_Image_Delete", new object[] { EventImageId, Convert.ToInt64(LoginId) }) <= 0) { throw new Exception("Event Image Not Delete."); }

                        row = new Dictionary<string, object>();
                        row.Add("Status", "Success");

                        rowsList.Add(row);

                        returnData = serializer.Serialize(rowsList);
                    }
                    else
                    { throw new Exception("SessionId Is Invalid."); }
                }
                else { throw new Exception("Event Image Not Delete."); }
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }
            return returnData;
        }
        #endregion

        #region Get EventImageGet 
        /// <summary>
        /// Lists the images of one event after session validation, with each EventImageName turned
        /// into a URL under sApiDomainName + "event-images/". This is the same folder that
        /// EventImageUpload writes to.
        /// </summary>
        public string EventImageGet(string requestData)
        {
            string returnData = "";
            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {

                DataSet result = convertJsonStringToDataSet(requestData);

                // As in GetBannerServiceWise, there is no row-count check, so an empty request
                // table fails at Rows[0].
                DataTable dtPost = result.Tables[0];

                #region Set throw()
                if (!dtPost.Columns.Contains("LoginId")) { throw new Exception("LoginId Is Missing"); }
                if (!dtPost.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }

                if (!dtPost.Columns.Contains("EventId")) { throw new Exception("EventId Missing"); }

                #endregion

                #region assign Value
                long EventId = Convert.ToInt64(dtPost.Rows[0]["EventId"]);
                string LoginId = Convert.ToString(dtPost.Rows[0]["LoginId"]);
                string SessionId = Convert.ToString(dtPost.Rows[0]["SessionId"]);
                #endregion

                if (SessionId.ToString() == Helper.Generate_N_Validate_Session(LoginId))
                {

                    // EventId is already a long, so the conversion here changes nothing. The value
                    // is passed by position to SP_Event_Image_Get.
                    DataSet ds = gift2humanity.SqlHelper.ExecuteDataset(connString, "SP_Event_Image_Get", new object[] { Convert.ToInt64(EventId) });

                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        #region Set throw()
                        // These checks run only when rows came back. An event with no images gives
                        // "No Records Found." instead of an empty list.
                        if (!dt.Columns.Contains("EventImageId")) { throw new Exception("EventImageId Missing"); }
                        if (!dt.Columns.Contains("EventId")) { throw new Exception("EventId Missing"); }
                        if (!dt.Columns.Contains("EventImageName")) { throw new Exception("EventImageName Missing"); }


                        #endregion
                        foreach (DataRow dr in dt.Rows)
                        {
                            row = new Dictionary<string, object>();
                            // Copies only the three known columns. A stored name "7_x.jpg" becomes
                            // sApiDomainName + "event-images/7_x.jpg".
                            foreach (DataColumn col in ds.Tables[0].Columns)
                            {
                                if (Convert.ToString(col.ColumnName) == "EventImageId")
                                    row.Add(col.ColumnName, dr[col]);
                                else if (Convert.ToString(col.ColumnName) == "EventId")
                                    row.Add(col.ColumnName, dr[col]);
                                else if (Convert.ToString(col.ColumnName) == "EventImageName")
                                    row.Add(col.ColumnName, sApiDomainName + "event-images/" + Convert.ToString(dr[col]));
                            }
                            rowsList.Add(row);
                        }

                        responsedata = new Dictionary<string, object>();
                        responsedata.Add("responseData", rowsList);
                        responsedata.Add("Status", "success");

                        responseDatalist.Add(responsedata);


                        returnData = serializer.Serialize(responseDatalist);
                    }
                    else
                    { throw new Exception("No Records Found."); }
                }
                else
                { throw new Exception("SessionId Is Invalid."); }

            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }
            return returnData;
        }
        #endregion

        #region Get EventImageAllGet 
        /// <summary>
        /// Lists images for all events. requestData is not read, no session is checked, and the
        /// same URL mapping as EventImageGet is used.
        /// </summary>
        public string EventImageAllGet(string requestData)
        {
            string returnData = "";
            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            List<Dictionary<string, object>> responseDatalist = new List<Dictionary<string, object>>();
            Dictionary<string, object> responsedata;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {

                // The procedure is called with no parameters and returns every row that
                // SP_Event_Image_All_Get selects.
                DataSet ds = gift2humanity.SqlHelper.ExecuteDataset(connString, "SP_Event_Image_All_Get");

                DataTable dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    #region Set throw()
                    if (!dt.Columns.Contains("EventImageId")) { throw new Exception("EventImageId Missing"); }
                    if (!dt.Columns.Contains("EventId")) { throw new Exception("EventId Missing"); }
                    if (!dt.Columns.Contains("EventImageName")) { throw new Exception("EventImageName Missing"); }


                    #endregion
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in ds.Tables[0].Columns)
                        {
                            if (Convert.ToString(col.ColumnName) == "EventImageId")
                                row.Add(col.ColumnName, dr[col]);
                            else if (Convert.ToString(col.ColumnName) == "EventId")
                                row.Add(col.ColumnName, dr[col]);
                            else if (Convert.ToString(col.ColumnName) == "EventImageName")
                                row.Add(col.ColumnName, sApiDomainName + "event-images/" + Convert.ToString(dr[col]));
                        }
                        rowsList.Add(row);
                    }

                    // Unlike the other list replies, this one also adds a StatusMsg of "success"
                    // beside the Status.
                    responsedata = new Dictionary<string, object>();
                    responsedata.Add("responseData", rowsList);
                    responsedata.Add("Status", "success");
                    responsedata.Add("StatusMsg", "success");

                    responseDatalist.Add(responsedata);


                    returnData = serializer.Serialize(responseDatalist);
                }
                else
                { throw new Exception("No Records Found."); }
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);
            }
            return returnData;
        }
        #endregion

        /// <summary>
        /// Calls SP_Add_User_Policy with a login value taken from the request and replies with
        /// Success when no exception occurs. There is no session validation.
        /// </summary>
        public string AddUserPolicy(string requestData)
        {
            string returnData = "";

            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                DataSet result = convertJsonStringToDataSet(requestData);
                DataTable dtPost = result.Tables[0];
                // Takes the first column of row 0 by position, whatever its key is called, so the
                // LoginId must be the first field in the request. An empty table throws at
                // Rows[0].
                string LoginId = dtPost.Rows[0].ItemArray[0].ToString();                
                // The value is passed as text and by position. The affected-row count is stored
                // but is not part of the reply.
                int intResult = gift2humanity.SqlHelper.ExecuteNonQuery(connString, "SP_Add_User_Policy",new object[] {LoginId });
                row = new Dictionary<string, object>();
                // The reply is Success whatever count the procedure reports, including zero.
                row.Add("Status", "Success");
                row.Add("StatusMsg", "Success");
                rowsList.Add(row);
                returnData = serializer.Serialize(rowsList);
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());

                rowsList.Add(row);

                returnData = serializer.Serialize(rowsList);

            }
            // Restores literal "&" characters the same way the banner calls do.
            return returnData.Replace(@"\u0026", @"&");
        }
    }
}
