/*
 * A Scholorship record holding StdName, FName, whole-number annual income and expenses,
 * FOccupation, FContact, an optional RollNo and a linked User.
 */
namespace p3.Models
{
    using System;

    public class Scholorship
    {
        public int Id { get; set; }
        public string StdName { get; set; }
        public string FName { get; set; }
        public int AnnualIncome { get; set; }
        public int AnnualExpenses { get; set; }
        public string FOccupation { get; set; }
        public string FContact { get; set; }
        public Nullable<int> RollNo { get; set; }

        public virtual User User { get; set; }
    }
}
