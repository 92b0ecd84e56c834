using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

[Collection("site")]
public class EventPhotoTests
{
    private readonly HttpClient admin;

    private readonly SiteFixture site;

    public EventPhotoTests(SiteFixture site)
    {
        this.site = site;
        admin = site.Admin();
    }

    [Fact]
    public async Task EventsAreAddedShownEditedAndDeleted()
    {
        string name = SiteFixture.Unique("Sports day ");
        var added = await admin.Post("/Event/AddEvent", ("date", "2027-05-01"), ("des", name));
        string id = SiteFixture.Link(await added.Content.ReadAsStringAsync(), name, "EditEvents");
        Assert.Contains("<td>2027-05-01</td><td>" + name + "</td>", await admin.GetStringAsync("/Event/EventsView"));
        Assert.Contains("value=\"" + name + "\"", await admin.GetStringAsync("/Event/EditEvents?id=" + id));
        await admin.Post("/Event/Edit", ("id", id), ("date", "2027-05-02"), ("des", name + " moved"));
        Assert.Contains("<td>2027-05-02</td><td>" + name + " moved</td>", await admin.GetStringAsync("/Event/EventsView"));
        await admin.Delete(await admin.GetStringAsync("/Event/UpdateEvents"), "/Event/DeleteEvents?id=" + id);
        Assert.DoesNotContain(name, await admin.GetStringAsync("/Event/EventsView"));
    }

    static MultipartFormDataContent Upload(string fileName, string content, params (string, string)[] fields)
    {
        var form = new MultipartFormDataContent { { new ByteArrayContent(System.Text.Encoding.ASCII.GetBytes(content)), "file", fileName } };
        foreach (var (key, value) in fields)
            form.Add(new StringContent(value), key);
        return form;
    }

    [Fact]
    public async Task AlbumsGetPhotosThatAreServedReplacedAndDeleted()
    {
        string album = SiteFixture.Unique("Trip ");
        var albums = await admin.Post("/Photo/AddAlbum", ("AlbumName", album));
        string albumId = SiteFixture.Link(await albums.Content.ReadAsStringAsync(), album, "EditPhoto");
        string first = SiteFixture.Unique("first") + ".png", second = SiteFixture.Unique("second") + ".png";
        await admin.PostAsync("/Photo/UploadingPhoto", Upload(first, "picture one", ("id", albumId)));
        string gallery = await admin.GetStringAsync("/Photo/PhotoGallery?id=" + albumId);
        Assert.Contains("<h1>" + album + "</h1>", gallery);
        Assert.Contains("src=\"/Files/" + first + "\"", gallery);
        Assert.Equal("picture one", await admin.GetStringAsync("/Files/" + first));

        string photoId = SiteFixture.Link(await admin.GetStringAsync("/Photo/EditPhoto?id=" + albumId), first, "DeletePhoto");
        await admin.PostAsync("/Photo/Edit", Upload(second, "picture two", ("Id", photoId), ("AlbumId", albumId)));
        Assert.Contains("src=\"/Files/" + second + "\"", await admin.GetStringAsync("/Photo/AlbumPics?id=" + albumId));
        Assert.Equal("picture two", await admin.GetStringAsync("/Files/" + second));

        var refused = await admin.PostAsync("/Photo/UploadingPhoto", Upload("notes.txt", "text", ("id", albumId)));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        var vector = await admin.PostAsync("/Photo/UploadingPhoto", Upload("drawing.svg", "<svg xmlns=\"http://www.w3.org/2000/svg\"/>", ("id", albumId)));
        Assert.Equal(HttpStatusCode.BadRequest, vector.StatusCode);
        string named = SiteFixture.Unique("named") + ".png";
        await admin.Post("/Photo/AddPhoto", ("img", named), ("id", albumId));
        Assert.Contains("src=\"/Files/" + named + "\"", await admin.GetStringAsync("/Photo/AlbumPics?id=" + albumId));

        // a plain GET deletes nothing, and a visitor who is not signed in adds nothing
        await admin.GetAsync("/Photo/DeleteAlbum?id=" + albumId);
        await site.Browser().Post("/Photo/AddPhoto", ("img", "stray.png"), ("id", albumId));
        Assert.Contains(album, await admin.GetStringAsync("/Photo/ShowAlbum"));
        Assert.DoesNotContain("stray.png", await admin.GetStringAsync("/Photo/AlbumPics?id=" + albumId));
        string photos = await admin.GetStringAsync("/Photo/EditPhoto?id=" + albumId);
        var deleted = await admin.Delete(photos, "/Photo/DeletePhoto/" + photoId);
        Assert.Equal("/Photo/UpdatePhoto", deleted.RequestMessage.RequestUri.AbsolutePath);
        Assert.DoesNotContain(second, await admin.GetStringAsync("/Photo/AlbumPics?id=" + albumId));
        deleted = await admin.Delete(await deleted.Content.ReadAsStringAsync(), "/Photo/DeleteAlbum/" + albumId);
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.DoesNotContain(album, await admin.GetStringAsync("/Photo/ShowAlbum"));
    }
}
