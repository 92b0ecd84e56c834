namespace p3.Models
{
    using System;

    public class Student
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FName { get; set; }
        public string Address { get; set; }
        public string Class { get; set; }
        public string ContactNO { get; set; }
        public string Email { get; set; }
        public string DateofBirth { get; set; }
        public Nullable<int> RollNo { get; set; }
    }
}
