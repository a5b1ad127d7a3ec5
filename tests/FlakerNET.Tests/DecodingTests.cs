/*
 * Feeds hand-written JSON straight to JsonConvert for the library's model types, with no service
 * involved, and asserts how each field decodes. Each theory splices its InlineData value into the
 * JSON by string concatenation, so one test covers both the quoted and the unquoted form of a
 * value.
 */
using System;
using FlakerNET;
using Newtonsoft.Json;
using Xunit;

namespace FlakerNET.Tests
{
    // The service's quirks, read from JSON text through the public model classes.
    public class DecodingTests
    {
        [Theory]
        [InlineData("\"1\"", true)]
        [InlineData("1", true)]
        [InlineData("\"0\"", false)]
        public void FlagsReadOneAsTrue(string flag, bool expected)
        {
            // With flag "1" the text becomes {"has_photo":"1","has_link":"1","has_video":"1"}; all
            // three flags get the same raw value, so the test fails if any one of them decodes
            // differently.
            Entry entry = JsonConvert.DeserializeObject<Entry>("{\"has_photo\":" + flag + ",\"has_link\":" + flag + ",\"has_video\":" + flag + "}");

            Assert.Equal(new[] { expected, expected, expected }, new[] { entry.HasPhoto, entry.HasLink, entry.HasVideo });
        }

        [Theory]
        [InlineData("42")]
        [InlineData("\"42\"")]
        public void IdsAndTimestampsReadFromNumbersOrDigitStrings(string number)
        {
            // The same raw value fills both fields, so 42 and "42" must each give 42 for the id
            // and for the timestamp.
            Entry entry = JsonConvert.DeserializeObject<Entry>("{\"id\":" + number + ",\"timestamp\":" + number + "}");

            Assert.Equal(42, entry.Id);
            Assert.Equal(42, entry.Timestamp);
        }

        [Theory]
        [InlineData("f", Sex.Female)]
        [InlineData("m", Sex.Male)]
        [InlineData("u", Sex.Undefined)]
        [InlineData("M", Sex.Undefined)]
        public void SexCodes(string code, Sex expected)
        {
            // The upper-case "M" expects Undefined, so the code match is case-sensitive and an
            // unrecognised code falls back to Undefined instead of failing.
            Assert.Equal(expected, JsonConvert.DeserializeObject<User>("{\"sex\":\"" + code + "\"}").Sex);
        }

        [Fact]
        public void LinksReadAsAbsoluteUris()
        {
            Comment comment = JsonConvert.DeserializeObject<Comment>("{\"permalink\":\"http://flaker.pl/f/7#comment-1\",\"timestamp\":\"1364295422\"}");

            Assert.Equal(new Uri("http://flaker.pl/f/7#comment-1"), comment.Permalink);
            // The timestamp arrives as a quoted digit string here and must still decode to the
            // number.
            Assert.Equal(1364295422, comment.Timestamp);
        }

        [Fact]
        public void SamplesFromTheModelComments()
        {
            Site site = JsonConvert.DeserializeObject<Site>("{\"site_id\":33,\"site_user_id\":1,\"site_url\":\"http://example.com/\",\"site_name\":\"Example\",\"site_deleted\":\"0\",\"site_createdon\":1364295422}");
            Status status = JsonConvert.DeserializeObject<Status>("{\"code\":200,\"text\":\"OK\",\"info\":\"\"}");
            User user = JsonConvert.DeserializeObject<User>("{\"login\":\"username\",\"avatar\":\"http://static.flaker.pl/a.jpg\",\"url\":\"http://flaker.pl/username\",\"sex\":\"f\",\"action\":\"follow\"}");

            // Comparing tuples checks every field in one assertion; "site_deleted":"0" must read
            // as false, while site_createdon comes as a plain number.
            Assert.Equal((33, 1, new Uri("http://example.com/"), "Example", false, 1364295422), (site.Id, site.UserId, site.Url, site.Name, site.Deleted, site.CreatedOn));
            Assert.Equal((200, "OK", ""), (status.Code, status.Text, status.Info));
            Assert.Equal(("username", new Uri("http://static.flaker.pl/a.jpg"), new Uri("http://flaker.pl/username"), Sex.Female, "follow"), (user.Login, user.Avatar, user.Url, user.Sex, user.Action));
        }
    }
}
