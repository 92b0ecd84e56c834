namespace p3.Models
{
    public class User
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string chkAdmsn { get; set; }
        public string chkSch { get; set; }
    }
}
