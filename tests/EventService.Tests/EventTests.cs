/*
 * Tests for the event operations: creating events for a logged-in user and for new organisations
 * or individuals, reading them by id, editing, deleting, listing by user, date and service,
 * sharing event text, and uploading event images. AddEvent is the common setup. It saves an event
 * through addevent_inside and then finds the new id by its unique title in GetAllEvent, so titles
 * must come from Unique. Event builds the fixed request body used everywhere, with an EventId of 0
 * to create and a real id to edit. Many tests use two users to check that one login can neither
 * see the other's contact details nor change the other's events.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using static EventService.Tests.Api;

namespace EventService.Tests
{
    public class EventTests
    {
        /// <summary>
        /// Dates are sent and read back as dd/MM/yyyy strings; a year on either side of today keeps
        /// the past and upcoming splits stable whatever day the tests run.
        /// </summary>
        static readonly string Past = DateTime.Today.AddYears(-1).ToString("dd/MM/yyyy"), Future = DateTime.Today.AddYears(1).ToString("dd/MM/yyyy");

        /// <summary>
        /// The contact values here are the ones later assertions expect, such as HandlerMobile1
        /// "9811111111" and EventCelebrateOrgMobile1 "9822222222". The empty second mobiles and
        /// emails are the optional fields.
        /// </summary>
        static object Event(string title, string date, long eventId = 0) => new
        {
            EventId = eventId.ToString(), EventDate = date, EventTitle = title, EventAddress = "Town Hall", OrgName = "Helping Hands",
            HandlerName = "Nisha", HandlerAddress = "3 Hill Road", HandlerMobile1 = "9811111111", HandlerMobile2 = "", HandlerEmail1 = "nisha@example.org",
            HandlerEmail2 = "", EventType = "Camp", NoOfMembers = "25", EventCelebrateOrgName = "Lions Club", EventCelebrateOrgAddress = "5 Club Road",
            EventCelebrateOrgMobile1 = "9822222222", EventCelebrateOrgMobile2 = "", EventCelebrateOrgEmail1 = "lions@example.org",
            EventCelebrateOrgEmail2 = "", EventDetails = "Free health check"
        };

        /// <summary>
        /// Beneficiaries are sent as an array of objects that each hold a BeneficialName.
        /// </summary>
        static object[] Names(params string[] names) => names.Select(n => (object)new { BeneficialName = n }).ToArray();

        /// <summary>
        /// Service ids are sent as strings in objects with a ServiceId key.
        /// </summary>
        static object[] Services(params long[] ids) => ids.Select(i => (object)new { ServiceId = i.ToString() }).ToArray();

        // Adds an event of the user with addevent_inside and returns its id.
        static long AddEvent(User user, string title, string date, long[] services, params string[] beneficials)
        {
            // The mobile number, login and session all belong to the same user. The event,
            // services and beneficiaries travel as three separate arrays in one request.
            Success("addevent_inside", new { user.MobileNo, user.LoginId, user.SessionId, Event = new[] { Event(title, date) }, Services = Services(services), Beneficials = Names(beneficials) });
            // GetAllEvent is called with an empty JSON object and lists events of every user, so
            // the new row is found by its unique title; Single fails if the title matched none or
            // more than one.
            return Rows("GetAllEvent", "{}").Single(e => e.GetProperty("EventTitle").GetString() == title).GetProperty("EventId").GetInt64();
        }

        /// <summary>
        /// The answer holds the event in responseData[0] together with ServiceDetails and
        /// BeneficialDetails arrays.
        /// </summary>
        static JsonElement ById(User user, long id) => First("GetEventById", new { user.LoginId, user.SessionId, EventId = id.ToString() });

        static long[] Ids(JsonElement[] rows) => rows.Select(r => r.GetProperty("EventId").GetInt64()).ToArray();

        [Fact]
        public void addevent_inside_saves_the_event_with_its_services_and_beneficiaries()
        {
            long s1 = NewService(Unique("Health ")), s2 = NewService(Unique("Food "));
            var user = NewUser(s1);
            // The title mixes quotes, an ampersand, an apostrophe and angle brackets, so the
            // store-and-read path must keep such text verbatim.
            string title = Unique("Health \"camp\" & Asha's <clinic> ");
            long id = AddEvent(user, title, Future, new[] { s1, s2 }, "Orphanage", "School");
            var answer = ById(user, id);
            var ev = answer.GetProperty("responseData")[0];
            Assert.Equal(title, ev.GetProperty("EventTitle").GetString());
            Assert.Equal("9811111111", ev.GetProperty("HandlerMobile1").GetString());
            Assert.Equal(Future, ev.GetProperty("EventDate").GetString());
            Assert.Equal("Lions Club", ev.GetProperty("EventCelebrateOrgName").GetString());
            // NoOfMembers is sent as the string "25" but comes back as a JSON number.
            Assert.Equal(25, ev.GetProperty("NoOfMembers").GetInt32());
            // Services come back in the order they were sent, under the key ServiceID.
            Assert.Equal(new[] { s1, s2 }, answer.GetProperty("ServiceDetails").EnumerateArray().Select(s => s.GetProperty("ServiceID").GetInt64()));
            Assert.Equal(new[] { "Orphanage", "School" }, answer.GetProperty("BeneficialDetails").EnumerateArray().Select(b => b.GetProperty("BeneficialName").GetString()));
        }

        [Fact]
        public void addevent_inside_takes_only_the_sessions_own_number_and_events()
        {
            var user = NewUser();
            var other = NewUser();
            // The other user owns an event so the test can try to overwrite it through
            // addevent_inside.
            long theirs = AddEvent(other, Unique("Theirs "), Future, new long[] { 1 }, "x");
            // Every request below uses this user's own login and session and varies only the
            // mobile number and the EventId.
            object Request(string mobile, long eventId) => new { MobileNo = mobile, user.LoginId, user.SessionId, Event = new[] { Event("Taken", Future, eventId) }, Services = Services(1), Beneficials = Names("x") };
            // Without a LoginId the request is refused before anything else is checked.
            Error("LoginId Is Missing", "addevent_inside", new { other.MobileNo, Event = new[] { Event("No login", Future) }, Services = Services(1), Beneficials = Names("x") });
            // A valid session paired with someone else's mobile number is refused.
            Error("SessionId Is Invalid.", "addevent_inside", Request(other.MobileNo, 0));
            // A nonzero EventId that belongs to another user is refused, so addevent_inside cannot
            // overwrite foreign events.
            Error("Event Not Created.", "addevent_inside", Request(user.MobileNo, theirs));
            // A mobile number that is not registered gives this message, double period included.
            Error("User Id Not Found..", "addevent_inside", Request(NewMobile(), 0));
            // After the refused calls the other user still has exactly their one event.
            Assert.Equal(new[] { theirs }, Ids(Rows("GetUserEvent", new { other.LoginId, other.SessionId, other.MobileNo })));
            // None of the refused requests created an event titled "Taken".
            Assert.DoesNotContain(Rows("GetAllEvent", "{}"), e => e.GetProperty("EventTitle").GetString() == "Taken");
        }

        [Fact]
        public void GetEventById_shows_phones_and_emails_to_others_only_as_the_owners_policy_shares()
        {
            var owner = NewUser();
            var other = NewUser();
            long id = AddEvent(owner, Unique("Contacts "), Future, new long[] { 1 }, "x");
            // The viewer is not the owner, and the owner has no sharing policy yet.
            var ev = ById(other, id).GetProperty("responseData")[0];
            // With no policy the handler's phone and the celebrating organisation's email come
            // back as empty strings, while names such as HandlerName stay visible.
            Assert.Equal("", ev.GetProperty("HandlerMobile1").GetString());
            Assert.Equal("", ev.GetProperty("EventCelebrateOrgEmail1").GetString());
            Assert.Equal("Nisha", ev.GetProperty("HandlerName").GetString());
            // The policy row has to exist before EditUserPolicySetting can change it.
            Success("AddUserPolicy", new { owner.LoginId });
            // Only mobile sharing is turned on, and each flag is given together with its
            // confirmation flag.
            Success("EditUserPolicySetting", new
            {
                owner.MobileNo, ShareMobileNo = "true", ShareEmailId = "false", ShareOtherContactDetail = "false",
                ShareMobileNoConfirm = "true", ShareEmailIdConfirm = "false", ShareOtherContactDetailConfirm = "false", owner.LoginId, owner.SessionId
            });
            ev = ById(other, id).GetProperty("responseData")[0];
            // With mobile sharing on, other logins now see the handler's phone, but email stays
            // hidden.
            Assert.Equal("9811111111", ev.GetProperty("HandlerMobile1").GetString());
            Assert.Equal("", ev.GetProperty("HandlerEmail1").GetString());
        }

        [Fact]
        public void addeventorganization_outside_registers_the_organisation_and_its_event()
        {
            string mobile = NewMobile(), title = Unique("Org event ");
            // Organization builds the registration body for a new organisation; the event and
            // beneficiary arrays are then added to it as JSON nodes.
            var request = JsonSerializer.SerializeToNode(Organization(mobile, NewService(Unique("Outside "))));
            request["Event"] = JsonSerializer.SerializeToNode(new[] { Event(title, Future) });
            request["Beneficials"] = JsonSerializer.SerializeToNode(Names("Village school"));
            Success("addeventorganization_outside", request.ToJsonString());
            // The new account is created with FirstTimePasswordChanged "0".
            Assert.Equal("0", First("check_valid_user", new { MobileNo = mobile }).GetProperty("FirstTimePasswordChanged").GetString());
            long id = Rows("GetAllEvent", "{}").Single(e => e.GetProperty("EventTitle").GetString() == title).GetProperty("EventId").GetInt64();
            // GetAllBeneficial returns EventId as a string, so the id is compared as text.
            Assert.Contains(Rows("GetAllBeneficial", "{}"), b => b.GetProperty("EventId").GetString() == id.ToString() && b.GetProperty("BeneficialName").GetString() == "Village school");
        }

        [Fact]
        public void addeventind_outside_registers_the_person_and_their_event()
        {
            string mobile = NewMobile(), title = Unique("Individual event ");
            // RegistartionId "0" registers a new person; the event is dated in the past, which
            // this route accepts.
            var request = new
            {
                RegistartionId = "0", ContactPersonName = "Asha Shah", Address1 = "5 Station Road", Address2 = "", State = "Gujarat", City = "Rajkot",
                Pincode = "360001", EmailId1 = "asha@example.org", EmailId2 = "", ContactNO1 = mobile, ContactNO2 = "", DateOfBirth = "02/03/1990",
                Qualification = "MA", Gender = "F", Age = "34", Services = new[] { new { ServiceID = NewService(Unique("Ind ")).ToString() } },
                Event = new[] { Event(title, Past) }, Beneficials = Names("Temple")
            };
            Success("addeventind_outside", request);
            // As with organisations, the new person starts with FirstTimePasswordChanged "0".
            Assert.Equal("0", First("check_valid_user", new { MobileNo = mobile }).GetProperty("FirstTimePasswordChanged").GetString());
            Assert.Contains(Rows("GetAllEvent", "{}"), e => e.GetProperty("EventTitle").GetString() == title && e.GetProperty("EventDate").GetString() == Past);

            // The second mobile and email of the event are optional.
            var ev = JsonSerializer.SerializeToNode(Event(title + " 2", Past)).AsObject();
            // Removing the keys leaves them absent rather than empty, which is the case this part
            // of the test covers.
            foreach (string field in new[] { "HandlerMobile2", "HandlerEmail2", "EventCelebrateOrgMobile2", "EventCelebrateOrgEmail2" }) ev.Remove(field);
            var second = JsonSerializer.SerializeToNode(request);
            // A fresh mobile number makes the second request register a separate person.
            second["ContactNO1"] = NewMobile();
            second["Event"] = new JsonArray(ev);
            Success("addeventind_outside", second.ToJsonString());
            Assert.Contains(Rows("GetAllEvent", "{}"), e => e.GetProperty("EventTitle").GetString() == title + " 2");
        }

        [Fact]
        public void A_bad_EventDate_is_refused()
        {
            var user = NewUser();
            // An ISO-style date is refused with the standard .NET date-parse message, because
            // EventDate must be in dd/MM/yyyy form.
            Error("String was not recognized as a valid DateTime.", "addevent_inside",
                new { user.MobileNo, user.LoginId, user.SessionId, Event = new[] { Event("Bad date", "2030-12-25") }, Services = Services(1), Beneficials = Names("x") });
        }

        [Fact]
        public void EditUserEvent_updates_the_event_and_replaces_its_services_and_beneficiaries()
        {
            long s1 = NewService(Unique("Before ")), s2 = NewService(Unique("After "));
            var user = NewUser(s1);
            long id = AddEvent(user, Unique("To edit "), Future, new[] { s1 }, "Old beneficiary");
            string title = Unique("Edited ");
            // Sending the existing id edits the event; the date moves from Future to Past.
            Success("EditUserEvent", new
            {
                user.MobileNo, user.LoginId, user.SessionId, Event = new[] { Event(title, Past, id) }, Services = Services(s2), Beneficials = Names("New one", "New two")
            });
            var answer = ById(user, id);
            Assert.Equal(title, answer.GetProperty("responseData")[0].GetProperty("EventTitle").GetString());
            Assert.Equal(Past, answer.GetProperty("responseData")[0].GetProperty("EventDate").GetString());
            // The old service is gone, not kept alongside the new one: services are replaced.
            Assert.Equal(new[] { s2 }, answer.GetProperty("ServiceDetails").EnumerateArray().Select(s => s.GetProperty("ServiceID").GetInt64()));
            // Beneficiaries are replaced as well, and the new ones come back in the order sent.
            Assert.Equal(new[] { "New one", "New two" }, answer.GetProperty("BeneficialDetails").EnumerateArray().Select(b => b.GetProperty("BeneficialName").GetString()));
        }

        [Fact]
        public void EditUserEvent_leaves_other_logins_and_their_events_alone()
        {
            var user = NewUser();
            var other = NewUser();
            long theirs = AddEvent(other, Unique("Not mine "), Future, new long[] { 1 }, "x");
            // Same pattern as the addevent_inside test: this user's session, with a chosen mobile
            // and event id.
            object Request(string mobile, long eventId) => new { MobileNo = mobile, user.LoginId, user.SessionId, Event = new[] { Event("Hijacked", Past, eventId) }, Services = Services(1), Beneficials = Names("y") };
            Error("SessionId Is Invalid.", "EditUserEvent", Request(other.MobileNo, 0));
            // Editing an event owned by another user is refused with "Event Not Updated.".
            Error("Event Not Updated.", "EditUserEvent", Request(user.MobileNo, theirs));
            Error("User Id Not Found..", "EditUserEvent", Request(NewMobile(), 0));
            Assert.Equal(new[] { theirs }, Ids(Rows("GetUserEvent", new { other.LoginId, other.SessionId, other.MobileNo })));
            // The title is unchanged, so none of the refused edits reached the other user's event.
            Assert.StartsWith("Not mine ", ById(other, theirs).GetProperty("responseData")[0].GetProperty("EventTitle").GetString());
        }

        [Fact]
        public void DeleteUserEvent_removes_the_event()
        {
            var user = NewUser();
            long id = AddEvent(user, Unique("To delete "), Future, new long[] { 1 }, "x");
            // DeleteUserEvent's Status is read directly and is the lowercase "success".
            Assert.Equal("success", First("DeleteUserEvent", new { user.LoginId, user.SessionId, EventId = id.ToString() }).GetProperty("Status").GetString());
            // After deletion the event can no longer be read, and a second delete finds nothing.
            Error("No Records Found.", "GetEventById", new { user.LoginId, user.SessionId, EventId = id.ToString() });
            Error("No Records Found.", "DeleteUserEvent", new { user.LoginId, user.SessionId, EventId = id.ToString() });

            var other = NewUser();
            long theirs = AddEvent(other, Unique("Kept "), Future, new long[] { 1 }, "x");
            // Deleting another user's event answers the same as deleting a missing one, and the
            // event survives.
            Error("No Records Found.", "DeleteUserEvent", new { user.LoginId, user.SessionId, EventId = theirs.ToString() });
            Assert.Equal(theirs, ById(other, theirs).GetProperty("responseData")[0].GetProperty("EventId").GetInt64());
        }

        [Fact]
        public void Event_operations_refuse_a_wrong_SessionId()
        {
            var user = NewUser();
            var other = NewUser();
            Error("SessionId Is Invalid.", "GetEventById", new { user.LoginId, SessionId = "x", EventId = "1" });
            // A valid session used with another user's mobile number is refused.
            Error("SessionId Is Invalid.", "GetUserEvent", new { other.LoginId, other.SessionId, user.MobileNo });
        }

        [Fact]
        public void ShareEventInfo_shares_what_the_policy_allows()
        {
            var user = NewUser();
            long id = AddEvent(user, Unique("Shared "), Future, new long[] { 1 }, "x");
            Success("AddUserPolicy", new { user.LoginId });
            Success("EditUserPolicySetting", new
            {
                user.MobileNo, ShareMobileNo = "true", ShareEmailId = "false", ShareOtherContactDetail = "false",
                ShareMobileNoConfirm = "true", ShareEmailIdConfirm = "false", ShareOtherContactDetailConfirm = "false", user.LoginId, user.SessionId
            });
            // The shared text is one string of Key:Value pairs, each followed by a comma, starting
            // with EventTitle.
            string text = First("ShareEventInfo", new { user.LoginId, user.SessionId, user.MobileNo, EventId = id.ToString() }).GetProperty("responseData").GetString();
            Assert.StartsWith("EventTitle:Shared ", text);
            Assert.Contains("EventDate:" + Future + ",", text);
            // Both mobile numbers are included because the owner shares mobile numbers.
            Assert.Contains("HandlerMobile1:9811111111,", text);
            Assert.Contains("EventCelebrateOrgMobile1:9822222222,", text);
            // Fields covered by email and other-contact sharing, which are both off, are left out
            // of the text entirely rather than sent blank.
            Assert.DoesNotContain("HandlerEmail1", text);
            Assert.DoesNotContain("HandlerAddress", text);

            var other = NewUser();
            Success("AddUserPolicy", new { other.LoginId });
            Success("EditUserPolicySetting", new
            {
                other.MobileNo, ShareMobileNo = "true", ShareEmailId = "true", ShareOtherContactDetail = "true",
                ShareMobileNoConfirm = "true", ShareEmailIdConfirm = "true", ShareOtherContactDetailConfirm = "true", other.LoginId, other.SessionId
            });
            // Another login asks for the same event with its own policy sharing everything.
            text = First("ShareEventInfo", new { other.LoginId, other.SessionId, other.MobileNo, EventId = id.ToString() }).GetProperty("responseData").GetString();
            Assert.StartsWith("EventTitle:Shared ", text);
            // The text for this login still starts with the title but contains no handler field at
            // all.
            Assert.DoesNotContain("Handler", text);
        }

        [Fact]
        public void GetUserEvent_lists_only_the_users_events()
        {
            var user = NewUser();
            var other = NewUser();
            long mine = AddEvent(user, Unique("Mine \"own\" "), Future, new long[] { 1 }, "x");
            AddEvent(other, Unique("Theirs "), Future, new long[] { 1 }, "x");
            // Only the user's own event is listed, even though another user added one at the same
            // time.
            Assert.Equal(new[] { mine }, Ids(Rows("GetUserEvent", new { user.LoginId, user.SessionId, user.MobileNo })));
        }

        [Fact]
        public void GetPastEvent_and_GetUpCommingEvent_split_events_by_date()
        {
            var user = NewUser();
            long past = AddEvent(user, Unique("Past \"camp\" "), Past, new long[] { 1 }, "x");
            long future = AddEvent(user, Unique("Future "), Future, new long[] { 1 }, "x");
            // Events of other tests also appear in these lists, so membership is checked instead
            // of exact equality.
            var pastIds = Ids(Rows("GetPastEvent", new { user.LoginId, user.SessionId }));
            var futureIds = Ids(Rows("GetUpCommingEvent", new { user.LoginId, user.SessionId }));
            Assert.Contains(past, pastIds);
            Assert.DoesNotContain(future, pastIds);
            Assert.Contains(future, futureIds);
            Assert.DoesNotContain(past, futureIds);
        }

        [Fact]
        public void Events_are_listed_by_service_and_split_by_date()
        {
            long service = NewService(Unique("Listed "));
            var user = NewUser(service);
            long past = AddEvent(user, Unique("Past "), Past, new[] { service }, "x");
            // The future event also belongs to service 1, so an event can belong to several
            // services.
            long future = AddEvent(user, Unique("Future "), Future, new[] { service, 1 }, "x");
            // An event that is only on service 1 must not appear in this service's lists.
            AddEvent(user, Unique("Elsewhere "), Future, new long[] { 1 }, "x");
            // GetEventByServiceId needs no login. It lists both of this service's events in id
            // order and leaves out the one on service 1.
            Assert.Equal(new[] { past, future }, Ids(Rows("GetEventByServiceId", new { ServiceId = service.ToString() })));
            var request = new { user.LoginId, user.SessionId, ServiceId = service.ToString() };
            // The past and upcoming lists for the service each hold exactly one of its two events.
            Assert.Equal(new[] { past }, Ids(Rows("GetPastEventByServiceId", request)));
            Assert.Equal(new[] { future }, Ids(Rows("GetUpCommingEventByServiceId", request)));
        }

        [Fact]
        public void GetAllBeneficial_lists_the_beneficiaries_of_every_event()
        {
            var user = NewUser();
            long id = AddEvent(user, Unique("Giving "), Future, new long[] { 1 }, "St. Mary's \"Shelter\"", "Clinic");
            // Filtering by EventId isolates this event's beneficiaries from those of other tests;
            // they come back in the order sent, with quotes and apostrophes intact.
            var names = Rows("GetAllBeneficial", "{}").Where(b => b.GetProperty("EventId").GetString() == id.ToString()).Select(b => b.GetProperty("BeneficialName").GetString());
            Assert.Equal(new[] { "St. Mary's \"Shelter\"", "Clinic" }, names);
        }

        [Fact]
        public void Event_images_are_uploaded_listed_and_deleted()
        {
            var user = NewUser();
            long id = AddEvent(user, Unique("Pictured "), Future, new long[] { 1 }, "x");
            var bytes = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 9, 8, 7 };
            // The image is sent as base64 with the owner's session.
            var upload = First("EventImageUpload", new { EventId = id.ToString(), EventImage = Convert.ToBase64String(bytes), user.LoginId, user.SessionId });
            Assert.Equal("Success", upload.GetProperty("Status").GetString());

            var image = Rows("EventImageGet", new { user.LoginId, user.SessionId, EventId = id.ToString() }).Single();
            // EventImageName carries a path whose last segment is the stored file name.
            string name = image.GetProperty("EventImageName").GetString().Split('/').Last();
            // The stored file name begins with the event id and an underscore.
            Assert.StartsWith(id + "_", name);
            // The file on disk under the web folder's event-images directory holds exactly the
            // uploaded bytes.
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(WebFolder, "event-images", name)));
            long imageId = image.GetProperty("EventImageId").GetInt64();
            // EventImageAllGet needs no login and includes the new image.
            Assert.Contains(Rows("EventImageAllGet", "{}"), i => i.GetProperty("EventImageId").GetInt64() == imageId);

            var other = NewUser();
            // A login that does not own the event cannot delete its image.
            Error("Event Image Not Delete.", "EventImageDelete", new { EventImageId = imageId.ToString(), other.LoginId, other.SessionId });
            Assert.Equal("Success", First("EventImageDelete", new { EventImageId = imageId.ToString(), user.LoginId, user.SessionId }).GetProperty("Status").GetString());
            // After the owner deletes it, the event has no images left.
            Error("No Records Found.", "EventImageGet", new { user.LoginId, user.SessionId, EventId = id.ToString() });
        }
    }
}
