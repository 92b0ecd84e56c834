namespace p3.Models
{
    using System;
    using System.Data.Entity;
    using System.Data.SQLite;
    using System.IO;
    using System.Web;

    public class DatabaseEntities1 : DbContext
    {
        public DatabaseEntities1() : base("name=DatabaseEntities1") { }

        // The SQLite provider can't create a database: the schema below is run at start instead.
        static DatabaseEntities1()
        {
            Database.SetInitializer<DatabaseEntities1>(null);
            SQLiteFunction.RegisterFunction(typeof(CharIndex));
        }

        /// <summary>
        /// The EF provider turns String.Contains into CHARINDEX(part, text), which only its own SQLite build has:
        /// the 1-based position of part in text, 0 when it is missing.
        /// </summary>
        [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
        private class CharIndex : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] is string part && args[1] is string text)
                    return text.IndexOf(part, StringComparison.Ordinal) + 1;
                return null;
            }
        }

        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<Admission> Admissions { get; set; }
        public virtual DbSet<Student> Students { get; set; }
        public virtual DbSet<Scholorship> Scholorships { get; set; }
        public virtual DbSet<Contact> Contacts { get; set; }
        public virtual DbSet<Event> Events { get; set; }
        public virtual DbSet<Album> Albums { get; set; }
        public virtual DbSet<Photo> Photos { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // A scholarship's RollNo is the applicant's user id.
            modelBuilder.Entity<Scholorship>().HasOptional(s => s.User).WithMany().HasForeignKey(s => s.RollNo);
        }

        /// <summary>Runs App_Data/Schema.sql (CREATE TABLE IF NOT EXISTS ...) once at start.</summary>
        public static void EnsureSchema()
        {
            string schema = File.ReadAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "Schema.sql"));
            using (var db = new DatabaseEntities1())
            {
                foreach (string statement in schema.Split(';'))
                    if (statement.Trim().Length > 0)
                        db.Database.ExecuteSqlCommand(statement);
            }
        }
    }
}
