/*
 * Drives a school website over HTTP, using a pupil's browser client and an admin client that both
 * come from the shared SiteFixture. The helpers build on each other. SignUp registers a fresh user
 * and scrapes that user's numeric id from the admissions page. Apply posts the admissions form
 * with that id. Admitted runs both steps and then has the admin accept the form. Every assertion
 * checks page text, so the expected phrases must match the site's exact wording.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// The "site" collection hands each test the same SiteFixture, and xUnit does not run tests in one
/// collection in parallel.
/// </summary>
[Collection("site")]
public class SchoolTests
{
    private readonly SiteFixture site;
    private readonly HttpClient admin;

    public SchoolTests(SiteFixture site)
    {
        this.site = site;
        admin = site.Admin();
    }

    /// <summary>
    /// The unique name also forms the local part of the email address. Password and confirmation
    /// match so that sign-up gets past that check.
    /// </summary>
    async Task<(HttpClient browser, string id, string name)> SignUp()
    {
        string name = SiteFixture.Unique("pupil");
        var browser = site.Browser();
        await browser.Post("/Home/SignUpUser", ("name", name), ("email", name + "@school"), ("password", "pw"), ("cpass", "pw"));
        string form = await browser.GetStringAsync("/Home/Admissions");
        // The id is scraped from the first name="id" digits on the admissions page. If the pattern
        // is missing, Groups[1].Value is an empty string.
        return (browser, Regex.Match(form, "name=\"id\" value=\"(\\d+)\"").Groups[1].Value, name);
    }

    async Task<string> Apply(HttpClient browser, string id)
    {
        // Field names follow the site's form, including its spelling of the action. The date of
        // birth is sent as year-month-day.
        var applied = await browser.Post("/Home/AddmissionsForm", ("sname", "Pupil " + id), ("id", id), ("sdob", "2012-03-04"),
            ("fname", "Parent"), ("email", "p@school"), ("contact", "555"), ("address", "Road 1"), ("clas", "6"));
        return await applied.Content.ReadAsStringAsync();
    }

    async Task<(HttpClient browser, string id, string name)> Admitted()
    {
        var pupil = await SignUp();
        await Apply(pupil.browser, pupil.id);
        // The admin's accept action uses its own short field names, and posting it is what admits
        // the pupil.
        await admin.Post("/Admin/AddForms", ("id", pupil.id), ("sn", "Pupil"), ("fn", "Parent"), ("dob", "2012-03-04"),
            ("cn", "555"), ("ad", "Road 1"), ("cl", "6"), ("em", "p@school"));
        return pupil;
    }

    [Fact]
    public async Task AdmissionsAreAcceptedOrRejected()
    {
        var accepted = await SignUp();
        Assert.Contains("received and pending", await Apply(accepted.browser, accepted.id));
        Assert.Contains("Pupil " + accepted.id, await admin.GetStringAsync("/Admin/AdmissionForms"));
        await admin.Post("/Admin/AddForms", ("id", accepted.id), ("sn", "Pupil"), ("fn", "Parent"), ("dob", "2012-03-04"),
            ("cn", "555"), ("ad", "Road 1"), ("cl", "6"), ("em", "p@school"));
        // Once accepted, the form leaves the pending list and the pupil's page reports admission.
        Assert.DoesNotContain("Pupil " + accepted.id, await admin.GetStringAsync("/Admin/AdmissionForms"));
        Assert.Contains("you are admitted", await accepted.browser.GetStringAsync("/Home/Admisn"));

        var rejected = await SignUp();
        // Checking before applying shows that the later "was rejected" text comes from the delete,
        // not from earlier state.
        Assert.DoesNotContain("rejected", await rejected.browser.GetStringAsync("/Home/Admissions"));
        await Apply(rejected.browser, rejected.id);
        string forms = await admin.GetStringAsync("/Admin/AdmissionForms");
        // Link finds the table row whose first cell is this pupil's id and yields the id passed to
        // DeleteForm.
        await admin.Delete(forms, "/Admin/DeleteForm?id=" + SiteFixture.Link(forms, "<tr>\\s*<td>" + rejected.id + "</td>", "DeleteForm"));
        Assert.Contains("was rejected", await rejected.browser.GetStringAsync("/Home/Admissions"));
    }

    [Fact]
    public async Task OnlyStudentsApplyForScholarshipsThatTheAdminDecides()
    {
        var outsider = await SignUp();
        // A user who has not been admitted is sent back to admissions instead of seeing the form.
        Assert.Contains("apply for admission first", await outsider.browser.GetStringAsync("/Home/Scholorships"));
        var first = await Admitted();
        var second = await Admitted();
        foreach (var student in new[] { first, second })
        {
            Assert.Contains("ScholorshipForm", await student.browser.GetStringAsync("/Home/Scholorships"));
            var applied = await student.browser.Post("/Home/ScholorshipForm", ("sname", student.name), ("fname", "Parent"),
                ("AnnualIncome", "1000"), ("AnnulExpense", "900"), ("FOccu", "Baker"), ("FCntct", "555"));
            Assert.Contains("You have applied", await applied.Content.ReadAsStringAsync());
        }
        // The first student is approved by a plain GET and the second is deleted, which gives one
        // student of each outcome.
        await admin.GetAsync("/Admin/AddSForms?id=" + first.id);
        string forms = await admin.GetStringAsync("/Admin/ScholorForms");
        await admin.Delete(forms, "/Admin/DeleteSForm?id=" + SiteFixture.Link(forms, "<tr>\\s*<td>" + second.id + "</td>", "DeleteSForm"));
        string users = await admin.GetStringAsync("/Admin/ViewUsers");
        // Without the Singleline option, .*? does not cross newlines, so the name and its status
        // cell must sit on the same HTML line.
        Assert.Matches("<td>" + first.name + "</td>.*?<td>done</td>", users);
        Assert.Matches("<td>" + second.name + "</td>.*?<td>delt</td>", users);
    }

    [Fact]
    public async Task MessagesAreReadAndDeleted()
    {
        // The unique text keeps messages from other runs out of the contains and does-not-contain
        // checks.
        string text = SiteFixture.Unique("Hello from ");
        await site.Browser().Post("/Home/AddMsg", ("name", text), ("email", "v@x"), ("msg", "Hello"));
        string messages = await admin.GetStringAsync("/Admin/Messages");
        Assert.Contains(text, messages);
        await admin.Delete(messages, "/Admin/DeleteMessage?id=" + SiteFixture.Link(messages, text, "DeleteMessage"));
        Assert.DoesNotContain(text, await admin.GetStringAsync("/Admin/Messages"));
    }

    [Fact]
    public async Task UsersAreListedSearchedAndDeleted()
    {
        var user = await SignUp();
        string users = await admin.GetStringAsync("/Admin/ViewUsers");
        Assert.Contains(user.name, users);
        // Searching with the name minus its first three characters checks partial matching. This
        // needs a name longer than three characters, or Substring throws.
        var found = await (await admin.Post("/Admin/Search", ("str", user.name.Substring(3)))).Content.ReadAsStringAsync();
        Assert.Contains(user.name, found);
        Assert.DoesNotContain("<td>admin</td>", found);
        // Users are deleted by an id in the route path rather than a query string.
        await admin.Delete(users, "/Admin/DeleteUser/" + user.id);
        Assert.DoesNotContain(user.name, await admin.GetStringAsync("/Admin/ViewUsers"));
    }
}
