/*
 * The database, text-check and text-message jobs of CrossCountryController, through HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CrossCountryApplet.Data.Models;
using CrossCountryApplet.Data.Repositories;
using CrossCountryApplet.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using OffRoadModel;
using Xunit;

namespace CrossCountryApplet.Tests
{
    /// <summary>
    /// All tests share the fixture's one database, so each test uses its own OpenIds, such as
    /// users-1 or info-1, and looks up rows by them; other rows in a table may come from other
    /// tests.
    /// </summary>
    [Collection("app")]
    public class CrossCountryControllerTests
    {
        private readonly AppFixture app;

        public CrossCountryControllerTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Fails unless exactly one user comes back; a 204 reply carries no list and fails as well.
        /// </summary>
        private async Task<UserInfo> User(string openId)
        {
            return (await app.Get<List<UserInfo>>("GetUsersData?OpenID=" + openId)).Result.Single();
        }

        /// <summary>
        /// The add reply carries no id, so the new post is found by its content among the author's
        /// first 50 posts; the content must therefore be unique for that author.
        /// </summary>
        private async Task<int> AddPost(string openId, string content, string image)
        {
            Assert.Equal(200, (await app.Post<object>("AddOrModifyDynamic", new { OpenId = openId, Content = content, Image = image })).Code);
            return (await app.Get<List<DynamicList>>("GetDynamicList?PageSize=50&OpenID=" + openId)).Result.Single(d => d.Content == content).dynamicId;
        }

        [Fact]
        public async Task UsersDataSplitsTheVehicleLists()
        {
            // Types and plates are comma lists paired by position, so "Jeep,Tank 300" with "A1,B2"
            // gives Jeep/A1 and Tank 300/B2.
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "users-1", Name = "Li", VehicleType = "Jeep,Tank 300", LicensePlate = "A1,B2" });

            var user = await User("users-1");
            Assert.Equal(new[] { "Jeep/A1", "Tank 300/B2" }, user.Vehicle.Select(v => v.VehicleType + "/" + v.LicensePlate));
            // With fewer types than plates, the second plate is paired with a type that prints as
            // nothing.
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "users-2", VehicleType = "Jeep", LicensePlate = "A1,B2" });
            Assert.Equal(new[] { "Jeep/A1", "/B2" }, (await User("users-2")).Vehicle.Select(v => v.VehicleType + "/" + v.LicensePlate));
            // An empty OpenID is answered with 401 and an unknown one with 204, both as codes in
            // the body.
            Assert.Equal(401, (await app.Get<List<UserInfo>>("GetUsersData?OpenID=")).Code);
            Assert.Equal(204, (await app.Get<List<UserInfo>>("GetUsersData?OpenID=nobody")).Code);
        }

        [Fact]
        public async Task UserInfoIsCreatedThenEditedAndFirstAnswersEarnVotes()
        {
            Assert.Equal(200, (await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "info-1", Name = "Wang" })).Code);
            // The expected counts fit two votes for each field filled for the first time. Name
            // gives 2. Nickname, income and walkietalkie raise it to 8. In the next call only
            // Address is new, since Nickname was already set, giving 10. Then drivingage and
            // tirebrand raise it to 14.
            Assert.Equal(2, (await User("info-1")).Votes);

            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "info-1", Nickname = "w", income = 10.5, walkietalkie = "radio" });
            var user = await User("info-1");
            Assert.Equal(("w", 10.5, "radio", 8), (user.Nickname, user.income, user.walkietalkie, user.Votes));

            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "info-1", Nickname = "ww", Address = "Beijing" });
            user = await User("info-1");
            Assert.Equal(("ww", "Beijing", 10), (user.Nickname, user.Address, user.Votes));

            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "info-1", drivingage = "5", tirebrand = "BFG" });
            user = await User("info-1");
            Assert.Equal(("5", "BFG", 14), (user.drivingage, user.tirebrand, user.Votes));

            Assert.Equal(401, (await app.Post<object>("AddOrModifyUserInfo", new { Name = "no id" })).Code);
            Assert.Equal(409, (await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "info-2", Name = "gambling" })).Code);
            Assert.Equal(204, (await app.Get<List<UserInfo>>("GetUsersData?OpenID=info-2")).Code);
        }

        [Fact]
        public async Task PostIsAddedThenEdited()
        {
            var id = await AddPost("post-1", "first", "a.jpg");

            // The edit sends only id and Content, and the checks after it expect the image and
            // author from the first add to stay.
            Assert.Equal(200, (await app.Post<object>("AddOrModifyDynamic", new { id, Content = "edited" })).Code);
            var post = (await app.Get<RespnseDynamic>("GetUserDynamic?dynamicID=" + id)).Result.dynamic.Single();
            Assert.Equal(("edited", "a.jpg", "post-1"), (post.DY_Content, post.DY_Image, post.DY_OpenId));
            // A refused word in Content gives 409 for a new post too.
            Assert.Equal(409, (await app.Post<object>("AddOrModifyDynamic", new { OpenId = "post-1", Content = "narcotics" })).Code);
        }

        [Fact]
        public async Task UserDynamicGivesPostsWithImagesVotesRankingAuthorAndIstoVotes()
        {
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "dyn-1", Name = "Zhao" });
            var first = await AddPost("dyn-1", "one", "a.jpg,b.jpg,c.jpg");
            var second = await AddPost("dyn-1", "two", "d.jpg,e.jpg");
            await app.Post<object>("AddOrModifyVoteInfo", new { OpenId = "dyn-voter", ToOpenId = "dyn-1", dynamicId = second });

            var reply = await app.Get<RespnseDynamic>("GetUserDynamic?OpenID=dyn-1&PageSize=10");
            Assert.Equal(200, reply.Code);
            // The voted, later post comes first, and its DY_Ranking is the smaller number.
            Assert.Equal(new[] { second, first }, reply.Result.dynamic.Select(d => d.DY_dynamicId));
            // DY_Images is the comma list from Image, split into its parts in order.
            Assert.Equal(new[] { "a.jpg", "b.jpg", "c.jpg" }, reply.Result.dynamic[1].DY_Images);
            Assert.Equal(new[] { "d.jpg", "e.jpg" }, reply.Result.dynamic[0].DY_Images);
            // DY_Votes counts only the one vote given to the second post.
            Assert.Equal((1, 0), (reply.Result.dynamic[0].DY_Votes, reply.Result.dynamic[1].DY_Votes));
            Assert.True(reply.Result.dynamic[0].DY_Ranking < reply.Result.dynamic[1].DY_Ranking);
            Assert.Equal("Zhao", reply.Result.user.Single().Name);

            // IstoVotes is text: "1" for the OpenID that voted for that post, and "0" for one that
            // did not.
            Assert.Equal("1", (await app.Get<RespnseDynamic>($"GetUserDynamic?dynamicID={second}&OpenID=dyn-voter")).Result.IstoVotes);
            Assert.Equal("0", (await app.Get<RespnseDynamic>($"GetUserDynamic?dynamicID={second}&OpenID=dyn-other")).Result.IstoVotes);
            Assert.Equal(204, (await app.Get<RespnseDynamic>("GetUserDynamic?dynamicID=999999")).Code);
            using var scope = app.Services.CreateScope();
            // The repository itself gives an empty string, neither "1" nor "0", for a post that
            // does not exist.
            Assert.Equal("", scope.ServiceProvider.GetRequiredService<ICrossCountryRepository>().GetIstoVotes(999999, "dyn-voter"));
        }

        [Fact]
        public async Task DynamicListOrdersByVotesOrByTime()
        {
            var older = await AddPost("list-1", "older", "x.jpg,y.jpg");
            var newer = await AddPost("list-1", "newer", "");
            await app.Post<object>("AddOrModifyVoteInfo", new { OpenId = "list-voter", ToOpenId = "list-1", dynamicId = older });

            var byVotes = (await app.Get<List<DynamicList>>("GetDynamicList?OpenID=list-1&orderType=2")).Result;
            // orderType=2 puts the post with one vote ahead of the newer post with none; Image is
            // only the first entry of the comma list.
            Assert.Equal(new[] { older, newer }, byVotes.Select(d => d.dynamicId));
            Assert.Equal(("x.jpg", 1), (byVotes[0].Image, byVotes[0].Votes));
            var byTime = (await app.Get<List<DynamicList>>("GetDynamicList?OpenID=list-1&orderType=1")).Result;
            // orderType=1 is expected to give newest first; CreateTime is a string, so this check
            // compares text order.
            Assert.Equal(byTime.OrderByDescending(d => d.CreateTime).Select(d => d.dynamicId), byTime.Select(d => d.dynamicId));
            // An author with no posts gives 204.
            Assert.Equal(204, (await app.Get<List<DynamicList>>("GetDynamicList?OpenID=nobody")).Code);
        }

        [Fact]
        public async Task CommentsAreListedWithTheirAuthors()
        {
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "com-1", Name = "Sun" });
            var post = await AddPost("com-1", "for comments", "");
            await app.Post<object>("AddOrModifyUserComment", new { OpenId = "com-1", Dynamic = post.ToString(), Content = "nice" });
            await app.Post<object>("AddOrModifyUserComment", new { OpenId = "com-2", Dynamic = post.ToString(), Content = "agreed" });

            // Comments come back in the order they were added, each with its author's user list.
            var comments = (await app.Get<List<CommentData>>("GetUserCommentData?DynamicId=" + post)).Result;
            Assert.Equal(new[] { "nice", "agreed" }, comments.Select(c => c.Content));
            Assert.Equal("Sun", comments[0].user.Single().name);
            // com-2 has no user row, so its user is null rather than an empty list.
            Assert.Null(comments[1].user);
            // An empty DynamicId gives 401.
            Assert.Equal(401, (await app.Get<List<CommentData>>("GetUserCommentData?DynamicId=")).Code);
        }

        [Fact]
        public async Task CommentIsAddedThenEditedAndRefusedTextAnswers409()
        {
            // Comments point to their post by the post's id as text.
            var post = (await AddPost("com-3", "edit comments", "")).ToString();
            Assert.Equal(200, (await app.Post<object>("AddOrModifyUserComment", new { OpenId = "com-3", Dynamic = post, Content = "draft" })).Code);
            using (var scope = app.Services.CreateScope())
            {
                // No shown reply gives the comment's id, so it is read from the context directly;
                // the scope is disposed once the edit has been sent.
                var id = scope.ServiceProvider.GetRequiredService<OffRoadModelContext>().UserComment.Single(c => c.Dynamic == post).id;
                Assert.Equal(200, (await app.Post<object>("AddOrModifyUserComment", new { id, Content = "final" })).Code);
            }

            // Single shows that the edit replaced the comment's text and added no second comment.
            Assert.Equal("final", (await app.Get<List<CommentData>>("GetUserCommentData?DynamicId=" + post)).Result.Single().Content);
            Assert.Equal(409, (await app.Post<object>("AddOrModifyUserComment", new { OpenId = "com-3", Dynamic = post, Content = "赌博" })).Code);
        }

        [Fact]
        public async Task RankingListRanksByVotesWithTheCallersIsToVotes()
        {
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "rank-1", Name = "Qian" });
            var post = await AddPost("rank-1", "ranked", "r1.jpg,r2.jpg");
            await app.Post<object>("AddOrModifyVoteInfo", new { OpenId = "rank-voter", ToOpenId = "rank-1", dynamicId = post });

            // PageSize=1000 brings the posts of all tests into one page, so the post added here is
            // in it as long as fewer than 1000 exist.
            var list = (await app.Get<List<RankingList>>("GetRankingListData?OpenId=rank-voter&orderType=2&PageSize=1000")).Result;
            Assert.True(list.Count > 1);
            // With orderType=2 the list is expected in descending order of votes.
            Assert.Equal(list.OrderByDescending(r => r.Votes).Select(r => r.Votes), list.Select(r => r.Votes));
            var entry = list.Single(r => r.dynamicId == post);
            // Image holds one entry although the post has two images, and IsToVotes is 1 for the
            // OpenId that voted.
            Assert.Equal(("Qian", 1, 1, "r1.jpg", "ranked"), (entry.Name, entry.Votes, entry.IsToVotes, entry.Image.Single(), entry.dynamic));
            // Another caller sees 0 for the same post.
            Assert.Equal(0, (await app.Get<List<RankingList>>("GetRankingListData?OpenId=rank-other&PageSize=1000")).Result.Single(r => r.dynamicId == post).IsToVotes);
            // A page far past the end gives 204.
            Assert.Equal(204, (await app.Get<List<RankingList>>("GetRankingListData?OpenId=x&PageIndex=100000")).Code);
        }

        [Fact]
        public async Task VoteTakesOneFromTheVotersVotesAndAddsToItsToVotes()
        {
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "vote-1", Name = "Voter" });
            var post = await AddPost("vote-2", "voted", "");

            Assert.Equal(200, (await app.Post<object>("AddOrModifyVoteInfo", new { OpenId = "vote-1", ToOpenId = "vote-2", dynamicId = post })).Code);
            var voter = await User("vote-1");
            // The voter starts with the 2 votes that a first Name earns; casting one vote leaves 1
            // and raises ToVotes to 1.
            Assert.Equal((1, 1), (voter.Votes, voter.ToVotes));
            // An empty JSON body reaches the action because Program allows empty bodies, and the
            // action answers 401 in its reply.
            var response = await app.Client.PostAsync("api/CrossCountry/AddOrModifyVoteInfo", new StringContent("", Encoding.UTF8, "application/json"));
            Assert.Equal(401, (await response.Content.ReadFromJsonAsync<ResponseModel<object>>()).Code);
        }

        [Fact]
        public async Task ForwardingNumberCountsUp()
        {
            var post = await AddPost("fwd-1", "forwarded", "");

            Assert.Equal(200, (await app.Post<object>("ModifyForwardingNumber", new { DynamicId = post })).Code);
            await app.Post<object>("ModifyForwardingNumber", new { DynamicId = post });
            await app.Post<object>("AddOrModifyDynamic", new { id = post, Content = "edited" });
            // Two calls give 2, and a later edit of the post keeps the count.
            Assert.Equal(2, (await app.Get<RespnseDynamic>("GetUserDynamic?dynamicID=" + post)).Result.dynamic.Single().DY_ForwardingNumber);
            // DynamicId 0 gives 401.
            Assert.Equal(401, (await app.Post<object>("ModifyForwardingNumber", new { DynamicId = 0 })).Code);
        }

        [Fact]
        public async Task SmsCodeBindsThePhoneOnlyWithTheRightCode()
        {
            // Console output is redirected around the send because the text-message stub prints
            // the phone and template parameters there. SetOut affects the whole process, so it is
            // put back at once.
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            var sent = await app.Post<List<SMS>>("AuthenticationSMS", new { phoneNumber = "13800138000" });
            Console.SetOut(console);
            Assert.Equal(200, sent.Code);
            // Pulls the four-digit code out of the printed template parameters, which follow the
            // phone, the sign name and the template.
            var code = Regex.Match(printed.ToString(), "13800138000 .*\\{\"code\":\"([0-9]{4})\"\\}").Groups[1].Value;
            Assert.Matches("^[0-9]{4}$", code);
            // RequestId is a token whose decoded JSON must not hold the code written right before
            // the phone number.
            Assert.DoesNotContain(code + "13800138000", JwtHelper.DecodeJson(sent.RequestId));

            // Picks a code that always differs from the real one.
            var wrong = code == "0000" ? "1111" : "0000";
            // A wrong code gives 300 and creates no user.
            Assert.Equal(300, (await app.Post<List<SMS>>("SMSverificationbinding", new { phone = "13800138000", code = wrong, sent.RequestId, openId = "sms-1" })).Code);
            Assert.Equal(204, (await app.Get<List<UserInfo>>("GetUsersData?OpenID=sms-1")).Code);
            // The right code without an openId gives 400.
            Assert.Equal(400, (await app.Post<List<SMS>>("SMSverificationbinding", new { phone = "13800138000", code, sent.RequestId })).Code);
            // The right code with an openId and a name creates the user with that phone.
            Assert.Equal(200, (await app.Post<List<SMS>>("SMSverificationbinding", new { phone = "13800138000", code, sent.RequestId, openId = "sms-1", name = "Zhou" })).Code);
            var user = await User("sms-1");
            Assert.Equal(("13800138000", "Zhou"), (user.Mobile, user.Name));
            // Binding a user who already exists sets the phone and keeps their nickname and
            // vehicle type.
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = "sms-2", Name = "Zheng", Nickname = "z", VehicleType = "Jeep" });
            await app.Post<List<SMS>>("SMSverificationbinding", new { phone = "13800138000", code, sent.RequestId, openId = "sms-2" });
            user = await User("sms-2");
            Assert.Equal(("13800138000", "z", "Jeep"), (user.Mobile, user.Nickname, user.VehicleType));
            // An empty phone number gives 401.
            Assert.Equal(401, (await app.Post<List<SMS>>("AuthenticationSMS", new { phoneNumber = "" })).Code);
        }

        [Fact]
        public async Task SmsToANumberThatIsNoMobileIsNotSent()
        {
            // 12345 fails the stub's mobile-number test, and the stub answers status 400; the
            // reply is then not 200 and carries no token.
            var sent = await app.Post<List<SMS>>("AuthenticationSMS", new { phoneNumber = "12345" });
            Assert.NotEqual(200, sent.Code);
            Assert.Null(sent.RequestId);
        }

        [Fact]
        public async Task SafetyDetectionPassesPlainTextAndRefusesAListedWord()
        {
            // The check is posted to the controller's route with no action name and with istype=1
            // in the query.
            var plain = await app.Client.PostAsJsonAsync("api/CrossCountry?istype=1", new { content = "a drive in the desert" });
            Assert.Equal(200, (await plain.Content.ReadFromJsonAsync<ResponseModel<List<ISSafetyDetection>>>()).Code);
            var refused = await app.Client.PostAsJsonAsync("api/CrossCountry?istype=1", new { content = "some 色情 text" });
            Assert.Equal(409, (await refused.Content.ReadFromJsonAsync<ResponseModel<List<ISSafetyDetection>>>()).Code);
        }

        [Fact]
        public async Task WeatherForecastGivesFiveDays()
        {
            // This route is at the root, outside api/CrossCountry.
            var forecasts = await app.Client.GetFromJsonAsync<List<WeatherForecast>>("WeatherForecast");
            Assert.Equal(5, forecasts.Count);
            // Expects five entries, each with a temperature from -20 to 54 inclusive.
            Assert.All(forecasts, f => Assert.InRange(f.TemperatureC, -20, 54));
        }
    }
}
