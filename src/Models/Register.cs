using Jalvalia.Enums;

namespace Jalvalia.Models
{
    /// <summary>
    /// Sign-up request and reply in one type; the reply echoes the request and adds RecId and the
    /// one-time code.
    /// </summary>
    public class Register
    {
        public Salutation Salutation { get; set; }

        public string FName { get; set; }

        public string LName { get; set; }

        public string Mob { get; set; }

        /// <summary>
        /// The e-mail address.
        /// </summary>
        public string UName { get; set; }

        public string Pwd { get; set; }

        public bool status { get; set; }

        public string ErrDesc { get; set; }

        public string RecId { get; set; }

        public string OTP { get; set; }
    }
}
