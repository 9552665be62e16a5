/*
 * End-to-end tests for the donor-side operations: banners, service videos, donor registration and
 * listing, blood requests, and volunteer and coordinator flags. Each test builds its own data with
 * the Api helpers: services from NewService, logged-in users from NewUser, and direct table writes
 * through Sql. It then calls named operations through Rows, First, Success or Error. Names come
 * from Unique, so tests can share one database without their rows colliding. Several tests also
 * check that a session is refused when it does not belong to the registration or login named in
 * the request.
 */
using System.Linq;
using Xunit;
using static EventService.Tests.Api;

namespace EventService.Tests
{
    public class DonorTests
    {
        [Fact]
        public void GetAllBanner_lists_the_banners()
        {
            // A service is not needed here, because the plain banner list is not filtered by
            // service.
            var user = NewUser();
            string first = Unique("banner-") + ".jpg", second = Unique("banner-") + ".jpg";
            // Both banners are inserted straight into the table, so the test only checks how
            // GetAllBanner reads them back.
            Sql("INSERT INTO Banner (BannerImage) VALUES (@a), (@b)", ("@a", first), ("@b", second));
            // Other tests may leave banners behind, so the assertions below use Contains rather
            // than comparing the whole list.
            var images = Rows("GetAllBanner", new { user.LoginId, user.SessionId }).Select(b => b.GetProperty("BannerImage").GetString()).ToList();
            // The stored file name comes back prefixed with the images base URL, so a stored value
            // of "banner-….jpg" is answered as that URL followed by the same name.
            Assert.Contains("https://donations.example/images/" + first, images);
            Assert.Contains("https://donations.example/images/" + second, images);
        }

        [Fact]
        public void GetBannerServiceWise_lists_the_banners_of_the_service()
        {
            // A second service gets its own banner so the test can show that banners of other
            // services are filtered out.
            long service = NewService(Unique("Bannered ")), other = NewService(Unique("Plain "));
            var user = NewUser(service);
            Sql("INSERT INTO ServiceBanner (ServiceId, BannerImageName) VALUES (@s, @a), (@s, @b), (@o, @c)",
                ("@s", service), ("@o", other), ("@a", "one.jpg"), ("@b", "two.jpg"), ("@c", "other.jpg"));
            var images = Rows("GetBannerServiceWise", new { user.LoginId, user.SessionId, ServiceId = service.ToString() }).Select(b => b.GetProperty("BannerImageName").GetString());
            // Exact equality checks three things: only the two banners of this service appear,
            // they keep insertion order, and each is prefixed with the Service_Banner URL.
            Assert.Equal(new[] { "https://donations.example/Service_Banner/one.jpg", "https://donations.example/Service_Banner/two.jpg" }, images);
        }

        [Fact]
        public void GetVideoServiceWise_lists_the_videos_of_the_service_or_says_there_are_none()
        {
            long service = NewService(Unique("Filmed ")), other = NewService(Unique("Unfilmed "));
            var user = NewUser(service);
            // Only the first service gets videos; the second stays empty to exercise the
            // no-records answer.
            Sql("INSERT INTO Video (ServiceId, videolink) VALUES (@s, @a), (@s, @b)", ("@s", service), ("@a", "https://video.example/a"), ("@b", "https://video.example/b"));
            var links = Rows("GetVideoServiceWise", new { user.LoginId, user.SessionId, ServiceId = service.ToString() }).Select(v => v.GetProperty("videolink").GetString());
            // Unlike banners, video links are returned exactly as stored, with no prefix.
            Assert.Equal(new[] { "https://video.example/a", "https://video.example/b" }, links);
            // A service with no videos is answered with an error message, not an empty list.
            Error("No Records Found.", "GetVideoServiceWise", new { user.LoginId, user.SessionId, ServiceId = other.ToString() });
        }

        [Fact]
        public void Add_Donor_Save_adds_donors_counted_by_service_once_each()
        {
            long service = NewService(Unique("Blood "));
            var first = NewUser(service);
            var second = NewUser(service);
            // Weight and BloodGroup are sent as strings, as in every request here; "70.5" is read
            // back below as "70.50".
            Success("Add_Donor_Save", new { RegistartionId = first.RegistartionId.ToString(), ServiceId = service.ToString(), Weight = "70.5", BloodGroup = "B+", first.LoginId, first.SessionId });
            Success("Add_Donor_Save", new { RegistartionId = second.RegistartionId.ToString(), ServiceId = service.ToString(), Weight = "60", BloodGroup = "O-", second.LoginId, second.SessionId });
            // Registering the same registration for the same service a second time is refused, so
            // the listing below still holds one row for the first user.
            Error("Donor Already Registered.", "Add_Donor_Save", new { RegistartionId = first.RegistartionId.ToString(), ServiceId = service.ToString(), Weight = "70", BloodGroup = "B+", first.LoginId, first.SessionId });
            // The session belongs to the first user but the registration is a fresh one, so the
            // request is refused: a session may only register its own registration as a donor.
            Error("SessionId Is Invalid.", "Add_Donor_Save", new { RegistartionId = NewUser().RegistartionId.ToString(), ServiceId = service.ToString(), Weight = "70", BloodGroup = "B+", first.LoginId, first.SessionId });
            // The city is set after the donor is saved and holds an apostrophe and double quotes,
            // so the listing must join the current registration row and return such text
            // unchanged.
            Sql("UPDATE Registration SET City = @c WHERE RegistartionId = @r", ("@c", "St. John's \"Wood\""), ("@r", first.RegistartionId));

            var donors = Rows("Total_Donor_By_ServiceId", new { first.LoginId, first.SessionId, ServiceId = service.ToString() });
            // Each donor appears once, in the order they were added, with their contact number and
            // blood group, even after the refused duplicate and the refused foreign registration.
            Assert.Equal(new[] { first.MobileNo + " B+", second.MobileNo + " O-" }, donors.Select(d => d.GetProperty("ContactNO1").GetString() + " " + d.GetProperty("BloodGroup").GetString()));
            // The weight comes back with two decimal places, so 70.5 is read as "70.50".
            Assert.Equal("70.50", donors[0].GetProperty("Weight").GetString());
            Assert.Equal("St. John's \"Wood\"", donors[0].GetProperty("City").GetString());
        }

        [Fact]
        public void Get_Donor_Details_returns_the_donor_of_that_registration()
        {
            long service = NewService(Unique("Blood "));
            var user = NewUser(service);
            string registration = user.RegistartionId.ToString();
            Success("Add_Donor_Save", new { RegistartionId = registration, ServiceId = service.ToString(), Weight = "80", BloodGroup = "AB+", user.LoginId, user.SessionId });
            // The name is changed directly after saving, with quotes and an apostrophe, so the
            // details must come from the registration table and survive such characters.
            Sql("UPDATE Registration SET ContactPersonName = @n WHERE RegistartionId = @r", ("@n", "Ravi \"R\" D'Souza"), ("@r", user.RegistartionId));
            // Single asserts that exactly one donor row matches the registration and service.
            var donor = Rows("Get_Donor_Details", new { user.LoginId, user.SessionId, ServiceId = service.ToString(), RegistartionId = registration }).Single();
            Assert.Equal(registration, donor.GetProperty("RegistartionId").GetString());
            Assert.Equal("Ravi \"R\" D'Souza", donor.GetProperty("ContactPersonName").GetString());
            Assert.Equal("AB+", donor.GetProperty("BloodGroup").GetString());
        }

        [Fact]
        public void Donor_operations_refuse_a_wrong_SessionId()
        {
            var user = NewUser();
            // SessionId "x" matches no session, so the request fails before the ids are looked at.
            Error("SessionId Is Invalid.", "Add_Donor_Save", new { RegistartionId = "1", ServiceId = "1", Weight = "70", BloodGroup = "B+", user.LoginId, SessionId = "x" });
        }

        [Fact]
        public void Blood_requests_are_saved_listed_by_service_and_deleted()
        {
            long service = NewService(Unique("Blood bank "));
            var first = NewUser(service);
            var second = NewUser(service);
            string r1 = first.RegistartionId.ToString(), r2 = second.RegistartionId.ToString();
            // BloodRequestId "0" asks for a new request; the remarks contain quotes, a comma and a
            // newline, which must come back unchanged.
            Success("Add_Blood_Request_Save", new { BloodRequestId = "0", RegistartionId = r1, ServiceId = service.ToString(), Remarks = "Two \"O+\" units,\nurgent", first.LoginId, first.SessionId });
            Success("Add_Blood_Request_Save", new { BloodRequestId = "0", RegistartionId = r2, ServiceId = service.ToString(), Remarks = "Urgent", second.LoginId, second.SessionId });

            var requests = Rows("Total_Blood_Request_ServiceId", new { first.LoginId, first.SessionId, ServiceId = service.ToString() });
            // The second user's registration paired with the first user's session is refused, so
            // no third request is added.
            Error("SessionId Is Invalid.", "Add_Blood_Request_Save", new { BloodRequestId = "0", RegistartionId = r2, ServiceId = service.ToString(), Remarks = "Not theirs", first.LoginId, first.SessionId });
            // The list from before the refused call already shows both requests in insertion
            // order, joined here with their remarks.
            Assert.Equal(new[] { r1 + " Two \"O+\" units,\nurgent", r2 + " Urgent" }, requests.Select(r => r.GetProperty("RegistrationId").GetString() + " " + r.GetProperty("Remarks").GetString()));

            // The first row is the first user's request, because the list keeps insertion order.
            string id = requests[0].GetProperty("BloodRequestId").GetString();
            // The second user's session cannot act for the first user's registration.
            Error("SessionId Is Invalid.", "Delete_Blood_Request", new { BloodRequestId = id, RegistartionId = r1, second.LoginId, second.SessionId });
            // With the second user's own registration, the id still belongs to the first user's
            // request, so nothing is deleted and the service answers with this error.
            Error("Blood Request Not Deleted.", "Delete_Blood_Request", new { BloodRequestId = id, RegistartionId = r2, second.LoginId, second.SessionId });
            // Both refused deletes left the two requests in place.
            Assert.Equal(2, Rows("Total_Blood_Request_ServiceId", new { first.LoginId, first.SessionId, ServiceId = service.ToString() }).Length);
            Success("Delete_Blood_Request", new { BloodRequestId = id, RegistartionId = r1, first.LoginId, first.SessionId });
            requests = Rows("Total_Blood_Request_ServiceId", new { first.LoginId, first.SessionId, ServiceId = service.ToString() });
            // Only the second user's request remains after the owner's delete.
            Assert.Equal(new[] { r2 }, requests.Select(r => r.GetProperty("RegistrationId").GetString()));
        }

        [Fact]
        public void Volunteer_and_coordinator_flags_are_saved_and_read_back()
        {
            long service = NewService(Unique("Volunteering "));
            var user = NewUser(service);
            var request = new { user.LoginId, user.SessionId, ServiceId = service.ToString() };
            // Flags are sent as strings; "1" sets a flag and "0" clears it.
            Success("Add_Volunteer_Coordinator_Save", new { user.LoginId, user.SessionId, ServiceId = service.ToString(), IsVolunteer = "1", IsCoordinator = "0" });
            var flags = Rows("Get_Volunteer_Coordinator", request).Single();
            Assert.True(flags.GetProperty("IsVolunteer").GetBoolean());
            Assert.False(flags.GetProperty("IsCoordinator").GetBoolean());

            // Saving again overwrites the earlier flags. The assertions below show that "true"
            // does not set IsVolunteer: only "1" is read as set.
            Success("Add_Volunteer_Coordinator_Save", new { user.LoginId, user.SessionId, ServiceId = service.ToString(), IsVolunteer = "true", IsCoordinator = "1" });
            flags = Rows("Get_Volunteer_Coordinator", request).Single();
            Assert.False(flags.GetProperty("IsVolunteer").GetBoolean());
            Assert.True(flags.GetProperty("IsCoordinator").GetBoolean());
        }
    }
}
