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
        string name = SiteFixture.Unique("user");
        var browser = site.Browser();
        var signedUp = await browser.Post("/Home/SignUpUser", ("name", name), ("email", "a@b.c"), ("password", "pw"), ("cpass", "pw"));
        Assert.EndsWith("/Home/MainHome", signedUp.RequestMessage.RequestUri.AbsolutePath);
        Assert.Contains("Welcome " + name, await signedUp.Content.ReadAsStringAsync());
        var signedOut = await browser.GetAsync("/Home/SignOut");
        Assert.EndsWith("/Home/Index", signedOut.RequestMessage.RequestUri.AbsolutePath);

        var signedIn = await site.Browser().Post("/Home/SignInUser", ("name", name), ("password", "pw"));
        Assert.Contains("Welcome " + name, await signedIn.Content.ReadAsStringAsync());
        var admin = await site.Browser().Post("/Home/SignInUser", ("name", "admin"), ("password", "admin"));
        Assert.Equal("/Admin/MainAdmin", admin.RequestMessage.RequestUri.AbsolutePath);
        var wrongPassword = await site.Browser().Post("/Home/SignInUser", ("name", name), ("password", "nope"));
        Assert.Contains("<p>invalid</p>", await wrongPassword.Content.ReadAsStringAsync());
        var mismatch = await site.Browser().Post("/Home/SignUpUser", ("name", name + "x"), ("email", "a"), ("password", "a"), ("cpass", "b"));
        Assert.Contains("<p>wrong</p>", await mismatch.Content.ReadAsStringAsync());
    }
}
