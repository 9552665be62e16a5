/*
 * Exercises the account operations end to end over HTTP through the Api helpers: registration,
 * first password, login and sessions, profile, family, services and share policy. Each test makes
 * its own mobile numbers and services, so tests don't collide with each other or with rows left by
 * earlier runs in the shared database. Many checks pair one login's session with another login's
 * data and expect the request to be refused without changing anything.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static EventService.Tests.Api;

namespace EventService.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Body for an individual registration: no organisation fields and no Services. It sends
        /// RegistartionId "0" as Organization does.
        /// </summary>
        static object Individual(string mobile) => new
        {
            RegistartionId = "0", ContactPersonName = "Asha Shah", Address1 = "5 Station Road", Address2 = "", State = "Gujarat",
            City = "Rajkot", Pincode = "360001", EmailId1 = "asha@example.org", EmailId2 = "", ContactNO1 = mobile, ContactNO2 = "",
            DateOfBirth = "02/03/1990", Qualification = "MA", Gender = "F", Age = "34"
        };

        [Fact]
        public void Add_Organization_Save_registers_a_login_that_has_not_changed_its_password()
        {
            string mobile = NewMobile();
            // The service must exist before the organisation that lists it is registered. Before
            // any Change_Password, the new login reports "0".
            Success("Add_Organization_Save", Organization(mobile, NewService(Unique("Org service "))));
            Assert.Equal("0", First("check_valid_user", new { MobileNo = mobile }).GetProperty("FirstTimePasswordChanged").GetString());
        }

        [Fact]
        public void Add_Individual_Save_registers_a_login()
        {
            string mobile = NewMobile();
            Success("Add_Individual_Save", Individual(mobile));
            Assert.Equal("0", First("check_valid_user", new { MobileNo = mobile }).GetProperty("FirstTimePasswordChanged").GetString());
        }

        [Fact]
        public void A_second_registration_with_the_same_mobile_is_refused()
        {
            string mobile = NewMobile();
            Success("Add_Individual_Save", Individual(mobile));
            // A number taken by either registration operation blocks both. Service id 1 is not
            // created here; the expected refusal concerns the mobile number alone.
            Error("Mobile Number Already Registered.", "Add_Individual_Save", Individual(mobile));
            Error("Mobile Number Already Registered.", "Add_Organization_Save", Organization(mobile, 1));
        }

        [Fact]
        public void Change_Password_lets_User_login_with_that_password_only()
        {
            string mobile = NewMobile();
            Success("Add_Individual_Save", Individual(mobile));
            // No login exists yet, so no SessionId is needed. The padded password is later matched
            // by its trimmed form.
            Success("Change_Password", new { MobileNo = mobile, Password = " pass word ", FirstTimePasswordChanged = "1" });
            Assert.Equal("1", First("check_valid_user", new { MobileNo = mobile }).GetProperty("FirstTimePasswordChanged").GetString());
            var login = First("User_login", new { MobileNo = mobile, Password = "pass word" });
            Assert.Equal("Success", login.GetProperty("Status").GetString());
            // A SessionId is always 128 characters long.
            Assert.Equal(128, login.GetProperty("SessionId").GetString().Length);
            Error("Please Check Your Password.", "User_login", new { MobileNo = mobile, Password = "other" });

            // A later password takes the session of the number's login; each login starts a new session and ends the old one.
            Error("SessionId Is Invalid.", "Change_Password", new { MobileNo = mobile, Password = "taken", FirstTimePasswordChanged = "1" });
            // A fresh login for the same number must yield a different SessionId.
            var again = First("User_login", new { MobileNo = mobile, Password = "pass word" });
            Assert.NotEqual(login.GetProperty("SessionId").GetString(), again.GetProperty("SessionId").GetString());
            // The first session, valid until the second login, is now refused.
            Error("SessionId Is Invalid.", "Change_Password", new { MobileNo = mobile, Password = "taken", FirstTimePasswordChanged = "1", SessionId = login.GetProperty("SessionId").GetString() });
            // Only the latest session may change the password, and the new password takes effect
            // immediately.
            Success("Change_Password", new { MobileNo = mobile, Password = "new one", FirstTimePasswordChanged = "1", SessionId = again.GetProperty("SessionId").GetString() });
            Assert.Equal("Success", First("User_login", new { MobileNo = mobile, Password = "new one" }).GetProperty("Status").GetString());
        }

        [Fact]
        public void Unknown_mobile_numbers_are_refused()
        {
            string mobile = NewMobile();
            Error("Invalid Mobile No.", "check_valid_user", new { MobileNo = mobile });
            // An unknown number makes Change_Password answer with just "error", unlike the other
            // two operations.
            Error("error", "Change_Password", new { MobileNo = mobile, Password = "x", FirstTimePasswordChanged = "1" });
            Error("User Login Not valid.", "User_login", new { MobileNo = mobile, Password = "x" });
        }

        [Fact]
        public void GetProfileInfo_returns_the_registration_and_its_services()
        {
            long service = NewService(Unique("Profile service "));
            var user = NewUser(service);
            var profile = First("GetProfileInfo", new { user.LoginId, user.SessionId, user.MobileNo });
            var row = profile.GetProperty("responseData")[0];
            Assert.Equal("Helping Hands", row.GetProperty("OrgName").GetString());
            Assert.Equal(user.MobileNo, row.GetProperty("ContactNO1").GetString());
            // An Organization registration is expected to come back with ServiceTypeId 2.
            Assert.Equal(2, row.GetProperty("ServiceTypeId").GetInt64());
            Assert.Equal(service, profile.GetProperty("ServiceDetails")[0].GetProperty("ServiceID").GetInt64());
            // No reference exists until UpdateProfileInfo saves one.
            Assert.Equal(0, profile.GetProperty("ReferenceDetails").GetArrayLength());
        }

        [Fact]
        public void A_wrong_SessionId_is_refused()
        {
            var user = NewUser();
            Error("SessionId Is Invalid.", "GetProfileInfo", new { user.LoginId, SessionId = "x", user.MobileNo });
            // A valid session sent with someone else's MobileNo is also refused, so all three
            // fields are checked together.
            Error("SessionId Is Invalid.", "GetProfileInfo", new { user.LoginId, user.SessionId, NewUser().MobileNo });
        }

        [Fact]
        public void UpdateProfileInfo_saves_the_profile_its_image_references_and_services()
        {
            var user = NewUser();
            // Each read of RegistartionId posts GetProfileInfo, so it is read once here and kept.
            long registration = user.RegistartionId, other = NewService(Unique("New service "));
            var someone = NewUser();
            // Builds a full profile body carrying user's LoginId and SessionId but the given
            // RegistartionId, so the same body can be aimed at someone else's registration.
            object Request(long registrationId) => new
            {
                RegistartionId = registrationId.ToString(), OrgName = "Helping Hands Trust", OrgAddress1 = "1 Main Road", OrgAddress2 = "",
                OrgEstDate = "01/01/2000", ContactPersonName = "Ravi Patel", Address1 = "12 Park Street", Address2 = "", State = "Gujarat",
                City = "Vadodara", Pincode = "390001", EmailId1 = "ravi@example.org", EmailId2 = "", ContactNO1 = user.MobileNo,
                ContactNO2 = "", DateOfBirth = "01/01/1980", Qualification = "BA", Gender = "M", Age = "45", ServiceTypeId = "2",
                ProfileImage = Convert.ToBase64String(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 }), user.LoginId, user.SessionId,
                ReferenceName = "Mehul", ReferenceAddress = "Ring Road", ReferenceContactNo = "9000000001", EmergencyPersonName = "Kiran",
                EmergencyPersonAddress = "Lake View", EmergencyContactNo = "9000000002", EmergencyPersonRelationship = "Brother",
                Services = new[] { new { ServiceID = other.ToString() } }
            };
            // The refused request must leave someone's City at "Surat", the value Organization
            // registered.
            Error("SessionId Is Invalid.", "UpdateProfileInfo", Request(someone.RegistartionId));
            Assert.Equal("Surat", Rows("GetProfileInfo", new { someone.LoginId, someone.SessionId, someone.MobileNo })[0].GetProperty("City").GetString());
            Success("UpdateProfileInfo", Request(registration));

            var profile = First("GetProfileInfo", new { user.LoginId, user.SessionId, user.MobileNo });
            var row = profile.GetProperty("responseData")[0];
            Assert.Equal("Helping Hands Trust", row.GetProperty("OrgName").GetString());
            Assert.Equal("Vadodara", row.GetProperty("City").GetString());
            // The stored value is a path, and its last segment is the image file name.
            string image = row.GetProperty("ProfileImage").GetString().Split('/').Last();
            Assert.StartsWith(registration + "_", image);
            // The file under WebFolder holds exactly the bytes sent as Base64.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 }, File.ReadAllBytes(Path.Combine(WebFolder, "profile-images", image)));
            var reference = profile.GetProperty("ReferenceDetails")[0];
            Assert.Equal("Mehul", reference.GetProperty("ReferenceByName").GetString());
            Assert.Equal("Kiran", reference.GetProperty("EmergencyConatactPerson").GetString());
            Assert.Equal("Lake View", reference.GetProperty("EmergencyAddress").GetString());
            // Services replaces the list, so only the service sent here remains and the original
            // one is gone.
            Assert.Equal(new[] { other }, profile.GetProperty("ServiceDetails").EnumerateArray().Select(s => s.GetProperty("ServiceID").GetInt64()));
        }

        [Fact]
        public void AddUserFamilyDetails_replaces_the_family()
        {
            var user = NewUser();
            Success("AddUserFamilyDetails", new { user.LoginId, user.SessionId, user.MobileNo, Family = new[] { new { MemName = "Old", MemRelation = "Uncle" } } });
            // This second call must replace the first family entirely, so "Old" is gone.
            Success("AddUserFamilyDetails", new
            {
                user.LoginId, user.SessionId, user.MobileNo,
                Family = new[] { new { MemName = "Meena", MemRelation = "Mother" }, new { MemName = "Raj", MemRelation = "Son" } }
            });
            var other = NewUser();
            Error("SessionId Is Invalid.", "AddUserFamilyDetails", new { other.LoginId, other.SessionId, user.MobileNo, Family = new[] { new { MemName = "X", MemRelation = "Y" } } });
            // A body without Family fails, and the check below shows it left Meena and Raj in
            // place.
            Error("Cannot find table 1.", "AddUserFamilyDetails", new { user.LoginId, user.SessionId, user.MobileNo });
            var family = First("GetProfileInfo", new { user.LoginId, user.SessionId, user.MobileNo }).GetProperty("FamilyDetails");
            Assert.Equal(new[] { "Meena:Mother", "Raj:Son" },
                family.EnumerateArray().Select(f => f.GetProperty("FamilyMemName").GetString() + ":" + f.GetProperty("Relationship").GetString()));
        }

        [Fact]
        public void GetUserInfo_ServiceWise_lists_the_users_of_the_service()
        {
            long service = NewService(Unique("Shared service "));
            var first = NewUser(service);
            var second = NewUser(service);
            var rows = Rows("GetUserInfo_ServiceWise", new { first.LoginId, first.SessionId, first.MobileNo, ServiceId = service.ToString() });
            // Rows come back in registration order, first then second.
            Assert.Equal(new[] { first.MobileNo, second.MobileNo }, rows.Select(r => r.GetProperty("MobileNo").GetString()));
            Assert.All(rows, r => Assert.Equal(service, r.GetProperty("ServiceId").GetInt64()));
        }

        [Fact]
        public void AddUserPolicy_creates_the_policy_read_by_mobile_number()
        {
            var user = NewUser();
            // AddUserPolicy takes only LoginId; no session is checked.
            Success("AddUserPolicy", new { user.LoginId });
            var policy = Rows("GetUserPolicySetting", new { user.LoginId, user.SessionId, user.MobileNo }).Single();
            Assert.Equal(user.MobileNo, policy.GetProperty("MobileNo").GetString());
            Assert.False(policy.GetProperty("ShareMobileNo").GetBoolean());
        }

        [Fact]
        public void EditUserPolicySetting_changes_the_share_flags()
        {
            var user = NewUser();
            Success("AddUserPolicy", new { user.LoginId });
            Success("EditUserPolicySetting", new
            {
                user.MobileNo, ShareMobileNo = "true", ShareEmailId = "false", ShareOtherContactDetail = "TRUE",
                ShareMobileNoConfirm = "true", ShareEmailIdConfirm = "false", ShareOtherContactDetailConfirm = "false", user.LoginId, user.SessionId
            });
            var policy = Rows("GetUserPolicySetting", new { user.LoginId, user.SessionId, user.MobileNo }).Single();
            Assert.True(policy.GetProperty("ShareMobileNo").GetBoolean());
            Assert.False(policy.GetProperty("ShareEmailId").GetBoolean());
            Assert.True(policy.GetProperty("ShareOtherContactDetail").GetBoolean());
            Assert.True(policy.GetProperty("ShareMobileNoConfirm").GetBoolean());
            Assert.False(policy.GetProperty("ShareOtherContactDetailConfirm").GetBoolean());

            var other = NewUser();
            Error("SessionId Is Invalid.", "EditUserPolicySetting", new
            {
                user.MobileNo, ShareMobileNo = "false", ShareEmailId = "true", ShareOtherContactDetail = "false",
                ShareMobileNoConfirm = "false", ShareEmailIdConfirm = "true", ShareOtherContactDetailConfirm = "true", other.LoginId, other.SessionId
            });
            Error("SessionId Is Invalid.", "GetUserPolicySetting", new { other.LoginId, other.SessionId, user.MobileNo });
            // The refused edit must not have reset ShareMobileNo.
            Assert.True(Rows("GetUserPolicySetting", new { user.LoginId, user.SessionId, user.MobileNo }).Single().GetProperty("ShareMobileNo").GetBoolean());
        }
    }
}
