/*
 * Event pages: public views list all events or a single event, and admin-only actions add, edit or
 * delete rows, then redirect back to the UpdateEvents list. Dates and descriptions are stored
 * exactly as the strings given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using p3.Models;

namespace p3.Controllers
{
  public class EventController : Controller
  {

    DatabaseEntities1 de = new DatabaseEntities1();


    public ActionResult UpdateEvent()
    {
      return View();
    }

    public ActionResult EventsView()
    {


      ArrayList AL = new ArrayList();

      foreach (Event item in de.Events)
      {
        AL.Add(item);
      }
      return View(AL);
    }


    public ActionResult UpdateEvents()
    {
      ArrayList AL = new ArrayList();
      
      foreach (Event item in de.Events)
      {
        AL.Add(item);
      }
      return View(AL);
    }


    public ActionResult EditEvents(int id)
    {
      ArrayList AL = new ArrayList();

      // Loads every event and filters in memory, so the view gets a list with zero or one item.
      foreach (Event item in de.Events)
      {
        if (item.Id == id)
        {
          AL.Add(item);
        }
      }
      return View(AL);
    }



    [AdminOnly]
    public ActionResult Edit(int id, string date, string des)
    {
      // First throws when no event has this Id.
      var evt = (from it in de.Events where it.Id == id select it).First();


      evt.Date = date;
      evt.EventDescription = des;
      de.Entry(evt).State = System.Data.Entity.EntityState.Modified;
      de.SaveChanges();

      return RedirectToAction("UpdateEvents");
    }

    [AdminOnly, HttpPost, ValidateAntiForgeryToken]
    public ActionResult DeleteEvents(int id)
    {
      var evt = (from it in de.Events where it.Id == id select it).First();
      de.Events.Remove(evt);
      de.SaveChanges();

      return RedirectToAction("UpdateEvents");
    }

    [AdminOnly]
    public ActionResult AddEvent(string date, string des)
    {
      try
      {
        Event E = new Event();
        E.Date = date;
        E.EventDescription = des;
        de.Events.Add(E);
        de.SaveChanges();
        // A relative redirect, resolved against the current URL, so it reaches Event/UpdateEvents.
        return Redirect("UpdateEvents");
      }
      catch (Exception e)
      {
        // Any failure while creating or saving shows the Index view with the InvalidSignUp flag.
        ViewBag.InvalidSignUp = "invalid";
        return View("Index");
      }

    }
    public ActionResult Index()
    {
      return View();
    }

    protected override void Dispose(bool disposing)
    {
      // The context belongs to this controller instance, so it is released along with it.
      if (disposing)
        de.Dispose();
      base.Dispose(disposing);
    }
  }
}
