/*
 * Admin pages over the database: they list messages, users, admission forms and scholarship forms,
 * search users, and accept or delete forms. Several actions are two-step chains. The first step
 * saves a key in Session and redirects, and the second reads it back to update the matching user's
 * status field, so the second only works right after the first. Each controller instance owns one
 * context and disposes it with the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections;
using p3.Models;

namespace p3.Controllers
{
    [AdminOnly]
    public class AdminController : Controller
    {

        DatabaseEntities1 sdc = new DatabaseEntities1();
 
        public ActionResult MainAdmin()
        {
            return View();
        }
        public ActionResult SignOut()
        {
            Session.Abandon();
            return Redirect("/Home/Index");
        }

     public ActionResult Messages()
      {


        // Copies every Contact row into an untyped list, so the view gets an ArrayList rather than
        // a typed model.
        ArrayList AL = new ArrayList();
        
        foreach (Contact item in sdc.Contacts)
        {
            AL.Add(item);
        }
        return View(AL);
        }

      public ActionResult Search(string str)
        {
            
            // Matches user names that contain the given text; the query runs when ToList is
            // called.
            var users = sdc.Users.Where(x => x.UserName.Contains(str)).ToList();
       return View(users);
        }


      public ActionResult ViewUsers()
      {
        ArrayList AL = new ArrayList();
        
        foreach (User item in sdc.Users)
        {
          AL.Add(item);
        }
        return View(AL);
      }

    public ActionResult AdmissionForms()
      {


        ArrayList AL = new ArrayList();
        
        foreach (Admission item in sdc.Admissions)
        {
            AL.Add(item);
        }
        return View(AL);
        }

      public ActionResult ScholorForms()
      {


        ArrayList AL = new ArrayList();
        
        foreach (Scholorship item in sdc.Scholorships)
        {
            AL.Add(item);
        }
        return View(AL);
      }
      

      [HttpPost, ValidateAntiForgeryToken]
      public ActionResult DeleteForm(int id)
      {
        // First throws when no admission has this Id, so a stale id fails the request.
        var admission = (from it in sdc.Admissions where it.Id == id select it).First();

        // FormNo is carried across the redirect in Session because SetValue looks it up as a user
        // Id.
        Session["UId"] = admission.FormNo;

        sdc.Admissions.Remove(admission); //delete from table
        sdc.SaveChanges();

        return RedirectToAction("SetValue");

      }

      public ActionResult SetValue()
      {

        // Unboxing throws when UId is absent, so this action only works right after DeleteForm.
        int id = (int)Session["UId"];


        var user = (from it in sdc.Users where it.Id == id select it).First();
        // "asd" marks the admission as rejected, and the home page's Admissions action checks for
        // it.
        user.chkAdmsn = "asd";
        sdc.Entry(user).State = System.Data.Entity.EntityState.Modified;
        sdc.SaveChanges();


        return Redirect("AdmissionForms");

      }

      /// <summary>
      /// Accepts a form: the posted fields become a Student whose RollNo is the form number, then
      /// Delete removes the admission with that number. A non-numeric id makes int.Parse throw
      /// before anything is saved.
      /// </summary>
      public ActionResult AddForms(string id, string sn, string fn, string dob, string cn, string ad, string cl, string em)
      {


        Student s = new Student();
        s.Name = sn;
        s.FName = fn;
        s.Address = ad;
        s.Class = cl;
        s.ContactNO = cn;
        s.Email = em;
        s.DateofBirth = dob;
        
        
        s.RollNo = int.Parse(id);


        sdc.Students.Add(s);
        sdc.SaveChanges();
        // Stored as the raw string, which Delete parses again.
        Session["df"] = id;
        return RedirectToAction("Delete");
      }

      public ActionResult Delete()
      {
        
          string id = (string)Session["df"];
        int i = int.Parse(id);

          // Removes the admission the new student was made from.
          var admission = (from it in sdc.Admissions where it.FormNo == i select it).First();
        


        sdc.Admissions.Remove(admission);
        sdc.SaveChanges();

        return Redirect("MainAdmin");

      }

      [HttpPost, ValidateAntiForgeryToken]
      public ActionResult DeleteUser(int id)
      {
        var user = (from it in sdc.Users where it.Id == id select it).First();
        sdc.Users.Remove(user);
        sdc.SaveChanges();

        return RedirectToAction("ViewUsers");
      }

      [HttpPost, ValidateAntiForgeryToken]
      public ActionResult DeleteMessage(int id)
      {
        var message = (from it in sdc.Contacts where it.Id == id select it).First();
        sdc.Contacts.Remove(message);
        sdc.SaveChanges();

        return RedirectToAction("Messages");
      }


      /// <summary>
      /// Accepts a scholarship: removes the form whose RollNo is the id, then SetValueS marks that
      /// user "done".
      /// </summary>
      public ActionResult AddSForms(string id)
      {
        int i = int.Parse(id);
        var scholarship = (from it in sdc.Scholorships where it.RollNo == i select it).First();



        sdc.Scholorships.Remove(scholarship);
        sdc.SaveChanges();
       // Stored as an int, which SetValueS unboxes directly.
       Session["SId"] = i;  


        return RedirectToAction("SetValueS");
      }
      public ActionResult SetValueS()
      {
        int id = (int)Session["SId"];


        var user = (from it in sdc.Users where it.Id == id select it).First();
        user.chkSch = "done";
        sdc.Entry(user).State = System.Data.Entity.EntityState.Modified;
        sdc.SaveChanges();


        return Redirect("ScholorForms");
      }
      
      [HttpPost, ValidateAntiForgeryToken]
      public ActionResult DeleteSForm(int id)
      {
        var scholarship = (from it in sdc.Scholorships where it.Id == id select it).First();

        // RollNo holds the applicant's user Id, so SetValueSC looks the user up by it.
        Session["USId"] = scholarship.RollNo;
        sdc.Scholorships.Remove(scholarship);
        sdc.SaveChanges();

        return RedirectToAction("SetValueSC");
      }

      public ActionResult SetValueSC()
      {
        int id = (int)Session["USId"];


        var user = (from it in sdc.Users where it.Id == id select it).First();
        // "delt" records a deletion, unlike the "done" set when a form is accepted.
        user.chkSch = "delt";
        sdc.Entry(user).State = System.Data.Entity.EntityState.Modified;
        sdc.SaveChanges();


        return Redirect("ScholorForms");
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
          sdc.Dispose();
        base.Dispose(disposing);
      }
    }
}
