/*
 * Public site: sign-in and sign-up, an admissions form, a scholarship form and a contact message,
 * plus pages that choose a view from the database and the signed-in user. Sign-in and sign-up
 * store the user's Id in Session["UId"], and the form and status actions read it from there.
 * Admission and scholarship rows are tied to that Id through FormNo and RollNo. Status strings on
 * the user row, set here and by the admin pages, decide what Admissions shows.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using p3.Models;

namespace p3.Controllers
{
    public class HomeController : Controller
    {

        DatabaseEntities1 sdc = new DatabaseEntities1();


        public ActionResult Index()
        {
            return View();
        }

        public ActionResult SignInUser(string name, string password)
        {

            // The configured admin credentials are checked first; a match sets Session Admin
            // instead of a user Id.
            if (ConfigurationManager.AppSettings["AdminName"].Equals(name) && ConfigurationManager.AppSettings["AdminPassword"].Equals(password))
            {
                Session["Admin"] = name;
                return Redirect("/Admin/MainAdmin");
            }
            try
            {
                string hash = HashPassword(name, password);
                // Matches on name and stored hash; First throws when nothing matches, and the
                // catch shows Index with the Invalid flag.
                var user = (from x in sdc.Users where x.UserName.Equals(name) && x.Password.Equals(hash) select x).First();
                Session["Name"] = name;
                Session["UId"] = user.Id;

                return Redirect("/Home/MainHome");
            }
            catch (Exception e)
            {
                ViewBag.Invalid = "invalid";
                return View("Index");
            }
        }

        public ActionResult SignUpUser(string name, string email, string password, string cpass)
        {

            // A mismatched confirmation returns before anything is saved.
            if (!password.Equals(cpass))
            {
                ViewBag.Invalid = "wrong";
                return View("Index");
            }
            try
            {
                User user = new User();

                user.UserName = name;
                user.Email = email;
                // Only the PBKDF2 hash is stored, so sign-in must recompute it from the same name.
                user.Password = HashPassword(name, password);

                sdc.Users.Add(user);
                sdc.SaveChanges();

                Session["Name"] = name;
                // Id is read only after SaveChanges, once the new row has been saved.
                Session["UId"] = user.Id;

                return Redirect("MainHome");
            }
            catch (Exception e)
            {

                ViewBag.InvalidSignUp = "invalid";
                return View("Index");

            }
        }

        public ActionResult AddmissionsForm(string sname, string id, string sdob, string fname, string email, string contact, string address, string clas)
        {
            try
            {


            Admission Admn = new Admission();

            Admn.Name = sname;
            Admn.FatherName = fname;
            Admn.Address = address;
            Admn.Class = clas;
            Admn.ContactNo = contact;
            Admn.Email = email;
            Admn.DateofBirth = sdob;
            // A non-numeric id throws here, and the catch sends the user to Index with nothing
            // saved.
            Admn.FormNo = int.Parse(id);
            



            sdc.Admissions.Add(Admn);
            sdc.SaveChanges();
                
                // SetValue then sets the user's chkAdmsn to "1" and shows Admissions.
                return Redirect("SetValue");
            }
            catch (Exception e)
            {
                
                return Redirect("Index");

            }
        }
        public ActionResult SetValue()
        {
            // Throws when no user is signed in, since there is no UId to unbox.
            int id = (int)Session["UId"];

            var user = (from it in sdc.Users where it.Id == id select it).First();
            user.chkAdmsn = "1";
            sdc.Entry(user).State = System.Data.Entity.EntityState.Modified;
            sdc.SaveChanges();
            return Redirect("Admissions");
        }

        public ActionResult ScholorshipForm(string sname, string fname, int AnnualIncome, int AnnulExpense, string FOccu, string FCntct)
        {
            try
            {


            Scholorship S = new Scholorship();
            S.StdName = sname;
            S.FName = fname;
            S.AnnualIncome = AnnualIncome;
            S.AnnualExpenses = AnnulExpense;
            S.FOccupation = FOccu;
            S.FContact = FCntct;
            // RollNo is the signed-in user's Id, which Scholorships and the admin pages match
            // against.
            S.RollNo = (int)Session["UId"];


            sdc.Scholorships.Add(S);
            sdc.SaveChanges();
            Session["Admsn"] = "done";
            return Redirect("Scholorships");
            }
            catch (Exception e)
            {
                
                return Redirect("Index");
            }
        }



        public ActionResult AddMsg(string name, string email, string msg)
        {
            try
            {
            Contact C = new Contact();
            C.VName = name;
            C.VEmail = email;
            C.VMessage = msg;


            sdc.Contacts.Add(C);
            sdc.SaveChanges();
            return Redirect("MainHome");
            }
            catch (Exception e)
            {

                return Redirect("Index");
            }
        }



    public ActionResult SignOut()
    {
      Session.Abandon();
      return Redirect("Index");
    }






    public ActionResult MainHome()
        {
            return View();
        }

        public ActionResult About()
        {
            return View();
        }

        public ActionResult Contact()
        {
            return View();
        }
    
        public ActionResult Admissions()
        {
            // Order matters: a submitted admission sends the user on to Admisn before any
            // rejection flag is checked. Equals against the session value is false when UId is
            // missing.
            foreach (Admission A in sdc.Admissions)
            {
                if(A.FormNo.Equals(Session["UId"]))
                {
                    return Redirect("Admisn");
      
                }
            }

            foreach (User U in sdc.Users)
            {
                if(U.Id.Equals(Session["UId"]))
                {
                  // The admin pages set "asd" when they delete an admission form.
                  if ("asd".Equals(U.chkAdmsn))
                  {
                    ViewBag.Reject = "reject";
                    return View();
                  }
                }
            }


            return View();
        }

    public ActionResult Admisn()
    {
      foreach (Student S in sdc.Students)
      {
        // A Student with this RollNo means the admin accepted the form.
        if (S.RollNo.Equals(Session["UId"]))
        {
          return Redirect("AcceptForm");

        }
      }


      
      return View();
    }

    public ActionResult Scholorships()
        {
        // A user who already applied sees S, an accepted student sees the form, and anyone else
        // goes to Schrshp.
        foreach (Scholorship s in sdc.Scholorships)
        {
          if (s.RollNo.Equals(Session["UId"]))
          {
            return Redirect("S");

          }
        }

        foreach (Student S in sdc.Students)
        {
          if (S.RollNo.Equals(Session["UId"]))
          {
            return View();
          }
        }
        return Redirect("Schrshp");
      }

        public ActionResult S()
        {
            return View();
        }

        public ActionResult Schrshp()
        {
            return View();
        }
        public ActionResult AcceptForm()
        {
            return View();
        }

        /// <summary>A slow, salted hash (PBKDF2) of the password, to store and compare; the user's name is the salt.</summary>
        static string HashPassword(string name, string password)
        {
            // 10000 iterations yield 32 bytes, which Base64 turns into a 44-character string.
            // Because the name is part of the salt, the same password hashes differently for each
            // user, and a renamed user would no longer match.
            using (var kdf = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes("p3 user " + name), 10000))
                return Convert.ToBase64String(kdf.GetBytes(32));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                sdc.Dispose();
            base.Dispose(disposing);
        }
    }
}
