/*
 * Two single-string holders: one for a save URL, one for a file name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace OffRoadModel.Models
{
    public class UserSaveUrlImage
    {
        public string SaveUrl { get; set; }

    }

    public class filesInfo
    {

        public string fileName { get; set; }
    }

}
