/*
 * Runs the public calls of FlakerService against a local FlakerApiServer that is reached through
 * the process-wide proxy setting, and checks the results against that server's seed data.
 * StandInFixture is created once per test class through IClassFixture, so all tests in
 * ServiceTests share one mutable server state. Entries that AddEntry posts and any bookmark
 * changes stay visible to later tests, which is why some assertions filter ids or allow extra
 * ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using FlakerApi;
using FlakerNET;
using Xunit;

namespace FlakerNET.Tests
{
    /// <summary>Starts the stand-in service on a free loopback port, routes the library's requests to it and trusts its certificate.</summary>
    public sealed class StandInFixture : IDisposable
    {
        private readonly FlakerApiServer server;

        public StandInFixture()
        {
            // Port 0 lets the system choose a free loopback port; server.Port reads the port that
            // was actually bound, and the proxy setting needs it.
            server = new FlakerApiServer(Path.Combine(AppContext.BaseDirectory, "data.json"), 0);
            // Every request that uses the default proxy now goes to the server, which answers the
            // CONNECT for the API host.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", server.Port);
#pragma warning disable SYSLIB0014 // HttpWebRequest, which the library uses, still reads this setting.
            // The callback accepts a certificate only when it equals the server's own, and it
            // ignores the chain errors that a self-signed certificate raises.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => server.Certificate.Equals(certificate);
#pragma warning restore SYSLIB0014
        }

        public void Dispose()
        {
            // Stops the server after the class's last test. The static proxy setting and the
            // certificate callback stay in place.
            server.Dispose();
        }
    }

    // One test a job of FlakerService, against the seed in stubs/FlakerApi/data.json.
    public class ServiceTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// xUnit builds a new ServiceTests instance for each test, so this service without
        /// credentials is fresh every time while the server state is not.
        /// </summary>
        private readonly FlakerService anonymous = new FlakerService();

        private static int[] Ids(Entry[] entries)
        {
            return entries.Select(e => e.Id).ToArray();
        }

        [Fact]
        public void CheckAuthorization()
        {
            Assert.Equal(200, new FlakerService("alice", "secret").CheckAuthorization().Code);
            Assert.Equal(401, new FlakerService("alice", "wrong").CheckAuthorization().Code);
        }

        [Fact]
        public void AddEntry()
        {
            FlakerService alice = new FlakerService("alice", "secret");
            int length = 0, position = 0;

            alice.AddEntry("Plain text");
            alice.AddEntry("With a link", "http://example.org/a");
            // The progress callback records the last total and the last position it was given.
            alice.AddEntry("With a photo", "http://example.org/b", new MemoryStream(new byte[10000]), (l, p) => { length = l; position = p; });
            alice.AddEntry("Photo only", null, new MemoryStream(new byte[10]), null);
            // Wrong credentials must not throw, because the test goes on; the assertion below
            // checks that nothing was stored.
            new FlakerService("alice", "wrong").AddEntry("Not stored");

            Entry[] entries = anonymous.GetUserEntries("alice");
            Entry plain = entries.Single(e => e.Text == "Plain text");
            Entry link = entries.Single(e => e.Text == "With a link");
            Entry photo = entries.Single(e => e.Text == "With a photo");
            Entry photoOnly = entries.Single(e => e.Text == "Photo only");
            Assert.DoesNotContain(entries, e => e.Text == "Not stored");
            Assert.Equal((null, false, false, null), (plain.Link, plain.HasLink, plain.HasPhoto, plain.Source));
            Assert.Equal(("http://example.org/a", true, false), (link.Link, link.HasLink, link.HasPhoto));
            Assert.Equal(("http://example.org/b", true, true), (photo.Link, photo.HasLink, photo.HasPhoto));
            Assert.Equal((null, false, true), (photoOnly.Link, photoOnly.HasLink, photoOnly.HasPhoto));
            // The reported total is above the 10000 photo bytes, so it counts more than the file
            // alone. Position equal to length shows that the upload was reported as finished.
            Assert.True(length > 10000);
            Assert.Equal(length, position);
        }

        [Fact]
        public void GetEntry()
        {
            // AvatarsSize.Big turns the avatar into the bob_big.jpg address, and true asks for the
            // comments.
            Entry entry = anonymous.GetEntry(3, AvatarsSize.Big, true);

            Assert.Equal(("bob", new Uri("http://static.flaker.pl/avatars/bob_big.jpg"), true), (entry.User.Login, entry.User.Avatar, entry.HasVideo));
            Assert.Equal(new[] { "alice", "carol" }, entry.Comments.Select(c => c.User.Login));
            Assert.Null(entry.Comments[1].User.Avatar);
            // An unknown id gives an empty entries array, which the library returns as null.
            Assert.Null(anonymous.GetEntry(999));
        }

        [Fact]
        public void GetUser()
        {
            User user = anonymous.GetUser("bob");

            Assert.Equal(("bob", Sex.Male, new Uri("http://flaker.pl/bob"), new Uri("http://static.flaker.pl/avatars/bob_medium.jpg")), (user.Login, user.Sex, user.Url, user.Avatar));
        }

        [Fact]
        public void GetUserEntries()
        {
            Assert.Equal(new[] { 3 }, Ids(anonymous.GetUserEntries("bob", FlakerService.SourceLinks)));
            Assert.Equal(new[] { 1 }, Ids(anonymous.GetUserEntries("bob", "all", "coffee")));
            // Entries come newest first, so a limit of 2 keeps 5 and 3. In the next call, the
            // extra argument 1 moves the window by one entry, which gives 3 and 1.
            Assert.Equal(new[] { 5, 3 }, Ids(anonymous.GetUserEntries("bob", "all", FlakerService.TagAll, AvatarsSize.Small, false, 2)));
            Assert.Equal(new[] { 3, 1 }, Ids(anonymous.GetUserEntries("bob", "all", FlakerService.TagAll, AvatarsSize.Small, false, 2, 1)));
        }

        [Fact]
        public void GetTagsEntries()
        {
            int[] ids = Ids(anonymous.GetTagsEntries("alice"));

            // Only seeded ids count, so entries that AddEntry posts in the shared state do not
            // affect the result.
            Assert.Equal(new[] { 4, 3, 2 }, ids.Where(id => id <= 6));
        }

        [Fact]
        public void GetFollowingEntries()
        {
            Assert.Equal(new[] { 5, 3, 1 }, Ids(anonymous.GetFollowingEntries("carol")));
        }

        [Fact]
        public void GetFlakosphere()
        {
            int[] ids = Ids(anonymous.GetFlakosphere());
            Entry[] commented = anonymous.GetFlakosphere(FlakerService.SourceCommented, FlakerService.TagAll, AvatarsSize.Small, true);

            Assert.Equal(ids.OrderByDescending(id => id), ids);
            // Every seeded id from 1 to 6 must appear, and entries added by other tests are
            // allowed.
            Assert.Subset(ids.ToHashSet(), new[] { 1, 2, 3, 4, 5, 6 }.ToHashSet());
            Assert.Equal(new[] { 4, 3 }, Ids(commented));
            // The two commented entries carry 1 and 2 comments, in the same newest-first order.
            Assert.Equal(new[] { 1, 2 }, commented.Select(e => e.Comments.Length));
        }

        [Fact]
        public void GetStory()
        {
            Assert.Equal(new[] { 3, 2 }, Ids(anonymous.GetStory(5)));
        }

        [Fact]
        public void Search()
        {
            // An upper-case query still matches, because the server's search ignores case.
            Assert.Equal(new[] { 6, 1 }, Ids(anonymous.Search("COFFEE")));
        }

        [Fact]
        public void ListsOfAUser()
        {
            Assert.Equal(new[] { "bob", "carol" }, anonymous.GetFollowing("alice"));
            Assert.Equal(new[] { "alice", "carol" }, anonymous.GetFollowedby("bob"));
            // Tags come in the order they first appear in bob's entries, with each tag given once.
            Assert.Equal(new[] { "coffee", "video", "dotnet", "photo" }, anonymous.GetTags("bob"));
            Assert.Equal(new[] { 3, 4 }, anonymous.GetBookmarks("alice"));
        }

        [Fact]
        public void AddAndDeleteBookmark()
        {
            FlakerService carol = new FlakerService("carol", "carol123");

            // Setting a bookmark drops any earlier copy of the id and then appends it, so 5 ends
            // up after 1. Deleting it restores carol's list for the tests that come after.
            Assert.Equal(200, carol.AddBookmark(5).Code);
            Assert.Equal(new[] { 1, 5 }, anonymous.GetBookmarks("carol"));
            Assert.Equal(200, carol.DeleteBookmark(5).Code);
            Assert.Equal(new[] { 1 }, anonymous.GetBookmarks("carol"));
            Assert.Equal(404, carol.AddBookmark(999).Code);
        }

        [Fact]
        public void GetTracker()
        {
            Tracker tracker = anonymous.GetTracker(new Uri("http://example.com/article/1"), AvatarsSize.Small, 2);

            Assert.Equal((33, new Uri("http://example.com/")), (tracker.Site.Id, tracker.Site.Url));
            Assert.Equal(new[] { "alice", "bob" }, tracker.Users.Select(u => u.Login));
            Assert.Equal(new Uri("http://static.flaker.pl/avatars/alice_small.jpg"), tracker.Users[0].Avatar);
            Assert.Equal("follow", tracker.Users[1].Action);
        }
    }
}
