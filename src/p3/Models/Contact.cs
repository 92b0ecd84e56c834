/*
 * A Contact row holding VName, VEmail and VMessage strings, with an optional UserId linking it to
 * a User.
 */
namespace p3.Models
{
    using System;

    public class Contact
    {
        public int Id { get; set; }
        public string VName { get; set; }
        public string VEmail { get; set; }
        public string VMessage { get; set; }
        public Nullable<int> UserId { get; set; }

        public virtual User User { get; set; }
    }
}
