namespace OffRoadModel.Models {
    public class VerificationPhone {
        /// <summary>
        /// 电话号码
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// RequestId
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// 小程序 openid
        /// </summary>
        public string openId { get; set; }

        public string name { get; set; }
        public string image { get; set; }
    }

    public class UserPhone {
        /// <summary>
        /// 电话号码
        /// </summary>
        public string phoneNumber { get; set; }
    }


}
