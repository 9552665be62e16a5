/*
 * Tests for adding, listing, renaming and deleting services, and for the error messages given when
 * a required field is missing. Services come from NewService with Unique names, and the tests then
 * read them back through GetAllService, which needs no session, or GetAllServiceicon, which does.
 */
using System.Linq;
using Xunit;
using static EventService.Tests.Api;

namespace EventService.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void AddService_is_listed_by_GetAllService_and_GetAllServiceicon()
        {
            string name = Unique("Blood \"camp\" ");
            long id = NewService(name);
            var user = NewUser();
            // GetAllServiceicon spells the id key ServiceID, while GetAllService uses ServiceId.
            var row = Rows("GetAllServiceicon", new { user.LoginId, user.SessionId }).Single(r => r.GetProperty("ServiceID").GetInt64() == id);
            Assert.Equal(name, row.GetProperty("ServiceName").GetString());
            // The Gujarati name expected for a service made this way is its English name followed
            // by " ગુ".
            Assert.Equal(name + " ગુ", row.GetProperty("ServiceNameGuj").GetString());
        }

        [Fact]
        public void UpdateService_changes_the_names()
        {
            long id = NewService(Unique("Food "));
            // The new English name contains an ampersand, quotes and an apostrophe, and the
            // Gujarati name is non-ASCII text; both must round-trip unchanged.
            string name = Unique("Food & \"clean\" water's ");
            Success("UpdateService", new { ServiceID = id.ToString(), ServiceName = name, ServiceNameGuj = "ખોરાક" });
            var row = Rows("GetAllService", "{}").Single(r => r.GetProperty("ServiceId").GetInt64() == id);
            Assert.Equal(name, row.GetProperty("ServiceName").GetString());
            Assert.Equal("ખોરાક", row.GetProperty("ServiceNameGuj").GetString());
        }

        [Fact]
        public void DeleteService_removes_it()
        {
            long id = NewService(Unique("Clothes "));
            Success("DeleteService", new { ServiceID = id.ToString() });
            Assert.DoesNotContain(Rows("GetAllService", "{}"), r => r.GetProperty("ServiceId").GetInt64() == id);
        }

        [Fact]
        public void A_missing_field_is_answered_with_its_error()
        {
            // AddService without a ServiceID in the body is refused with "Service ID Missing".
            Error("Service ID Missing", "AddService", new { ServiceName = "x", ServiceNameGuj = "x" });
            // Leaving out ServiceNameGuj is named in the error.
            Error("Service Name Gujarati Missing", "UpdateService", new { ServiceID = "1", ServiceName = "x" });
            Error("Service ID Missing", "DeleteService", new { ServiceName = "x" });
        }

        [Fact]
        public void GetAllServiceicon_refuses_a_wrong_SessionId()
        {
            var user = NewUser();
            // A SessionId of "0" does not match the user's session.
            Error("SessionId Is Invalid.", "GetAllServiceicon", new { user.LoginId, SessionId = "0" });
        }
    }
}
