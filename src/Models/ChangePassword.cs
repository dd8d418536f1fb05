namespace Jalvalia.Models
{
    /// <summary>
    /// New-password request; status carries the reply.
    /// </summary>
    public class ChangePassword
    {
        public string Method { get; set; }

        public string UName { get; set; }

        public string Pwd { get; set; }

        public bool status { get; set; }
    }
}
