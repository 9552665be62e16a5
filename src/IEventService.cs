/*
 * Declares the service's HTTP operations for WCF. Each operation is a POST whose JSON body wraps a
 * single string argument, so the app's JSON arrives as text inside another JSON object, and the
 * reply comes back the same way. No UriTemplate is set, so WCF addresses each operation by its
 * method name under the service address; the test client builds its URLs the same way. A success
 * answer is a JSON array whose first element carries Status "Success". An error answer carries
 * Status "error" and a StatusMsg in its last element. Operations that act for a logged-in user
 * take LoginId, SessionId and MobileNo, and they refuse with "SessionId Is Invalid." when the
 * three don't belong together.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace wcfhumanity
{
    // The service contract: every operation takes the app's JSON text as requestData and answers with JSON text.
    [ServiceContract]
    public interface IEventService
    {
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string addeventorganization_outside(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetAllBeneficial(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string addevent_inside(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetUserEvent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string EditUserEvent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string DeleteUserEvent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string ShareEventInfo(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetAllEvent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetEventById(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetPastEvent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetUpCommingEvent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetEventByServiceId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetPastEventByServiceId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetUpCommingEventByServiceId(string requestData);

        /// <summary>
        /// The first element holds responseData, ServiceDetails, ReferenceDetails and
        /// FamilyDetails. responseData is the registration row, with RegistartionId, OrgName,
        /// ContactNO1, City, ServiceTypeId and ProfileImage. ServiceDetails has one entry per
        /// ServiceID. ReferenceDetails stays empty until UpdateProfileInfo saves a reference.
        /// FamilyDetails has FamilyMemName and Relationship. A valid LoginId and SessionId sent
        /// with another user's MobileNo is refused.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetProfileInfo(string requestData);

        /// <summary>
        /// The RegistartionId must be the caller's own; otherwise the answer is "SessionId Is
        /// Invalid." and the other registration stays as it was. ProfileImage is Base64, and its
        /// bytes are written to a file under the web folder's profile-images directory. That file's
        /// name starts with the registration id and an underscore, and the stored value is a path
        /// ending in that name. The Services list replaces the services stored before.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateProfileInfo(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetAllBanner(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetBannerServiceWise(string requestData);

        /// <summary>
        /// Family replaces the whole member list. A request without Family fails with "Cannot find
        /// table 1." and keeps the stored family.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddUserFamilyDetails(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string EventImageUpload(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string EventImageDelete(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string EventImageGet(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string EventImageAllGet(string requestData);

        /// <summary>
        /// Takes only LoginId, with no session. Afterwards GetUserPolicySetting returns one row for
        /// the login's mobile number, with ShareMobileNo false.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddUserPolicy(string requestData);

        /// <summary>
        /// Answers with a single responseData row holding MobileNo and the share flags. A session
        /// of another login paired with this mobile number is refused.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetUserPolicySetting(string requestData);

        /// <summary>
        /// The six flags arrive as strings and are read without regard to case, so "TRUE" becomes
        /// true. A refused edit leaves the stored flags unchanged.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string EditUserPolicySetting(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Add_Donor_Save(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Total_Donor_By_ServiceId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Get_Donor_Details(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Add_Blood_Request_Save(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Total_Blood_Request_ServiceId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Delete_Blood_Request(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Add_Volunteer_Coordinator_Save(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Get_Volunteer_Coordinator(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetVideoServiceWise(string requestData);

        /// <summary>
        /// Registers a login for ContactNO1, taking RegistartionId "0" and a Services array of
        /// ServiceID strings. The new login reports FirstTimePasswordChanged "0". A mobile number
        /// already registered, by this operation or by Add_Individual_Save, is refused with "Mobile
        /// Number Already Registered.".
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Add_Organization_Save(string requestData);

        /// <summary>
        /// Looks up MobileNo and returns FirstTimePasswordChanged as "0" or "1". An unknown number
        /// gets "Invalid Mobile No.".
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string check_valid_user(string requestData);

        /// <summary>
        /// Before any login, the number needs no SessionId. Once a login exists, only the SessionId
        /// of the latest User_login is accepted. An unknown number gets the bare StatusMsg "error".
        /// A password set as " pass word " logs in as "pass word", so surrounding spaces don't
        /// count.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Change_Password(string requestData);

        /// <summary>
        /// On success it returns Status, LoginId and a 128-character SessionId. Each login issues a
        /// new SessionId, and the previous one stops working. A wrong password gets "Please Check
        /// Your Password.", and an unknown number gets "User Login Not valid.".
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string User_login(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string addeventind_outside(string requestData);

        /// <summary>
        /// Accepts the empty object "{}" and lists every service as responseData rows with
        /// ServiceId and ServiceName.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetAllService(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetAllServiceicon(string requestData);

        /// <summary>
        /// Sending ServiceID "0" with ServiceName and ServiceNameGuj creates a service. Its new id
        /// is then looked up by name through GetAllService.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddService(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateService(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string DeleteService(string requestData);

        /// <summary>
        /// Lists the users registered with ServiceId as rows carrying MobileNo and ServiceId, in
        /// registration order.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetUserInfo_ServiceWise(string requestData);

        /// <summary>
        /// Works like Add_Organization_Save but without the organisation fields or Services, and it
        /// shares the same duplicate-number check.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        string Add_Individual_Save(string requestData);
    }
}
