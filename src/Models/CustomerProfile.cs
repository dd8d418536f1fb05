/*
 * Customer profile for one contact, with names, phones, two dates and two address blocks: the Add
 * and A-prefixed fields form one address and the Ship and S-prefixed fields another, each with
 * three lines plus city, state, country and pincode.
 */
using Jalvalia.Enums;
using Newtonsoft.Json;
using System;
namespace Jalvalia.Models
{
    public class CustomerProfile
    {
        /// <summary>
        /// UName is filled from the Email key, so the user name here holds the e-mail value.
        /// </summary>
        [JsonProperty("Email")]
        public string UName { get; set; }

        [JsonProperty("LName")]
        public string LName { get; set; }

        [JsonProperty("ContactGuId")]
        public string ContGuid { get; set; }

        [JsonProperty("Mob")]
        public string Mob { get; set; }

        [JsonProperty("Salutation")]
        public Salutation Salutation { get; set; }

        [JsonProperty("FName")]
        public string FName { get; set; }

        /// <summary>
        /// Dob and Doa are non-nullable DateTime, so a missing key leaves DateTime.MinValue and a
        /// JSON null makes deserialization throw; CustomerProfileUpdate sends the same keys as
        /// strings.
        /// </summary>
        [JsonProperty("Date_of_Birth")] 
        public DateTime Dob { get; set; }

        [JsonProperty("Date_of_Anniversary")]
        public DateTime Doa { get; set; }

        [JsonProperty("Alternate_Mob")]
        public string AlternateMob { get; set; }

        [JsonProperty("Add1")]
        public string Add1 { get; set; }

        [JsonProperty("Add2")]
        public string Add2 { get; set; }

        [JsonProperty("Add3")]
        public string Add3 { get; set; }

        [JsonProperty("ACity")]
        public string ACity { get; set; }

        [JsonProperty("AState")]
        public string AState { get; set; }

        [JsonProperty("ACountry")]
        public string ACountry { get; set; }

        [JsonProperty("APinCode")]
        public string APinCode { get; set; }
        
        [JsonProperty("Ship1")]
        public string Ship1 { get; set; }

        [JsonProperty("Ship2")]
        public string Ship2 { get; set; }

        [JsonProperty("Ship3")]
        public string Ship3 { get; set; }

        [JsonProperty("SState")]
        public string SState { get; set; }

        [JsonProperty("SCountry")]
        public string SCountry { get; set; }

        [JsonProperty("SCity")]
        public string SCity { get; set; }

        [JsonProperty("SPinCode")]
        public string SPinCode { get; set; }
    }
}
