/*
 * Helpers that drive the running service over HTTP and assert on its answers. Post does the double
 * JSON wrapping and unwrapping. First, Success, Error and Rows are built on it and each asserts
 * one answer shape. Unique, NewMobile and NewService make data that won't clash between tests.
 * NewUser chains registration, first password and login to give a ready session.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using MySqlConnector;
using Xunit;

namespace EventService.Tests
{
    // Posts to the running service as the app does: {"requestData":"<json>"} in, {"<Op>Result":"<json>"} out.
    static class Api
    {
        /// <summary>
        /// Two minutes allows for slow operations on a cold service before HttpClient gives up.
        /// </summary>
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        static readonly string Url = Environment.GetEnvironmentVariable("WCF_URL") ?? "http://127.0.0.1:8088/EventService.svc";
        /// <summary>
        /// The folder where the service writes its files, such as profile-images, read directly by
        /// tests.
        /// </summary>
        public static readonly string WebFolder = Path.Combine(Environment.GetEnvironmentVariable("WCF_RUN_DIR") ?? "/tmp/wcfhumanity", "web");
        /// <summary>
        /// Seeded from the clock modulo 10,000,000, so each run starts at a different value between
        /// 0 and 9,999,999. Interlocked makes increments distinct across tests running in parallel.
        /// </summary>
        static long next = DateTime.UtcNow.Ticks % 10000000;

        public static JsonElement Post(string op, object request)
        {
            // A string request such as "{}" is sent as-is; anything else is serialized with its
            // property names as written.
            string data = request as string ?? JsonSerializer.Serialize(request);
            // The inner JSON becomes a string value, giving {"requestData":"{...}"}.
            string body = JsonSerializer.Serialize(new { requestData = data });
            var response = Http.PostAsync(Url + "/" + op, new StringContent(body, Encoding.UTF8, "application/json")).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, op + ": " + text);
            // The Result property holds JSON as text, so it is parsed a second time.
            string result = JsonDocument.Parse(text).RootElement.GetProperty(op + "Result").GetString();
            return JsonDocument.Parse(result).RootElement;
        }

        /// <summary>
        /// Assumes the answer is a non-empty JSON array; anything else throws.
        /// </summary>
        public static JsonElement First(string op, object request) => Post(op, request)[0];

        public static void Success(string op, object request)
        {
            var answer = First(op, request);
            Assert.True(answer.GetProperty("Status").GetString() == "Success", op + ": " + answer);
        }

        public static void Error(string message, string op, object request)
        {
            var answer = Post(op, request);
            // Errors are read from the last element of the array, which holds Status and
            // StatusMsg.
            var last = answer[answer.GetArrayLength() - 1];
            Assert.Equal("error", last.GetProperty("Status").GetString());
            Assert.Equal(message, last.GetProperty("StatusMsg").GetString());
        }

        public static JsonElement[] Rows(string op, object request)
        {
            var answer = First(op, request);
            Assert.True(answer.TryGetProperty("responseData", out var rows), op + ": " + answer);
            return rows.EnumerateArray().ToArray();
        }

        public static string Unique(string prefix) => prefix + Interlocked.Increment(ref next);

        /// <summary>
        /// For example, next 1234567 becomes 1234568, "D9" pads it to "001234568", and the result
        /// is "9001234568", always ten digits.
        /// </summary>
        public static string NewMobile() => "9" + Interlocked.Increment(ref next).ToString("D9");

        public static long NewService(string name)
        {
            Success("AddService", new { ServiceID = "0", ServiceName = name, ServiceNameGuj = name + " ગુ" });
            // Single finds the new row by exact name; a name seen zero times or twice throws, and
            // Unique names prevent repeats.
            return Rows("GetAllService", "{}").Single(r => r.GetProperty("ServiceName").GetString() == name).GetProperty("ServiceId").GetInt64();
        }

        public static object Organization(string mobile, params long[] services) => new
        {
            RegistartionId = "0", OrgName = "Helping Hands", OrgAddress1 = "1 Main Road", OrgAddress2 = "Ward 4", OrgEstDate = "01/01/2000",
            ContactPersonName = "Ravi Patel", Address1 = "12 Park Street", Address2 = "Near Lake", State = "Gujarat", City = "Surat",
            Pincode = "395001", EmailId1 = "ravi@example.org", EmailId2 = "", ContactNO1 = mobile, ContactNO2 = "", DateOfBirth = "01/01/1980",
            Qualification = "BA", Gender = "M", Age = "44", Services = services.Select(s => new { ServiceID = s.ToString() }).ToArray()
        };

        // Registers an organisation with the services (at least one, as the app sends), sets its password and logs in.
        public static User NewUser(params long[] services)
        {
            string mobile = NewMobile();
            // The app always sends at least one service, so a fresh one is made when none is
            // given.
            if (services.Length == 0) services = new[] { NewService(Unique("Service ")) };
            Success("Add_Organization_Save", Organization(mobile, services));
            // No login exists yet, so the first password is set without a SessionId.
            Success("Change_Password", new { MobileNo = mobile, Password = "secret1", FirstTimePasswordChanged = "1" });
            var login = First("User_login", new { MobileNo = mobile, Password = "secret1" });
            return new User(mobile, login.GetProperty("LoginId").GetString(), login.GetProperty("SessionId").GetString());
        }

        /// <summary>
        /// Runs one statement with named parameters straight against the database, bypassing the
        /// service.
        /// </summary>
        public static void Sql(string sql, params (string, object)[] values)
        {
            using var connection = new MySqlConnection("Server=127.0.0.1;Port=3307;Database=wcfhumanity;User ID=wcfhumanity;Password=wcfhumanity");
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            foreach (var (name, value) in values) command.Parameters.AddWithValue(name, value);
            command.ExecuteNonQuery();
        }
    }

    record User(string MobileNo, string LoginId, string SessionId)
    {
        /// <summary>
        /// Posts GetProfileInfo on every read; the value is not cached.
        /// </summary>
        public long RegistartionId => Api.Rows("GetProfileInfo", new { LoginId, SessionId, MobileNo })[0].GetProperty("RegistartionId").GetInt64();
    }
}
