/*
 * Profile update body that reuses CustomerProfile's keys for names, phones, dates and both address
 * blocks, and also holds a status flag and error fields for the outcome.
 */
using Jalvalia.Enums;
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class CustomerProfileUpdate
    {
        /// <summary>
        /// Two contact id properties exist, under ContactGuId and ContGuid; with default settings
        /// Newtonsoft.Json writes both, and an unset one goes out as JSON null.
        /// </summary>
        [JsonProperty("ContactGuId")]
        public string ContactGuId { get; set; }

        [JsonProperty("ACity")]
        public string ACity { get; set; }

        [JsonProperty("ACountry")]
        public string ACountry { get; set; }

        [JsonProperty("APinCode")]
        public string APinCode { get; set; }

        [JsonProperty("AState")]
        public string AState { get; set; }

        [JsonProperty("Add1")]
        public string Add1 { get; set; }

        [JsonProperty("Add2")]
        public string Add2 { get; set; }

        [JsonProperty("Add3")]
        public string Add3 { get; set; }

        [JsonProperty("ContGuid")]
        public string ContGuid { get; set; }

        [JsonProperty("Salutation")]
        public Salutation Salutation { get; set; }

        [JsonProperty("FName")]
        public string FName { get; set; }

        [JsonProperty("LName")]
        public string LName { get; set; }

        /// <summary>
        /// Dates are plain strings here, unlike CustomerProfile's DateTime, so this class neither
        /// checks nor formats the text the caller sets.
        /// </summary>
        [JsonProperty("Date_of_Birth")]
        public string Dob { get; set; }

        [JsonProperty("Date_of_Anniversary")]
        public string Doa { get; set; }

        [JsonProperty("Alternate_Mob")]
        public string AlternateMob { get; set; }

        [JsonProperty("Method")]
        public string Method { get; set; }

        [JsonProperty("Mob")] 
        public string Mob { get; set; }

        [JsonProperty("Pwd")]
        public string Pwd { get; set; }

        [JsonProperty("SCity")]
        public string SCity { get; set; }

        [JsonProperty("SCountry")]
        public string SCountry { get; set; }

        [JsonProperty("SPinCode")]
        public string SPinCode { get; set; }

        [JsonProperty("SState")]
        public string SState { get; set; }

        [JsonProperty("Ship1")]
        public string Ship1 { get; set; }

        [JsonProperty("Ship2")]
        public string Ship2 { get; set; }

        [JsonProperty("Ship3")]
        public string Ship3 { get; set; }

        /// <summary>
        /// UName goes out under the UName key, while CustomerProfile reads the same value from
        /// Email.
        /// </summary>
        [JsonProperty("UName")]
        public string UName { get; set; }

        /// <summary>
        /// The lower-case status key maps to a bool, so a reply without it reads as false.
        /// </summary>
        [JsonProperty("status")]
        public bool status { get; set; }

        [JsonProperty("ErrCode")]
        public string ErrCode { get; set; }

        [JsonProperty("ErrDesc")]
        public string ErrDesc { get; set; }
    }
}
