/*
 * Serves album and photo pages and the admin actions that change them, all through one Entity
 * Framework context held for the controller's life. Read actions walk the Albums or Photos set in
 * memory, collect matches into an ArrayList and pass it to a view. Write actions add, update or
 * remove entities, call SaveChanges and send the browser back to UpdatePhoto. Uploads must pass
 * IsImageFile before the file is written under ~/Files and its bare name stored in imgName.
 */
using p3.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace p3.Controllers
{
    public class PhotoController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every action it runs and released in
        /// Dispose.
        /// </summary>
        DatabaseEntities1 de = new DatabaseEntities1();
        // GET: Photo
        public ActionResult ShowAlbum()
        {
            ArrayList arrayList = new ArrayList();
            foreach (Album albm in de.Albums)
            {
                arrayList.Add(albm);
            }
            return View(arrayList);
        }
        public ActionResult AlbumPics(int id)
        {
            ArrayList arrayList = new ArrayList();
            // Matches on Id; if no album has this id, Session["Album"] keeps whatever value an
            // earlier request left there.
            foreach (Album albm in de.Albums)
            {
                if (albm.Id == id)
                {
                    // Store Album name in Session
                    Session["Album"] = albm.AlbumName;
                }
            }
            // Filters in memory after loading all photos; an id with no photos yields an empty
            // list, not an error.
            foreach (Photo photo in de.Photos)
            {
                if (photo.AlbumId == id)
                {
                    arrayList.Add(photo);
                }
            }
            return View(arrayList);

        }
        public ActionResult PhotoGallery(int id)
        {
            ArrayList arrayList = new ArrayList();
            foreach (Album albm in de.Albums)
            {
                if (albm.Id == id)
                {
                    // Store Album name in Session
                    Session["Album"] = albm.AlbumName;
                }
            }
            foreach (Photo photo in de.Photos)
            {
                if (photo.AlbumId == id)
                {
                    arrayList.Add(photo);
                }
            }
            return View(arrayList);
        }
        public ActionResult UpdatePhoto()
        {
            ArrayList arrayList = new ArrayList();
            foreach (Album albm in de.Albums)
            {
                arrayList.Add(albm);
            }
            return View(arrayList);
        }
        /// <summary>
        /// Here id is an album id, not a photo id, so the view gets every photo in that album.
        /// </summary>
        public ActionResult EditPhoto(int id)
        {
            ArrayList arrayList = new ArrayList();
            foreach (Photo photo in de.Photos)
            {
                if (photo.AlbumId == id)
                {
                    arrayList.Add(photo);
                }
            }
            return View(arrayList);
        }

        [AdminOnly, HttpPost]
        public ActionResult Edit(Photo ph)
        {
            HttpPostedFileBase file = Request.Files[0];
            // GetFileName drops any folder part the browser sent, so "C:\pics\a.jpg" becomes
            // "a.jpg" before it is joined to ~/Files and stored.
            string fileName = Path.GetFileName(file.FileName);
            if (!IsImageFile(fileName))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);
            }
            file.SaveAs(Server.MapPath("~/Files/" + fileName));
            ph.imgName = fileName;
            // Marking the posted Photo as Modified attaches it and makes SaveChanges update all
            // its columns with the posted values, so imgName must be set first.
            de.Entry(ph).State = System.Data.Entity.EntityState.Modified;
            de.SaveChanges();
            return RedirectToAction("UpdatePhoto");

        }
        [AdminOnly, HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeletePhoto(int id)
        {
            // First throws InvalidOperationException when no photo has this id, so a missing id
            // ends in an error rather than a redirect.
            Photo photo = de.Photos.First(it => it.Id == id);
            de.Photos.Remove(photo);
            de.SaveChanges();
            return RedirectToAction("UpdatePhoto");
        }
        [AdminOnly]
        public ActionResult AddPhoto(string img, int id)
        {
            // Any exception while adding or saving is caught and the browser is sent to the
            // relative path Index.
            try
            {
                Photo photo = new Photo();
                photo.imgName = img;
                photo.AlbumId = id;
                de.Photos.Add(photo);
                de.SaveChanges();
                return RedirectToAction("UpdatePhoto");
            }
            catch (Exception)
            {
                return Redirect("Index");
            }
        }

        [AdminOnly, HttpPost]
        public ActionResult UploadingPhoto(string imgName, int id)
        {
            Photo photo = new Photo();
            HttpPostedFileBase file = Request.Files[0];
            string fileName = Path.GetFileName(file.FileName);
            if (!IsImageFile(fileName))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);
            }
            file.SaveAs(Server.MapPath("~/Files/" + fileName));
            photo.imgName = fileName;
            // The imgName parameter is not read; the stored name comes from the uploaded file.
            photo.AlbumId = id;
            de.Photos.Add(photo);
            de.SaveChanges();
            return RedirectToAction("UpdatePhoto");

        }
        [AdminOnly]
        public ActionResult AddAlbum(string AlbumName)
        {
            Album album = new Album();
            album.AlbumName = AlbumName;
            de.Albums.Add(album);
            de.SaveChanges();
            // Redirect takes a URL relative to the current one, unlike the RedirectToAction used
            // by the other actions.
            return Redirect("UpdatePhoto");
        }
        [AdminOnly, HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteAlbum(int id)
        {
            Album album = de.Albums.First(it => it.Id == id);
            de.Albums.Remove(album);
            de.SaveChanges();
            return RedirectToAction("UpdatePhoto");
        }

        private static bool IsImageFile(string fileName)
        {
            // A name with no extension cannot be mapped to a type, so "photo" is refused before
            // the lookup.
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(Path.GetExtension(fileName)))
            {
                return false;
            }
            // GetMimeMapping works from the extension alone, so "cat.PNG" gives image/png and
            // passes, while an unknown extension maps to application/octet-stream and fails the
            // prefix test.
            string mimeType = MimeMapping.GetMimeMapping(fileName);
            // SVG is left out: it may carry script, which would run from this site when the file is served.
            return mimeType != null && mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
                && !mimeType.Equals("image/svg+xml", StringComparison.OrdinalIgnoreCase);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                de.Dispose();
            base.Dispose(disposing);
        }
    }
}
