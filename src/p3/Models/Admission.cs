namespace p3.Models
{
    using System;

    public class Admission
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FatherName { get; set; }
        public string Address { get; set; }
        public string Class { get; set; }
        public string ContactNo { get; set; }
        public string Email { get; set; }
        public string DateofBirth { get; set; }
        public Nullable<int> FormNo { get; set; }
    }
}
