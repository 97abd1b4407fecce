/*
 * Maps the userinfocode table, keyed by its own database-generated id and an OpenId. Every other
 * property shares a name with a Users property but is an int, and Name, Mobile, Image, Votes and
 * ToVotes have no counterpart here.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace OffRoadModel.Models {
    /// <summary>
    /// 用户
    /// </summary>
    [Table("userinfocode")]
    public class UsersCode {
        /// <summary>
        /// id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }
        /// <summary>
        /// OpenId
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public int Nickname { get; set; }


        /// <summary>
        /// 车型
        /// </summary>
        public int VehicleType { get; set; }

        /// <summary>
        /// 牌照
        /// </summary>
        public int LicensePlate { get; set; }


        /// <summary>
        /// 住址
        /// </summary>
        public int Address { get; set; }


        /// <summary>
        /// Each int defaults to 0 when never set, so an unset field looks the same as one set to 0.
        /// </summary>
        public int Sex { get; set; }


        public int age { get; set; }

        public int marriage { get; set; }

        /// <summary>
        /// Same name as the double in Users; a value of 3.5 there has no exact form in this column.
        /// </summary>
        public int income { get; set; }


        public int income_home { get; set; }


        public int jobs { get; set; }


        public int interest { get; set; }

        public int drivingage { get; set; }


        public int identitydescription { get; set; }

        public int crosscountrylevel { get; set; }


        /// <summary>
        /// 越野圈名字
        /// </summary>
        public int Offroadcirclename { get; set; }


        public int crosscountryeventsandtimes { get; set; }


        public int heroesmeeting { get; set; }


        public int favoriteoffroadroutes { get; set; }


        public int Ismodified { get; set; }


        public int Insurance { get; set; }


        public int tirebrand { get; set; }


        public int oilbrand { get; set; }



        public int fueladditive { get; set; }


        public int uav { get; set; }


        public int walkietalkie { get; set; }

        public int chongfengyibrand { get; set; }



        /// <summary>
        /// Names, odd casing included, match Users one for one, so renaming either side breaks that
        /// match.
        /// </summary>
        public int Clothingbrand { get; set; }

        public int Brandofantijapaneseproducts { get; set; }
        public int vehiclerecorder { get; set; }
        public int vehiclerefrigerator { get; set; }

    }
}
