using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

[Collection("site")]
public class AccountTests
{
    private readonly SiteFixture site;

    public AccountTests(SiteFixture site) => this.site = site;

    [Fact]
    public async Task HomeShowsTheSignInForm()
    {
        string page = await site.Browser().GetStringAsync("/");
        Assert.Contains("action=\"/Home/SignInUser\"", page);
        Assert.Contains("action=\"/Home/SignUpUser\"", page);
    }

    [Fact]
    public async Task UsersSignUpSignInAndOut()
    {
        string name = SiteFixture.Unique("user"), password = SiteFixture.Unique("secret");
        var browser = site.Browser();
        var signedUp = await browser.Post("/Home/SignUpUser", ("name", name), ("email", "a@b.c"), ("password", password), ("cpass", password));
        Assert.EndsWith("/Home/MainHome", signedUp.RequestMessage.RequestUri.AbsolutePath);
        Assert.Contains("Welcome " + name, await signedUp.Content.ReadAsStringAsync());
        var signedOut = await browser.GetAsync("/Home/SignOut");
        Assert.EndsWith("/Home/Index", signedOut.RequestMessage.RequestUri.AbsolutePath);
        Assert.DoesNotContain(name, await browser.GetStringAsync("/Home/MainHome"));
        // the password is stored hashed, not as it was typed
        Assert.DoesNotContain(password, Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(site.Root, "src", "p3", "App_Data", "p3.db"))));

        var signedIn = await site.Browser().Post("/Home/SignInUser", ("name", name), ("password", password));
        Assert.Contains("Welcome " + name, await signedIn.Content.ReadAsStringAsync());
        var wrongPassword = await site.Browser().Post("/Home/SignInUser", ("name", name), ("password", "nope"));
        Assert.Contains("<p>invalid</p>", await wrongPassword.Content.ReadAsStringAsync());
        var mismatch = await site.Browser().Post("/Home/SignUpUser", ("name", name + "x"), ("email", "a"), ("password", "a"), ("cpass", "b"));
        Assert.Contains("<p>wrong</p>", await mismatch.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task OnlyTheSignedInAdministratorReachesTheAdminPages()
    {
        var admin = site.Browser();
        var signedIn = await admin.Post("/Home/SignInUser", ("name", "admin"), ("password", "admin"));
        Assert.Equal("/Admin/MainAdmin", signedIn.RequestMessage.RequestUri.AbsolutePath);
        Assert.Equal("/Home/Index", (await site.Browser().GetAsync("/Admin/MainAdmin")).RequestMessage.RequestUri.AbsolutePath);
        await admin.GetAsync("/Admin/SignOut");
        Assert.Equal("/Home/Index", (await admin.GetAsync("/Admin/MainAdmin")).RequestMessage.RequestUri.AbsolutePath);
    }
}
