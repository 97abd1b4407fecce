/*
 * Exposes the off-road app's user, post, comment, vote and image operations on top of
 * ICrossCountryRepository. Most read methods build a LINQ expression filter, get back a JSON
 * string from the repository, deserialize it with Newtonsoft.Json into entity lists and copy the
 * rows into view models. A null from the repository is passed back as null. Writes go through the
 * generic Add, Modify and GetCount calls. A user's Votes balance ties the methods together:
 * profile edits add 2 per newly filled field (tracked in a UsersCode row), new accounts start at
 * 2, and casting a vote takes 1 away.
 */
using CrossCountryApplet.Data.Models;
using CrossCountryApplet.Data.Repositories;
using CrossCountryApplet.ViewModels;
using Newtonsoft.Json;
using OffRoadModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CrossCountryApplet.Services
{
    /// <summary>
    /// Holds no state besides the injected repository, so each call works only on what it reads
    /// back from the repository during that call.
    /// </summary>
    public class CrossCountryService : ICrossCountryService
    {
        #region 构造
        /// <summary>
        /// Set once in the constructor and used by every method here; all data access, counting,
        /// file saving and SMS sending goes through it.
        /// </summary>
        private readonly ICrossCountryRepository _CrossCountryRepository;
        /// <summary>
        /// Receives the repository from the caller, normally dependency injection; nothing here
        /// checks it for null, so a null repository only fails on the first method call.
        /// </summary>
        public CrossCountryService(ICrossCountryRepository CrossCountryRepository)
        {
            _CrossCountryRepository = CrossCountryRepository;
        }
        #endregion
        /// <summary>
        /// 发送短信认证
        /// 2020-10-3 
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public SMS AuthenticationSMS(string phoneNumber)
        {
            // Exceptions from the repository or the JSON parser are rethrown unchanged; the catch
            // adds no handling.
            try
            {
                //调取短信接口
                var json = _CrossCountryRepository.AuthenticationSMS(phoneNumber);
                // A null result means the SMS call gave nothing back, and the method then returns
                // null instead of an SMS object.
                if (json != null)
                {
                    // The useful payload is a JSON string nested in Common.Data, so it needs a
                    // second deserialization step beyond the repository's own response object.
                    var sms = JsonConvert.DeserializeObject<SMS>(json.Common.Data);
                    // Code is overwritten with the HTTP status number as text, so callers read the
                    // transport status here and not any code that came inside the JSON payload.
                    sms.Code = json.Common.HttpStatus.ToString();
                    // RequestId is filled from the response's top-level Code, not from the
                    // payload.
                    sms.RequestId = json.Code;
                    return sms;
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 查询用户个人信息
        /// 2020-10-3 
        /// </summary>
        /// <param name="OpenID"></param>
        /// <returns></returns>
        public List<UserInfo> GetUsersData(string OpenID)
        {
            try
            {
                // Passed as an expression tree and not as a compiled delegate, so the repository
                // receives the filter in a form it can inspect; it matches rows whose OpenId
                // equals the argument exactly.
                System.Linq.Expressions.Expression<System.Func<Users, bool>> f = u => u.OpenId == OpenID;
                var data = _CrossCountryRepository.GetUsersData(f);
                // Only null is treated as no data; an empty string goes on to the deserializer.
                if (data != null)
                {
                    // Numeric profile codes with 0 meaning not set are turned into strings, with 0
                    // becoming an empty string; for example age 35 becomes "35" and age 0 becomes
                    // "". Text and income fields are copied unchanged.
                    var users = JsonConvert.DeserializeObject<List<Users>>(data).Select(u => new UserInfo()
                    {
                        id = u.id,
                        Name = u.Name,
                        Image = u.Image,
                        Address = u.Address,
                        LicensePlate = u.LicensePlate,
                        OpenId = u.OpenId,
                        Mobile = u.Mobile,
                        Nickname = u.Nickname,
                        Sex = u.Sex == 0 ? "" : u.Sex.ToString(),
                        ToVotes = u.ToVotes,
                        VehicleType = u.VehicleType,
                        Votes = u.Votes,
                        age = u.age == 0 ? "" : u.age.ToString(),
                        income = u.income,
                        income_home = u.income_home,
                        interest = u.interest,
                        jobs = u.jobs == 0 ? "" : u.jobs.ToString(),
                        marriage = u.marriage == 0 ? "" : u.marriage.ToString(),
                        Brandofantijapaneseproducts = u.Brandofantijapaneseproducts,
                        chongfengyibrand = u.chongfengyibrand,
                        Clothingbrand = u.Clothingbrand,
                        uav = u.uav,
                        tirebrand = u.tirebrand,
                        vehiclerecorder = u.vehiclerecorder,
                        vehiclerefrigerator = u.vehiclerefrigerator,
                        walkietalkie = u.walkietalkie,
                        oilbrand = u.oilbrand,
                        Offroadcirclename = u.Offroadcirclename,
                        Ismodified = u.Ismodified,
                        Insurance = u.Insurance,
                        crosscountryeventsandtimes = u.crosscountryeventsandtimes,
                        crosscountrylevel = u.crosscountrylevel,
                        drivingage = u.drivingage == 0 ? "" : u.drivingage.ToString(),
                        favoriteoffroadroutes = u.favoriteoffroadroutes,
                        fueladditive = u.fueladditive,
                        heroesmeeting = u.heroesmeeting,
                        identitydescription = u.identitydescription,
                    }).ToList();
                    // Builds each user's Vehicle list from two parallel comma-separated strings,
                    // LicensePlate and VehicleType, pairing entries by position.
                    for (int i = 0; i < users.Count; i++)
                    {
                        // Every user gets a list, even one with no plates, so callers always
                        // receive a non-null, possibly empty Vehicle list.
                        users[i].Vehicle = new List<Vehicle>();
                        Vehicle vehicle = new Vehicle();
                        // Without a plate string no vehicles are created, even when VehicleType
                        // has values.
                        if (users[i].LicensePlate != null && users[i].LicensePlate != "")
                        {
                            var Platenumber = users[i].LicensePlate.Split(',');
                            // A null VehicleType becomes an empty array so the lookups below
                            // return null types instead of throwing.
                            var VehicleTypeCountSplit = users[i].VehicleType?.Split(',') ?? new string[0];
                            // The plate count decides how many vehicles are made; extra vehicle
                            // types beyond the number of plates are ignored.
                            for (int L = 0; L < Platenumber.Count(); L++)
                            {
                                vehicle = new Vehicle();
                                vehicle.LicensePlate = Platenumber[L];
                                // ElementAtOrDefault returns null when there are fewer types than
                                // plates: plates "A1,B2" with types "SUV" give (A1, SUV) and (B2,
                                // null).
                                vehicle.VehicleType = VehicleTypeCountSplit.ElementAtOrDefault(L);
                                users[i].Vehicle.Add(vehicle);
                            }
                        }
                    }
                    // Returns all matched users; for a single OpenId this is normally a list of
                    // one.
                    return users;
                }
                else
                {
                    // Null here means the repository returned null, which differs from an empty
                    // list.
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                // Rethrows to the caller; no logging or wrapping is done here.
                throw ex;
            }

        }
        /// <summary>
        /// 查询用户动态数据
        /// 2020-10-3 
        /// </summary>
        /// <param name="OpenId"></param>
        /// <returns></returns>
        private List<@dynamic> GetUserDynamic(string OpenId)
        {
            // Three filters are prepared up front: posts by this user, comments written by this
            // user, and votes received by this user.
            System.Linq.Expressions.Expression<System.Func<UserDynamic, bool>> f = u => u.OpenId == OpenId;
            // The comment filter matches on the commenter's OpenId, not on a post id, so it counts
            // every comment this user has written.
            System.Linq.Expressions.Expression<System.Func<UserComment, bool>> count = u => u.OpenId == OpenId;
            // Matches votes by the user who received them (ToOpenId), not by the voter.
            System.Linq.Expressions.Expression<System.Func<UserVoteInfo, bool>> Votes = u => u.ToOpenId == OpenId;
            // The repository returns the user's posts as a JSON string, or null.
            var data = _CrossCountryRepository.GetUserDynamic(f);
            if (data != null)
            {
                // Each post's two counts come from the user-wide filters above, so every post in
                // the list gets the same comment count and the same vote count; two count queries
                // are made per post.
                var dynamic = JsonConvert.DeserializeObject<List<UserDynamic>>(data).Select(u => new @dynamic
                {
                    DY_dynamicId = u.id,
                    DY_CommentCount = _CrossCountryRepository.GetCount<UserComment>(count),
                    DY_Content = u.Content,
                    DY_Image = u.Image,
                    DY_Votes = _CrossCountryRepository.GetCount<UserVoteInfo>(Votes)

                }).ToList();
                // The local is named dynamic through the @ escape, and it is the list of view
                // models, not the C# dynamic type.
                return dynamic;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 查询评论信息
        /// 2020-10-3 
        /// </summary>
        /// <param name="DynamicId"></param>
        /// <returns></returns>
        public List<CommentData> GetUserCommentData(string DynamicId)
        {
            try
            {
                // Selects comments by the post id stored in UserComment.Dynamic, compared as
                // strings.
                System.Linq.Expressions.Expression<System.Func<UserComment, bool>> r = f => f.Dynamic == DynamicId;
                var data = _CrossCountryRepository.GetUserCommentData(r);
                if (data != null)
                {
                    // CreateTime becomes a 16-character "yyyy-MM-dd HH:mm" string, dropping
                    // seconds, so sorting by it as text keeps minute order only.
                    var lisCommentData = JsonConvert.DeserializeObject<List<UserComment>>(data).Select(u => new CommentData
                    {
                        Content = u.Content,
                        CreateTime = u.CreateTime.ToString("yyyy-MM-dd HH:mm"),
                        Dynamic = u.Dynamic,
                        OpenId = u.OpenId
                    }).ToList();
                    // Looks up the author of each comment one at a time, making one user query per
                    // comment on top of the comment query.
                    foreach (var item in lisCommentData)
                    {
                        // The lambda captures the current loop item, so each filter matches that
                        // comment's own author.
                        System.Linq.Expressions.Expression<System.Func<Users, bool>> f = u => u.OpenId == item.OpenId;
                        var data1 = _CrossCountryRepository.GetUsersData(f);
                        // Both null and empty JSON count as no author data; the comment is still
                        // returned with a null user.
                        if (data1 != null && data1 != "")
                        {
                            // user is a list because the repository returns a list; it usually
                            // holds one entry with only the author's image, name and OpenId.
                            item.user = JsonConvert.DeserializeObject<List<Users>>(data1).Select(u => new CommentUser
                            {
                                image = u.Image,
                                name = u.Name,
                                OpenId = u.OpenId

                            }).ToList();
                        }
                        else
                        {
                            // A null user tells callers the author could not be found, unlike an
                            // empty list.
                            item.user = null;
                        }
                    }
                    // Comments keep the order the repository returned them in; nothing here sorts
                    // them.
                    return lisCommentData;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        /// <summary>
        /// 查询个人动态列表信息
        /// 2020-10-09 
        /// </summary>
        /// <returns></returns>
        public List<DynamicList> GetDynamicList(string OpenID, int PageIndex, int PageSize, int orderType)
        {                                      
            try
            {
                // Selects the posts written by OpenID; the paging and ordering are applied by the
                // repository.
                System.Linq.Expressions.Expression<System.Func<UserDynamic, bool>> f = u => u.OpenId == OpenID;//查询关键字
                // PageIndex, PageSize and orderType pass through unchanged, so their ranges and
                // what each orderType value means are decided by the repository.
                var data = _CrossCountryRepository.GetDynamicList(f, PageIndex, PageSize, orderType);//调用仓库，查询数据
                if (data != null)
                {
                    // The JSON already deserializes into DynamicList, and the Select copies it
                    // into fresh objects carrying only the six listed fields, so any other
                    // DynamicList property comes back with its default value.
                    var lisDynamicList = JsonConvert.DeserializeObject<List<DynamicList>>(data).Select(u => new DynamicList
                    {
                        Content = u.Content,//简介
                        CreateTime = u.CreateTime,//时间
                        dynamicId = u.dynamicId,//动态Id
                        Image = u.Image,//图片
                        Votes = u.Votes,//点赞人数
                        Openid=u.Openid
                    }).ToList();
                    // An empty page gives an empty list, not null.
                    return lisDynamicList;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        /// <summary>
        /// 获取排名列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public List<RankingList> GetRankingListData(string OpenId, int pageIndex, int pageSize,int orderType)
        {
            try
            {
                // Everything except deserialization is left to the repository: the filter on
                // OpenId, paging and ordering.
                var data = _CrossCountryRepository.GetRankingListData(OpenId, pageIndex, pageSize, orderType);
                if (data != null)
                {
                    // Deserialized straight into the view model with no copying, so every property
                    // present in the JSON reaches the caller.
                    var rankingLists = JsonConvert.DeserializeObject<List<RankingList>>(data);
                    return rankingLists;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 查询个人动态列表信息
        /// 2020-10-09 
        /// </summary>
        /// <param name="dynamicID"></param>
        /// <param name="OpenId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public RespnseDynamic GetUserDynamic(string dynamicID, string OpenId, int pageIndex, int pageSize)
        {
            try
            {
                // Declared here and assigned inside the projection, so a new filter is built for
                // each post.
                System.Linq.Expressions.Expression<System.Func<UserComment, bool>> count;
                // The lists start empty so a response always carries non-null lists once a post
                // query succeeded; a failed query still returns null.
                RespnseDynamic response = new RespnseDynamic();
                response.dynamic = new List<@dynamic>();
                response.user = new List<UserInfo>();
                // These two hold the id and author of the last post processed; they stay 0 and
                // empty when no posts come back.
                int dynamicid = 0;
                var oid = string.Empty;
                // The repository does the selection by post id, viewer OpenId and page; the
                // meaning of each parameter is decided there.
                var data = _CrossCountryRepository.GetUserDynamic(dynamicID, OpenId, pageIndex, pageSize);
                if (data != null)
                {
                    // _UserDynamic rows carry the Images, Ranking and ForwardingNumber fields that
                    // the plain UserDynamic projection elsewhere does not use.
                    var @dynamic = JsonConvert.DeserializeObject<List<_UserDynamic>>(data).Select(u => new @dynamic()
                    {
                        DY_OpenId = u.OpenId,
                        DY_dynamicId = u.id,
                        DY_CommentCount = _CrossCountryRepository.GetCount<UserComment>(count = f => f.Dynamic == dynamicID),
                        DY_Content = u.Content,
                        DY_Image = u.Image,
                        DY_Images = u.Images,
                        DY_CreateTime = u.CreateTime.ToString("yyyy-MM-dd HH:mm"),
                        DY_Ranking = u.Ranking,
                        DY_ForwardingNumber = u.ForwardingNumber

                    }).ToList();
                    // Votes are counted per post here, matching both the post's author as receiver
                    // and the post id, unlike the comment count above.
                    foreach (var item in @dynamic)
                    {
                        // The captured item makes each filter specific to the current post; this
                        // comparison uses the numeric post id, while the comment count above
                        // compares string ids.
                        System.Linq.Expressions.Expression<System.Func<UserVoteInfo, bool>> Votes = u => u.ToOpenId == item.DY_OpenId && u.dynamicId == item.DY_dynamicId;
                        item.DY_Votes = _CrossCountryRepository.GetCount<UserVoteInfo>(Votes);//点赞数量
                        // Overwritten on each pass, so after the loop these hold the last post's
                        // id and author and drive the user lookup and vote flag below.
                        dynamicid = item.DY_dynamicId;
                        oid = item.DY_OpenId;
                    }
                    // Refers to the local list declared with @dynamic, not the C# dynamic keyword.
                    response.dynamic = dynamic;
                    // Loads the author of the last post in the list; when the page mixes several
                    // authors only that last author is returned in response.user.
                    System.Linq.Expressions.Expression<System.Func<Users, bool>> Vehiclef = f => f.OpenId == oid;
                    var data2 = _CrossCountryRepository.GetUsersData(Vehiclef);
                    if (data2 != null)
                    {
                        // Same field mapping as GetUsersData, with 0 turned into "" for numeric
                        // codes, but no Vehicle list is built here, so Vehicle stays unset on
                        // these users.
                        var users = JsonConvert.DeserializeObject<List<Users>>(data2).Select(u => new UserInfo()//查询数据序列化到对象列表
                        {
                            id = u.id,
                            Name = u.Name,
                            Image = u.Image,
                            Address = u.Address,
                            LicensePlate = u.LicensePlate,
                            OpenId = u.OpenId,
                            Mobile = u.Mobile,
                            Nickname = u.Nickname,
                            Sex = u.Sex == 0 ? "" : u.Sex.ToString(),
                            ToVotes = u.ToVotes,
                            VehicleType = u.VehicleType,
                            Votes = u.Votes,
                            age = u.age == 0 ? "" : u.age.ToString(),
                            income = u.income,
                            income_home = u.income_home,
                            interest = u.interest,
                            jobs = u.jobs == 0 ? "" : u.jobs.ToString(),
                            marriage = u.marriage == 0 ? "" : u.marriage.ToString(),
                            favoriteoffroadroutes = u.favoriteoffroadroutes,
                            identitydescription = u.identitydescription,
                            heroesmeeting = u.heroesmeeting,
                            fueladditive = u.fueladditive,
                            drivingage = u.drivingage == 0 ? "" : u.drivingage.ToString(),
                            crosscountrylevel = u.crosscountrylevel,
                            crosscountryeventsandtimes = u.crosscountryeventsandtimes,
                            Insurance = u.Insurance,
                            Ismodified = u.Ismodified,
                            Brandofantijapaneseproducts = u.Brandofantijapaneseproducts,
                            chongfengyibrand = u.chongfengyibrand,
                            Clothingbrand = u.Clothingbrand,
                            Offroadcirclename = u.Offroadcirclename,
                            oilbrand = u.oilbrand,
                            tirebrand = u.tirebrand,
                            uav = u.uav,
                            vehiclerecorder = u.vehiclerecorder,
                            vehiclerefrigerator = u.vehiclerefrigerator,
                            walkietalkie = u.walkietalkie
                        }).ToList();
                        // When the author lookup returns null, user keeps the empty list created
                        // at the start.
                        response.user = users;

                    }
                    // Openid echoes the caller's OpenId, the viewer, not the author of the posts.
                    response.Openid = OpenId;
                    // Whether the viewer has voted is checked only for the last post's id; with no
                    // posts the id passed is 0.
                    response.IstoVotes = _CrossCountryRepository.GetIstoVotes(dynamicid, OpenId);
                    return response;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        /// <summary>
        /// 修改转发数量
        /// </summary>
        /// <param name="ForwardingNumber"></param>
        /// <returns></returns>
        public int ModifyForwardingNumber(ModifyForwardingNumber ForwardingNumber)
        {
            try
            {
                // Selects by numeric post id; an id that matches nothing leads to an empty list
                // below.
                System.Linq.Expressions.Expression<System.Func<UserDynamic, bool>> f = u => u.id == ForwardingNumber.DynamicId;

                // Uses the same post query as the private GetUserDynamic helper, but here with an
                // id filter instead of an author filter.
                var data = _CrossCountryRepository.GetUserDynamic(f);
                if (data != null)
                {
                    // Only these six fields are copied into the entity that is written back, so it
                    // carries no other post data.
                    var @dynamic = JsonConvert.DeserializeObject<List<UserDynamic>>(data).Select(u => new UserDynamic()
                    {
                        Content = u.Content,
                        CreateTime = u.CreateTime,
                        ForwardingNumber = u.ForwardingNumber,
                        id = u.id,
                        Image = u.Image,
                        OpenId = u.OpenId
                    }).ToList();
                    // Adds one forward to every matched post, for example ForwardingNumber 4
                    // becomes 5.
                    foreach (var item in @dynamic)
                    {
                        item.ForwardingNumber += 1;
                    }
                    // Only the first post is saved; if the query found no rows, indexing the empty
                    // list throws and the exception reaches the caller.
                    var result = _CrossCountryRepository.Modify<UserDynamic>(@dynamic[0]);
                    // A positive repository result, normally rows affected, is reported as 200;
                    // anything else as 0.
                    if (result > 0)
                    {
                        // This method returns HTTP-style numbers (200 or 0), unlike the other
                        // write methods, which return the repository's result directly.
                        return 200;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 修改/添加  用户个人信息
        /// 时间2020/10/02
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public int AddOrModifyUserInfo(UserInfo user)
        {
            try
            {

                // Starts as an empty, non-null Users whose OpenId is null, so if no stored user is
                // found the check below routes to the create branch.
                Users users = new Users();

                // Finds the stored profile by the caller's OpenId.
                System.Linq.Expressions.Expression<System.Func<Users, bool>> v = f => f.OpenId == user.OpenId;
                var data2 = _CrossCountryRepository.GetUsersData(v);//根据openId查询用户信息
                // Only null counts as not found; an empty JSON array would reach the index below
                // and throw.
                if (data2 != null)
                {
                    // Copies every stored field into a fresh Users, keeping numeric codes as
                    // numbers, so the merge below compares against stored values.
                    var userlist = JsonConvert.DeserializeObject<List<Users>>(data2).Select(u => new Users()//查询数据序列化到对象列表
                    {
                        id = u.id,
                        Name = u.Name,
                        Image = u.Image,
                        Address = u.Address,
                        LicensePlate = u.LicensePlate,
                        OpenId = u.OpenId,
                        Mobile = u.Mobile,
                        Nickname = u.Nickname,
                        Sex = u.Sex,
                        ToVotes = u.ToVotes,
                        VehicleType = u.VehicleType,
                        Votes = u.Votes,
                        age = u.age,
                        marriage = u.marriage,
                        interest = u.interest,
                        income_home = u.income_home,
                        jobs = u.jobs,
                        income = u.income,
                        favoriteoffroadroutes = u.favoriteoffroadroutes,
                        identitydescription = u.identitydescription,
                        heroesmeeting = u.heroesmeeting,
                        fueladditive = u.fueladditive,
                        drivingage = u.drivingage,
                        crosscountrylevel = u.crosscountrylevel,
                        crosscountryeventsandtimes = u.crosscountryeventsandtimes,
                        Insurance = u.Insurance,
                        Ismodified = u.Ismodified,
                        Brandofantijapaneseproducts = u.Brandofantijapaneseproducts,
                        chongfengyibrand = u.chongfengyibrand,
                        Clothingbrand = u.Clothingbrand,
                        Offroadcirclename = u.Offroadcirclename,
                        oilbrand = u.oilbrand,
                        tirebrand = u.tirebrand,
                        uav = u.uav,
                        vehiclerecorder = u.vehiclerecorder,
                        vehiclerefrigerator = u.vehiclerefrigerator,
                        walkietalkie = u.walkietalkie,
                    }).ToList();
                    // Only the first match is used; OpenId is treated as identifying one user.
                    users = userlist[0];
                }

                // UsersCode holds one 0/1 flag per profile field recording whether the reward for
                // filling that field has been given.
                UsersCode code = new UsersCode();
                // An existing user with a non-empty OpenId is updated; otherwise a new user is
                // created from the input.
                if (users != null && users.OpenId != null && users.OpenId != "")
                {
                    System.Linq.Expressions.Expression<System.Func<UsersCode, bool>> k = u => u.OpenId == user.OpenId;
                    // Unlike the user queries, this repository call returns typed objects, not
                    // JSON, so no deserialization is needed.
                    List<UsersCode> datacode = _CrossCountryRepository.GetUsersCode(k);
                    if (datacode != null)
                    {
                        // Takes the first flag row; when several exist for one OpenId the others
                        // are ignored.
                        code = datacode[0];
                    }
                    // An existing flag row selects the later-edit path. The test is against ""
                    // only, so a row with a null OpenId also takes this path; only a row whose
                    // OpenId is exactly "" falls to the first-edit path and reuses that row's
                    // flags.
                    if (datacode != null &&   code.OpenId != "")//第二次修改
                    {
                            // Makes sure the flag row carries the user's OpenId before it is
                            // saved.
                            code.OpenId = users.OpenId;
                            // Each field follows the same rule: a null or empty input leaves the
                            // stored value alone, so callers can send only the fields they want to
                            // change.
                            if (user.Image != null && user.Image != "")
                            {
                                users.Image = user.Image;
                            }
                            // The reward depends on the stored value being empty, not on the flag:
                            // stored null plus input "X" gives Votes +2 and sets the flag; a later
                            // change to "Y" just overwrites with no reward.
                            if (user.LicensePlate != null && user.LicensePlate != "")
                            {
                                if (users.LicensePlate == null || users.LicensePlate == "")
                                {
                                    users.Votes += 2;
                                    code.LicensePlate = 1;
                                }
                                users.LicensePlate = user.LicensePlate;
                            }
                            // Mobile, Name and Image are updated without any Votes reward.
                            if (user.Mobile != null && user.Mobile != "")
                            {
                                users.Mobile = user.Mobile;
                            }
                            if (user.Nickname != null && user.Nickname != "")
                            {
                                if (users.Nickname == null || users.Nickname == "")
                                {
                                    users.Votes += 2;
                                    code.Nickname = 1;
                                }
                                users.Nickname = user.Nickname;
                            }
                            if (user.Name != null && user.Name != "")
                            {
                                users.Name = user.Name;
                            }
                            // "0" is the stored code for not set, so it is treated like empty
                            // input; a non-numeric string makes Convert.ToInt32 throw a
                            // FormatException and nothing is saved.
                            if (user.Sex != null && user.Sex != "" && user.Sex != "0")
                            {
                                if (users.Sex == 0)
                                {
                                    users.Votes += 2;
                                    code.Sex = 1;
                                }
                                users.Sex = Convert.ToInt32(user.Sex);
                            }
                            if (user.VehicleType != null && user.VehicleType != "")
                            {
                                if (users.VehicleType == null || users.VehicleType == "")
                                {
                                    users.Votes += 2;
                                    code.VehicleType = 1;
                                }
                                users.VehicleType = user.VehicleType;
                            }
                            if (user.Address != null && user.Address != "")
                            {
                                if (users.Address == null || users.Address == "")
                                {
                                    users.Votes += 2;
                                    code.Address = 1;
                                }
                                users.Address = user.Address;
                            }
                            // Age is stored as an int; an input of "0" is ignored, and a first
                            // real value such as "30" adds 2 Votes.
                            if (user.age != null && user.age != "" && user.age != "0")
                            {
                                if (users.age == 0)
                                {
                                    users.Votes += 2;
                                    code.age = 1;
                                }
                                users.age = Convert.ToInt32(user.age);
                            }
                            // Income is numeric on both sides; in this path any nonzero input,
                            // negative values included, replaces the stored value, and the reward
                            // applies only when the stored income is 0.
                            if (user.income != 0)
                            {
                                if (users.income == 0)
                                {
                                    users.Votes += 2;
                                    code.income = 1;
                                }
                                users.income = user.income;
                            }
                            // Same numeric rule as income: nonzero input replaces, and a stored 0
                            // earns the reward.
                            if (user.income_home != 0)
                            {
                                if (users.income_home == 0)
                                {
                                    users.Votes += 2;
                                    code.income_home = 1;
                                }
                                users.income_home = user.income_home;
                            }
                            // interest is a string but "0" is treated as empty both in the input
                            // and in the stored value, so replacing a stored "0" earns the reward.
                            if (user.interest != null && user.interest != ""&&user.interest != "0")
                            {
                                if (users.interest == null || users.interest == "" || users.interest == "0")
                                {
                                    users.Votes += 2;
                                    code.interest = 1;
                                }
                                users.interest = user.interest;
                            }
                            // Stored as an int code; "0" and empty input are skipped, and
                            // Convert.ToInt32 throws on non-numeric text.
                            if (user.jobs != null && user.jobs != "" && user.jobs != "0")
                            {
                                if (users.jobs == 0)
                                {
                                    users.Votes += 2;
                                    code.jobs = 1;
                                }
                                users.jobs = Convert.ToInt32(user.jobs);
                            }
                            // Same int-code rule as jobs and age.
                            if (user.marriage != null && user.marriage != "" && user.marriage != "0")
                            {
                                if (users.marriage == 0)
                                {
                                    users.Votes += 2;
                                    code.marriage = 1;
                                }
                                users.marriage = Convert.ToInt32(user.marriage);
                            }
                            // Same int-code rule; only a first non-zero driving age earns the
                            // reward.
                            if (user.drivingage != null && user.drivingage != "" && user.drivingage != "0")
                            {
                                if (users.drivingage == 0)
                                {
                                    users.Votes += 2;
                                    code.drivingage = 1;
                                }
                                users.drivingage = Convert.ToInt32(user.drivingage);
                            }
                            // The remaining text fields all follow one pattern: non-empty input
                            // overwrites, and filling a field stored as null or empty adds 2 Votes
                            // and sets its flag.
                            if (user.identitydescription != null && user.identitydescription != "")
                            {
                                if (users.identitydescription == null || users.identitydescription == "")
                                {
                                    users.Votes += 2;
                                    code.identitydescription = 1;
                                }
                                users.identitydescription = user.identitydescription;
                            }
                            if (user.crosscountrylevel != null && user.crosscountrylevel != "")
                            {
                                if (users.crosscountrylevel == null || users.crosscountrylevel == "")
                                {
                                    users.Votes += 2;
                                    code.crosscountrylevel = 1;
                                }
                                users.crosscountrylevel = user.crosscountrylevel;
                            }
                            if (user.Offroadcirclename != null && user.Offroadcirclename != "")
                            {
                                if (users.Offroadcirclename == null || users.Offroadcirclename == "")
                                {
                                    users.Votes += 2;
                                    code.Offroadcirclename = 1;
                                }
                                users.Offroadcirclename = user.Offroadcirclename;
                            }
                            if (user.crosscountryeventsandtimes != null && user.crosscountryeventsandtimes != "")
                            {
                                if (users.crosscountryeventsandtimes == null || users.crosscountryeventsandtimes == "")
                                {
                                    users.Votes += 2;
                                    code.crosscountryeventsandtimes = 1;
                                }
                                users.crosscountryeventsandtimes = user.crosscountryeventsandtimes;
                            }
                            if (user.heroesmeeting != null && user.heroesmeeting != "")
                            {
                                if (users.heroesmeeting == null || users.heroesmeeting == "")
                                {
                                    users.Votes += 2;
                                    code.heroesmeeting = 1;
                                }
                                users.heroesmeeting = user.heroesmeeting;
                            }
                            if (user.favoriteoffroadroutes != null && user.favoriteoffroadroutes != "")
                            {
                                if (users.favoriteoffroadroutes == null || users.favoriteoffroadroutes == "")
                                {
                                    users.Votes += 2;
                                    code.favoriteoffroadroutes = 1;
                                }
                                users.favoriteoffroadroutes = user.favoriteoffroadroutes;
                            }
                            // Ismodified is a string here, so the same text rule applies to it
                            // rather than a boolean check.
                            if (user.Ismodified != null && user.Ismodified != "")
                            {
                                if (users.Ismodified == null || users.Ismodified == "")
                                {
                                    users.Votes += 2;
                                    code.Ismodified = 1;
                                }
                                users.Ismodified = user.Ismodified;
                            }
                            if (user.Insurance != null && user.Insurance != "")
                            {
                                if (users.Insurance == null || users.Insurance == "")
                                {
                                    users.Votes += 2;
                                    code.Insurance = 1;
                                }
                                users.Insurance = user.Insurance;
                            }
                            if (user.tirebrand != null && user.tirebrand != "")
                            {
                                if (users.tirebrand == null || users.tirebrand == "")
                                {
                                    users.Votes += 2;
                                    code.tirebrand = 1;
                                }
                                users.tirebrand = user.tirebrand;
                            }
                            if (user.oilbrand != null && user.oilbrand != "")
                            {
                                if (users.oilbrand == null || users.oilbrand == "")
                                {
                                    users.Votes += 2;
                                    code.oilbrand = 1;
                                }
                                users.oilbrand = user.oilbrand;
                            }
                            if (user.fueladditive != null && user.fueladditive != "")
                            {
                                if (users.fueladditive == null || users.fueladditive == "")
                                {
                                    users.Votes += 2;
                                    code.fueladditive = 1;
                                }
                                users.fueladditive = user.fueladditive;
                            }
                            if (user.uav != null && user.uav != "")
                            {
                                if (users.uav == null || users.uav == "")
                                {
                                    users.Votes += 2;
                                    code.uav = 1;
                                }
                                users.uav = user.uav;
                            }
                            if (user.walkietalkie != null && user.walkietalkie != "")
                            {
                                if (users.walkietalkie == null || users.walkietalkie == "")
                                {
                                    users.Votes += 2;
                                    code.walkietalkie = 1;
                                }
                                users.walkietalkie = user.walkietalkie;
                            }
                            if (user.chongfengyibrand != null && user.chongfengyibrand != "")
                            {
                                if (users.chongfengyibrand == null || users.chongfengyibrand == "")
                                {
                                    users.Votes += 2;
                                    code.chongfengyibrand = 1;
                                }
                                users.chongfengyibrand = user.chongfengyibrand;
                            }
                            if (user.Clothingbrand != null && user.Clothingbrand != "")
                            {
                                if (users.Clothingbrand == null || users.Clothingbrand == "")
                                {
                                    users.Votes += 2;
                                    code.Clothingbrand = 1;
                                }
                                users.Clothingbrand = user.Clothingbrand;
                            }
                            if (user.Brandofantijapaneseproducts != null && user.Brandofantijapaneseproducts != "")
                            {
                                if (users.Brandofantijapaneseproducts == null || users.Brandofantijapaneseproducts == "")
                                {
                                    users.Votes += 2;
                                    code.Brandofantijapaneseproducts = 1;
                                }
                                users.Brandofantijapaneseproducts = user.Brandofantijapaneseproducts;
                            }
                            if (user.vehiclerecorder != null && user.vehiclerecorder != "")
                            {
                                if (users.vehiclerecorder == null || users.vehiclerecorder == "")
                                {
                                    users.Votes += 2;
                                    code.vehiclerecorder = 1;
                                }
                                users.vehiclerecorder = user.vehiclerecorder;
                            }
                            if (user.vehiclerefrigerator != null && user.vehiclerefrigerator != "")
                            {
                                if (users.vehiclerefrigerator == null || users.vehiclerefrigerator == "")
                                {
                                    users.Votes += 2;
                                    code.vehiclerefrigerator = 1;
                                }
                                users.vehiclerefrigerator = user.vehiclerefrigerator;
                            }
                            // The flag row is saved before the user row, and the result of this
                            // save is not checked; a failure here still lets the user update go
                            // ahead.
                            _CrossCountryRepository.Modify<UsersCode>(code);

                    }
                    else //第一次修改
                    {
                        // First-edit path: rewards are decided by the flags, and a new UsersCode
                        // has all flags at 0, so every field supplied in this call earns 2 Votes
                        // regardless of what is already stored.
                        users.Image = user.Image != null && user.Image != "" ? user.Image : users.Image;
                        if (user.LicensePlate != null && user.LicensePlate != "")
                        {
                            // Checks the flag, not the stored plate, unlike the later-edit path;
                            // for example a first edit sending plate, nickname and age "30" adds 6
                            // Votes.
                            if (code.LicensePlate == 0)
                            {
                                users.Votes += 2;
                                code.LicensePlate = 1;
                            }
                            users.LicensePlate = user.LicensePlate;
                        }
                        // Mobile and Name are copied without reward, as in the later-edit path.
                        if (user.Mobile != null && user.Mobile != "")
                        {
                            users.Mobile = user.Mobile;
                        }
                        if (user.Name != null && user.Name != "")
                        {
                            users.Name = user.Name;
                        }
                        if (user.Nickname != null && user.Nickname != "")
                        {
                            if (code.Nickname == 0)
                            {
                                users.Votes += 2;
                                code.Nickname = 1;
                            }
                            users.Nickname = user.Nickname;
                        }
                        // Unlike the later-edit path, "0" is not excluded here, so Sex "0" earns
                        // the reward and stores 0.
                        if (user.Sex != null && user.Sex != "")
                        {
                            if (code.Sex == 0)
                            {
                                users.Votes += 2;
                                code.Sex = 1;
                            }
                            users.Sex = Convert.ToInt32(user.Sex);
                        }
                        if (user.VehicleType != null && user.VehicleType != "")
                        {
                            if (code.VehicleType == 0)
                            {
                                users.Votes += 2;
                                code.VehicleType = 1;
                            }
                            users.VehicleType = user.VehicleType;
                        }
                        // age still skips "0" in this path.
                        if (user.age != null && user.age != "" && user.age != "0")
                        {
                            if (code.age == 0)
                            {
                                users.Votes += 2;
                                code.age = 1;
                            }
                            users.age = Convert.ToInt32(user.age);
                        }
                        // This path needs a positive income; zero or negative input is ignored.
                        if (user.income > 0)
                        {
                            if (code.income == 0)
                            {
                                users.Votes += 2;
                                code.income = 1;
                            }
                            users.income = user.income;
                        }
                        // The Convert.ToInt32 call converts an int to an int and has no effect on
                        // the value.
                        if (user.income_home > 0)
                        {
                            if (code.income_home == 0)
                            {
                                users.Votes += 2;
                                code.income_home = 1;
                            }
                            users.income_home = Convert.ToInt32(user.income_home);
                        }
                        // interest has no "0" exclusion in this path, so "0" is stored and
                        // rewarded.
                        if (user.interest != null && user.interest != "")
                        {
                            if (code.interest == 0)
                            {
                                users.Votes += 2;
                                code.interest = 1;
                            }
                            users.interest = user.interest;
                        }
                        // jobs keeps the "0" exclusion in this path.
                        if (user.jobs != null && user.jobs != "" && user.jobs != "0")
                        {
                            if (code.jobs == 0)
                            {
                                users.Votes += 2;
                                code.jobs = 1;
                            }
                            users.jobs = Convert.ToInt32(user.jobs);
                        }
                        // marriage has no "0" exclusion here, so "0" earns the reward; non-numeric
                        // text makes Convert.ToInt32 throw.
                        if (user.marriage != null && user.marriage != "")
                        {
                            if (code.marriage == 0)
                            {
                                users.Votes += 2;
                                code.marriage = 1;
                            }
                            users.marriage = Convert.ToInt32(user.marriage);
                        }

                        // drivingage keeps the "0" exclusion here.
                        if (user.drivingage != null && user.drivingage != ""&& user.drivingage != "0")
                        {
                            if (code.drivingage == 0)
                            {
                                users.Votes += 2;
                                code.drivingage = 1;
                            }
                            users.drivingage = Convert.ToInt32(user.drivingage);
                        }
                        // From here on the text fields follow the flag-based rule: non-empty input
                        // overwrites and earns 2 Votes when its flag is still 0.
                        if (user.identitydescription != null && user.identitydescription != "")
                        {
                            if (code.identitydescription == 0)
                            {
                                users.Votes += 2;
                                code.identitydescription = 1;
                            }
                            users.identitydescription = user.identitydescription;
                        }
                        if (user.crosscountrylevel != null && user.crosscountrylevel != "")
                        {
                            if (code.crosscountrylevel == 0)
                            {
                                users.Votes += 2;
                                code.crosscountrylevel = 1;
                            }
                            users.crosscountrylevel = user.crosscountrylevel;
                        }
                        if (user.Offroadcirclename != null && user.Offroadcirclename != "")
                        {
                            if (code.Offroadcirclename == 0)
                            {
                                users.Votes += 2;
                                code.Offroadcirclename = 1;
                            }
                            users.Offroadcirclename = user.Offroadcirclename;
                        }
                        if (user.crosscountryeventsandtimes != null && user.crosscountryeventsandtimes != "")
                        {
                            if (code.crosscountryeventsandtimes == 0)
                            {
                                users.Votes += 2;
                                code.crosscountryeventsandtimes = 1;
                            }
                            users.crosscountryeventsandtimes = user.crosscountryeventsandtimes;
                        }
                        if (user.heroesmeeting != null && user.heroesmeeting != "")
                        {
                            if (code.heroesmeeting == 0)
                            {
                                users.Votes += 2;
                                code.heroesmeeting = 1;
                            }
                            users.heroesmeeting = user.heroesmeeting;
                        }
                        if (user.favoriteoffroadroutes != null && user.favoriteoffroadroutes != "")
                        {
                            if (code.favoriteoffroadroutes == 0)
                            {
                                users.Votes += 2;
                                code.favoriteoffroadroutes = 1;
                            }
                            users.favoriteoffroadroutes = user.favoriteoffroadroutes;
                        }
                        if (user.Ismodified != null && user.Ismodified != "")
                        {
                            if (code.Ismodified == 0)
                            {
                                users.Votes += 2;
                                code.Ismodified = 1;
                            }
                            users.Ismodified = user.Ismodified;
                        }
                        if (user.Insurance != null && user.Insurance != "")
                        {
                            if (code.Insurance == 0)
                            {
                                users.Votes += 2;
                                code.Insurance = 1;
                            }
                            users.Insurance = user.Insurance;
                        }
                        if (user.tirebrand != null && user.tirebrand != "")
                        {
                            if (code.tirebrand == 0)
                            {
                                users.Votes += 2;
                                code.tirebrand = 1;
                            }
                            users.tirebrand = user.tirebrand;
                        }
                        if (user.oilbrand != null && user.oilbrand != "")
                        {
                            if (code.oilbrand == 0)
                            {
                                users.Votes += 2;
                                code.oilbrand = 1;
                            }
                            users.oilbrand = user.oilbrand;
                        }
                        if (user.fueladditive != null && user.fueladditive != "")
                        {
                            if (code.fueladditive == 0)
                            {
                                users.Votes += 2;
                                code.fueladditive = 1;
                            }
                            users.fueladditive = user.fueladditive;
                        }
                        if (user.uav != null && user.uav != "")
                        {
                            if (code.uav == 0)
                            {
                                users.Votes += 2;
                                code.uav = 1;
                            }
                            users.uav = user.uav;
                        }
                        if (user.chongfengyibrand != null && user.chongfengyibrand != "")
                        {
                            if (code.chongfengyibrand == 0)
                            {
                                users.Votes += 2;
                                code.chongfengyibrand = 1;
                            }
                            users.chongfengyibrand = user.chongfengyibrand;
                        }
                        if (user.Clothingbrand != null && user.Clothingbrand != "")
                        {
                            if (code.Clothingbrand == 0)
                            {
                                users.Votes += 2;
                                code.Clothingbrand = 1;
                            }
                            users.Clothingbrand = user.Clothingbrand;
                        }
                        if (user.Brandofantijapaneseproducts != null && user.Brandofantijapaneseproducts != "")
                        {
                            if (code.Brandofantijapaneseproducts == 0)
                            {
                                users.Votes += 2;
                                code.Brandofantijapaneseproducts = 1;
                            }
                            users.Brandofantijapaneseproducts = user.Brandofantijapaneseproducts;
                        }
                        if (user.vehiclerecorder != null && user.vehiclerecorder != "")
                        {
                            if (code.vehiclerecorder == 0)
                            {
                                users.Votes += 2;
                                code.vehiclerecorder = 1;
                            }
                            users.vehiclerecorder = user.vehiclerecorder;
                        }
                        if (user.vehiclerefrigerator != null && user.vehiclerefrigerator != "")
                        {
                            if (code.vehiclerefrigerator == 0)
                            {
                                users.Votes += 2;
                                code.vehiclerefrigerator = 1;
                            }
                            users.vehiclerefrigerator = user.vehiclerefrigerator;
                        }
                        if (user.walkietalkie != null && user.walkietalkie != "")
                        {
                            if (code.walkietalkie == 0)
                            {
                                users.Votes += 2;
                                code.walkietalkie = 1;
                            }
                            users.walkietalkie = user.walkietalkie;
                        }
                        // Reset so that a row loaded from the query above does not pass its id
                        // into the Add.
                        code.id = 0;
                        // Links the flag row to the user; it takes the stored user's OpenId, which
                        // equals the input OpenId because of the lookup filter.
                        code.OpenId = users.OpenId;
                         // Creates the flag row so the next edit takes the later-edit path; the
                         // Add result is not checked.
                         _CrossCountryRepository.Add<UsersCode>(code);
                    }
                   
                    // Both edit paths save the merged user here and return the repository's
                    // result, normally rows affected.
                    var result1 = _CrossCountryRepository.Modify<Users>(users);
                    return result1;
                }
                else
                {
                    // No stored user was found; a user is created only when the input carries an
                    // OpenId, otherwise 0 is returned.
                    if (user.OpenId != null && user.OpenId != "")
                    {
                        // Each fallback below reads from this fresh object, so an empty input
                        // field leaves the default value, null for strings and 0 for numbers.
                        users = new Users();
                        users.id = 0;
                        users.Image = user.Image != null && user.Image != "" ? user.Image : users.Image;
                        users.LicensePlate = user.LicensePlate != null && user.LicensePlate != "" ? user.LicensePlate : users.LicensePlate;
                        users.Mobile = user.Mobile != null && user.Mobile != "" ? user.Mobile : users.Mobile;
                        users.Name = user.Name != null && user.Name != "" ? user.Name : users.Name;
                        users.Nickname = user.Nickname != null && user.Nickname != "" ? user.Nickname : users.Nickname;
                        users.OpenId = user.OpenId != null && user.OpenId != "" ? user.OpenId : users.OpenId;
                        // Numeric codes are parsed with Convert.ToInt32; empty input gives 0 and
                        // non-numeric text throws before anything is added.
                        users.Sex = user.Sex != null && user.Sex != "" ? Convert.ToInt32(user.Sex) : 0;
                        users.VehicleType = user.VehicleType != null && user.VehicleType != "" ? user.VehicleType : users.VehicleType;
                        // A new account starts with a flat balance of 2 Votes, whatever fields are
                        // supplied, and no UsersCode row is created, so the first edit after this
                        // takes the first-edit path.
                        users.Votes = 2;
                        users.age = user.age != null && user.age != "" ? Convert.ToInt32(user.age) : 0;
                        // Income values are copied as given, zero and negatives included, because
                        // no check is applied here.
                        users.income = user.income;
                        users.income_home = user.income_home;
                        users.interest = user.interest != null && user.interest != "" ? user.interest : users.interest;
                        users.jobs = user.jobs != null && user.jobs != "" ? Convert.ToInt32(user.jobs) : 0;
                        users.marriage = user.marriage != null && user.marriage != "" ? Convert.ToInt32(user.marriage) : 0;
                        users.drivingage = user.drivingage != null && user.drivingage != "" ? Convert.ToInt32(user.drivingage) : 0;
                        users.identitydescription = user.identitydescription != null && user.identitydescription != "" ? user.identitydescription : users.identitydescription;
                        users.crosscountrylevel = user.crosscountrylevel != null && user.crosscountrylevel != "" ? user.crosscountrylevel : users.crosscountrylevel;
                        users.Offroadcirclename = user.Offroadcirclename != null && user.Offroadcirclename != "" ? user.Offroadcirclename : users.Offroadcirclename;
                        users.crosscountryeventsandtimes = user.crosscountryeventsandtimes != null && user.crosscountryeventsandtimes != "" ? user.crosscountryeventsandtimes : users.crosscountryeventsandtimes;
                        users.heroesmeeting = user.heroesmeeting != null && user.heroesmeeting != "" ? user.heroesmeeting : users.heroesmeeting;
                        users.favoriteoffroadroutes = user.favoriteoffroadroutes != null && user.favoriteoffroadroutes != "" ? user.favoriteoffroadroutes : users.favoriteoffroadroutes;
                        users.Ismodified = user.Ismodified != null && user.Ismodified != "" ? user.Ismodified : users.Ismodified;
                        users.Insurance = user.Insurance != null && user.Insurance != "" ? user.Insurance : users.Insurance;
                        users.tirebrand = user.tirebrand != null && user.tirebrand != "" ? user.tirebrand : users.tirebrand;
                        users.oilbrand = user.oilbrand != null && user.oilbrand != "" ? user.oilbrand : users.oilbrand;
                        users.fueladditive = user.fueladditive != null && user.fueladditive != "" ? user.fueladditive : users.fueladditive;
                        users.uav = user.uav != null && user.uav != "" ? user.uav : users.uav;
                        users.chongfengyibrand = user.chongfengyibrand != null && user.chongfengyibrand != "" ? user.chongfengyibrand : users.chongfengyibrand;
                        users.Clothingbrand = user.Clothingbrand != null && user.Clothingbrand != "" ? user.Clothingbrand : users.Clothingbrand;
                        users.Brandofantijapaneseproducts = user.Brandofantijapaneseproducts != null && user.Brandofantijapaneseproducts != "" ? user.Brandofantijapaneseproducts : users.Brandofantijapaneseproducts;
                        users.vehiclerecorder = user.vehiclerecorder != null && user.vehiclerecorder != "" ? user.vehiclerecorder : users.vehiclerecorder;
                        users.vehiclerefrigerator = user.vehiclerefrigerator != null && user.vehiclerefrigerator != "" ? user.vehiclerefrigerator : users.vehiclerefrigerator;
                        users.walkietalkie = user.walkietalkie != null && user.walkietalkie != "" ? user.walkietalkie : users.walkietalkie;
                        // Returns the repository's Add result directly.
                        var result1 = _CrossCountryRepository.Add<Users>(users);
                        return result1;
                    }
                    else
                    {
                        // 0 signals that neither a stored user nor an OpenId to create one was
                        // available.
                        return 0;
                    }
                    
                }                
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        /// <summary>
        /// 修改动态/添加
        /// 发布/添加动态信息
        /// 时间 2020/10/3
        /// </summary>
        /// <param name="Dynamic"></param>
        /// <returns></returns>
        public int AddOrModifyDynamic(UserDynamic Dynamic)
        {
            try
            {

                // Starts as an empty post whose OpenId is null, so with no stored post the check
                // below goes to the create branch.
                UserDynamic userDynamic = new UserDynamic(); //创建类对象
                // Matches the stored post by numeric id; for a new post the id is usually one that
                // matches nothing.
                System.Linq.Expressions.Expression<System.Func<UserDynamic, bool>> f = m => m.id == Dynamic.id;//查询条件

                var data = _CrossCountryRepository.GetUserDynamic(f); //根据id查询是否存在动态信息
                if (data != null)
                {
                    // Copies the stored post, keeping CreateTime and ForwardingNumber so the
                    // update does not reset them.
                    var dynamics = JsonConvert.DeserializeObject<List<UserDynamic>>(data).Select(u => new UserDynamic()
                    {
                        id = u.id,
                        Content = u.Content,
                        Image = u.Image,
                        CreateTime = u.CreateTime,
                        OpenId = u.OpenId,
                        ForwardingNumber = u.ForwardingNumber
                    }).ToList();//查询到对应对象转换成List后给类对象赋值
                    // Only the first match is used; an empty JSON array here would throw on the
                    // index.
                    userDynamic = dynamics[0];
                }
                // A stored post with an OpenId is updated; otherwise the input is inserted as a
                // new post.
                if (userDynamic != null && userDynamic.OpenId != null && userDynamic.OpenId != "")//如果存在则修改
                {

                    // Each field is replaced only when the input has a non-empty value, otherwise
                    // the stored value is kept; the author can be changed by passing a different
                    // OpenId.
                    userDynamic.id = Dynamic.id;//赋值对应需要修改的字段，没有修改内容则赋值原数据
                    userDynamic.Image = Dynamic.Image != null && Dynamic.Image != "" ? Dynamic.Image : userDynamic.Image;
                    userDynamic.Content = Dynamic.Content != null && Dynamic.Content != "" ? Dynamic.Content : userDynamic.Content;
                    userDynamic.OpenId = Dynamic.OpenId != null && Dynamic.OpenId != "" ? Dynamic.OpenId : userDynamic.OpenId;
                    // Returns the repository's Modify result.
                    var result1 = _CrossCountryRepository.Modify<UserDynamic>(userDynamic);
                    return result1;
                }
                else
                {

                    // A new post needs an author; without an OpenId nothing is added and 0 is
                    // returned.
                    if (Dynamic.OpenId != null && Dynamic.OpenId != "")
                    {
                        userDynamic = new UserDynamic();
                        // The input id is passed to Add unchanged; whether 0 or a set id is
                        // accepted is decided by the repository.
                        userDynamic.id = Dynamic.id;
                        userDynamic.Image = Dynamic.Image != null && Dynamic.Image != "" ? Dynamic.Image : userDynamic.Image;
                        userDynamic.Content = Dynamic.Content != null && Dynamic.Content != "" ? Dynamic.Content : userDynamic.Content;
                        // The creation time is the server's local clock at insert;
                        // ForwardingNumber keeps its default.
                        userDynamic.CreateTime = DateTime.Now;
                        userDynamic.OpenId = Dynamic.OpenId != null && Dynamic.OpenId != "" ? Dynamic.OpenId : userDynamic.OpenId;
                        // Returns the repository's Add result.
                        var result = _CrossCountryRepository.Add<UserDynamic>(userDynamic);
                        return result;
                    }
                    else
                    {
                        return 0;
                    }
                   
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 查询评论信息，修改或添加
        /// 时间 2020/10/3
        /// </summary>
        /// <param name="comment"></param>
        /// <returns>Int</returns>
        public int AddOrModifyUserComment(UserComment comment)
        {
            try
            {
                // Starts empty with a null OpenId so that when no stored comment is found the
                // check below creates one.
                UserComment userComment = new UserComment();
                // Looks up the comment by numeric id, using the same repository query that
                // GetUserCommentData uses with a post filter.
                System.Linq.Expressions.Expression<System.Func<UserComment, bool>> f = m => m.id == comment.id;//查询条件

                var data = _CrossCountryRepository.GetUserCommentData(f); //根据id查询是否存在评论信息
                if (data != null)
                {
                    // Copies the stored comment so CreateTime survives the update.
                    var comments = JsonConvert.DeserializeObject<List<UserComment>>(data).Select(u => new UserComment()
                    {
                        id = u.id,
                        Content = u.Content,
                        Dynamic = u.Dynamic,
                        CreateTime = u.CreateTime,
                        OpenId = u.OpenId,
                    }).ToList();
                    // Only the first match is used.
                    userComment = comments[0];
                }
                // An existing comment with an author is updated field by field; empty input keeps
                // the stored value.
                if (userComment != null && userComment.OpenId != null && userComment.OpenId != "")//如果存在则修改
                {
                    userComment.id = comment.id;
                    userComment.Content = comment.Content != null && comment.Content != "" ? comment.Content : userComment.Content;
                    userComment.OpenId = comment.OpenId != null && comment.OpenId != "" ? comment.OpenId : userComment.OpenId;
                    // A comment can be moved to another post by passing a different Dynamic id.
                    userComment.Dynamic = comment.Dynamic != null && comment.Dynamic != "" ? comment.Dynamic : userComment.Dynamic;
                    // Returns the repository's Modify result.
                    var result1 = _CrossCountryRepository.Modify<UserComment>(userComment);
                    return result1;
                }
                else
                {
                    // Only empty strings are rejected here; a null OpenId or Dynamic passes this
                    // check and the field stays null in the new comment.
                    if (comment.OpenId != "" && comment.Dynamic != "")
                    {
                        userComment = new UserComment();
                        // The input id is passed through to Add as given.
                        userComment.id = comment.id;
                        userComment.Content = comment.Content != null && comment.Content != "" ? comment.Content : userComment.Content;
                        userComment.OpenId = comment.OpenId != null && comment.OpenId != "" ? comment.OpenId : userComment.OpenId;
                        userComment.Dynamic = comment.Dynamic != null && comment.Dynamic != "" ? comment.Dynamic : userComment.Dynamic;
                        // The timestamp is set here, so any CreateTime sent by the caller is
                        // ignored.
                        userComment.CreateTime = DateTime.Now;
                        // Returns the repository's Add result.
                        var result = _CrossCountryRepository.Add<UserComment>(userComment);
                        return result;
                    }
                    else
                    {
                        // 0 signals that an OpenId or post id was given as an empty string.
                        return 0;
                    }
                    
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 用户个人图片保存
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public async Task<UserImgSRepos> UserImgSave(List<Microsoft.AspNetCore.Http.IFormFile> file)
        {
            // The method is async but awaits nothing, so the save runs synchronously and the
            // returned task is already complete.
            try
            {
                UserImgSRepos images = new UserImgSRepos();
                // The repository saves the uploaded files and returns their URLs, or null when the
                // save fails.
                var urls = _CrossCountryRepository.UserImgSave(file);
                if (urls != null)
                {
                    // The URL list is passed through as the repository built it.
                    images.UserImgUrl = urls;
                    images.code = "200";
                    return images;
                }
                else
                {
                    // On failure UserImgUrl is left unset and the code is "400".
                    images.code = "400";
                    return images;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 图片删除
        /// </summary>
        public int ImgDel(string fileName)
        {
            try
            {
                var result = _CrossCountryRepository.ImgDel(fileName);
                // Only a result of exactly 1 counts as success; any other value, for example 0 or
                // 2, becomes 0.
                if (result == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 用户个人图片保存
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public UserImgSRepos UserImgSaveUrl(string url)
        {
            try
            {
                UserImgSRepos images = new UserImgSRepos();
                // A string without commas is treated as one URL.
                if (url.IndexOf(',') == -1)
                {
                    // The repository stores the image at that URL and returns the saved address,
                    // or null.
                    var savedUrl = _CrossCountryRepository.UserImgSaveUrl(url);
                    if (savedUrl != null)
                    {
                        // A single saved URL becomes a one-element list with code "200".
                        images.UserImgUrl = new List<string>();
                        images.UserImgUrl.Add(savedUrl);
                        images.code = "200";
                        return images;
                    }
                    else
                    {
                        // "400" means the repository could not save the single image.
                        images.code = "400";
                        return images;
                    }
                }
                else
                {
                    // Several URLs arrive as one comma-separated string.
                    string[] aryUrl = url.Split(',');
                    var data = string.Empty;
                    // More than nine pieces is rejected with "401" before anything is saved; for
                    // example ten URLs fail while nine are processed.
                    if (aryUrl.Count() > 9)
                    {
                        images.code = "401";
                        return images;
                    }
                    else
                    {
                        // Each piece is saved in turn; a trailing comma yields an empty last
                        // piece, which is still passed to the repository.
                        for (int i = 0; i < aryUrl.Count(); i++)
                        {
                            var savedUrl = _CrossCountryRepository.UserImgSaveUrl(aryUrl[i]);
                            if (i == 0)
                            {
                                // The saved URLs are joined back with commas in input order, for
                                // example inputs "a,b" saved as p and q give "p,q".
                                data = savedUrl; 
                            }
                            else
                            {
                                data = data + "," + savedUrl;
                            }
                        }
                        // The joined string is returned as one list element, not one element per
                        // image, unlike the single-URL path.
                        if (data != string.Empty)
                        {
                            images.UserImgUrl = new List<string>();
                            images.UserImgUrl.Add(data);
                            images.code = "200";
                            return images;
                        }
                        else
                        {
                            images.code = "400";
                            return images;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 绑定微信手机号
        /// </summary>
        /// <param name="verificationInfo"></param>OpenId,phone
        /// <returns></returns>
        public VerificationRepos SMSVerificationBinding(VerificationPhone verificationInfo)
        {
            // Created before the try so every return path fills the same response object.
            VerificationRepos verification = new VerificationRepos();
            try
            {

                Users users = new Users();
                // Finds the user by the WeChat OpenId carried in the request.
                System.Linq.Expressions.Expression<System.Func<Users, bool>> f = u => u.OpenId == verificationInfo.openId;
                var data = _CrossCountryRepository.GetUsersData(f);//根据openId查询
                if (data != null)
                {
                    // Deserializes the full entity, so every stored field is kept when it is saved
                    // again below.
                    var userslist = JsonConvert.DeserializeObject<List<Users>>(data);//获取表中数据，并转换为对象
                    // One OpenId is treated as one user; an empty array here would throw on the
                    // index.
                    users = userslist[0];//一个openId对应一个用户
                    // The phone is set only when the stored row has an OpenId; the row is saved
                    // either way.
                    if (users != null && users.OpenId != null && users.OpenId != "")//进行赋值
                    {
                        users.Mobile = verificationInfo.phone;
                    }
                    var result = _CrossCountryRepository.Modify<Users>(users);
                    // A positive save result gives code "200" with msg "true"; otherwise code
                    // "400" with no message.
                    if (result > 0)//返回结果
                    {
                        verification.code = "200";
                        verification.msg = "true";
                        return verification;
                    }
                    else
                    {
                        verification.code = "400";
                        return verification;
                    }
                }
                else//如果openId用户查询不到则增加 时间2020/10/08
                {
                    // An unknown OpenId creates a new user holding the phone, name and image from
                    // the request.
                    if(verificationInfo.openId!=null&& verificationInfo.openId!="")
                    {
                        users = new Users();             
                        users.Mobile = verificationInfo.phone;//微信码转换成对象赋值
                        users.OpenId = verificationInfo.openId;
                        users.Name = verificationInfo.name;
                        users.Image = verificationInfo.image;
                        // The starting balance of 2 Votes matches the one used for new users in
                        // AddOrModifyUserInfo.
                        users.Votes = 2;
                        // The Add result is not checked, so this path reports "200" whatever the
                        // repository returns.
                        var result = _CrossCountryRepository.Add<Users>(users);//增加
                        verification.code = "200";
                        verification.msg = "true";
                        return verification;
                    }
                    else
                    {
                        // Without an OpenId nothing is stored and "400" is returned with an error
                        // message.
                        verification.code = "400";
                        verification.msg = "未查询到数据";
                        return verification;
                    }
                    
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 点赞或修改点赞数量
        /// 时间2020/10/08
        /// </summary>
        /// <param name="voteInfo"></param>
        /// <returns></returns>
        public int AddOrModifyVoteInfo(UserVoteInfo voteInfo) 
        {
            try
            {
                // Builds a filter on the voter's OpenId.
                System.Linq.Expressions.Expression<System.Func<UserVoteInfo, bool>> f = m => m.OpenId == voteInfo.OpenId;//查询条件

                var data = _CrossCountryRepository.GetUserVoteInfo(f); //根据openId查询点赞信息
                // The vote record is added first; the counter changes below run only if this Add
                // reports a positive result.
                var result = _CrossCountryRepository.Add<UserVoteInfo>(voteInfo);//增加
                if (result > 0)
                {
                    // Loads the voter's own user row, selected by voteInfo.OpenId, not by
                    // ToOpenId.
                    System.Linq.Expressions.Expression<System.Func<Users, bool>> voter = u => u.OpenId == voteInfo.OpenId;
                    var datausers = _CrossCountryRepository.GetUsersData(voter);
                    if (datausers != null)
                    {
                        var userslist = JsonConvert.DeserializeObject<List<Users>>(datausers);

                        // Every matching row is changed; normally there is one per OpenId.
                        foreach (var item in userslist)
                        {
                            // Both counters change on the same row, the one whose OpenId is
                            // voteInfo.OpenId: Votes 5 and ToVotes 0 become Votes 4 and ToVotes 1.
                            item.ToVotes = item.ToVotes + 1;//被点赞数量加1
                            // Votes is the balance that profile edits and new accounts raise by 2,
                            // so each vote spends one of them; nothing here stops it going below
                            // 0.
                            item.Votes = item.Votes - 1;//点赞数量减去1
                            // result is overwritten by each Modify, so the value returned is the
                            // last save's result.
                            result = _CrossCountryRepository.Modify<Users>(item);

                        }
                    }
                }
                // When the Add failed or no user data came back, the Add result is returned
                // unchanged.
                return result;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
    }
}
